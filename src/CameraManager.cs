using UnityEngine;

/// <summary>
/// Sits on "Main Camera" beside the Camera; nothing calls into it.
/// </summary>
public class CameraManager : MonoBehaviour {
}
