using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Draws a texture into a region of a render-texture sheet: a camera that targets the sheet,
/// with its viewport on the region, looks at a quad of the texture for one frame.
/// </summary>
public static class TextureSheetCamera
{
	// Far from everything else, so that no other camera sees the quad.
	private static readonly Vector3 kStudioPosition = new Vector3(0f, -10000f, 0f);

	/// <summary>
	/// x, y, width and height are pixels of the sheet; the callback gets the sheet after the draw.
	/// </summary>
	public static void ShotThumb(RenderTexture sheet, int x, int y, int width, int height, Texture2D texture, MonoBehaviour owner, Action<Texture> callback)
	{
		owner.StartCoroutine(CoShotThumb(sheet, new Rect(x, y, width, height), texture, callback));
	}

	private static IEnumerator CoShotThumb(RenderTexture sheet, Rect rect, Texture2D texture, Action<Texture> callback)
	{
		GameObject studio = new GameObject("TextureSheetCamera");
		studio.transform.position = kStudioPosition;
		Camera camera = studio.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = rect.height * 0.5f;
		camera.targetTexture = sheet;
		camera.rect = new Rect(rect.x / sheet.width, rect.y / sheet.height, rect.width / sheet.width, rect.height / sheet.height);
		GameObject quad = Utility.Create2D("thumb", texture, rect.width, rect.height, studio);
		quad.transform.localPosition = new Vector3(0f, 0f, 1f);
		// The camera draws at the end of this frame.
		yield return null;
		UnityEngine.Object.Destroy(studio);
		if (callback != null)
		{
			callback(sheet);
		}
	}
}
