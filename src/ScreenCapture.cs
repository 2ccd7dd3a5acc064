/*
 * Reads screen pixels into one shared RGB texture. The texture is created on first use and resized
 * when the requested size changes, so each call overwrites and returns the same object.
 */
using UnityEngine;

public class ScreenCapture {

	private static Texture2D tex;

	public static Texture2D Capture(){
		return Capture (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
	}

	public static Texture2D Capture(Rect source, int destX, int destY){

		int w =  destX + Mathf.RoundToInt(source.width);
		int h = destY + Mathf.RoundToInt(source.height);

		if (tex == null) {
			tex = new Texture2D (w, h, TextureFormat.RGB24, false);

		} else if (tex.width != w || tex.height != h) {
			tex.Resize(w, h);
		}
		tex.ReadPixels (source, destX, destY, false);
		tex.Apply ();
		return tex;
	}
}
