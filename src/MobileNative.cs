using UnityEngine;
using System.IO;

/// <summary>
/// Shares through the device: the screenshot is saved as a PNG and handed on with the message.
/// </summary>
public class MobileNative {

	public static void ShareScreenshot (string msg) {
		string path = Path.Combine(Application.persistentDataPath, "screenshot.png");
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllBytes(path, ScreenCapture.Capture().EncodeToPNG());
		using (AndroidJavaClass javaClass = new AndroidJavaClass ("com.telbetor.share.Unity3dHelper")) {
			javaClass.CallStatic ("shareImage", path, msg);
		}
	}
}
