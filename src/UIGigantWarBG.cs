using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// いまの画面 (巨神戦の地図) をテクスチャに写して背景に使う.
/// </summary>
public class UIGigantWarBG : MonoBehaviour
{
	/// <summary>
	/// 1フレーム後に写したテクスチャと写したカメラを渡す. カメラが無ければ何もしない.
	/// </summary>
	public static void SnapShot(int width, int height, Action<RenderTexture, Camera> callback)
	{
		Camera camera = Camera.main;
		if (camera == null && Camera.allCameras.Length > 0) camera = Camera.allCameras[0];
		if (camera == null) return;

		var go = new GameObject("UIGigantWarBG");
		go.AddComponent<UIGigantWarBG>().StartCoroutine(ySnapShot(go, camera, new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32), callback));
	}

	static IEnumerator ySnapShot(GameObject go, Camera camera, RenderTexture texture, Action<RenderTexture, Camera> callback)
	{
		// The camera draws into the texture for one frame, then goes back to the screen.
		var old = camera.targetTexture;
		camera.targetTexture = texture;
		yield return null;
		if (camera != null)
		{
			camera.targetTexture = old;
			if (callback != null) callback(texture, camera);
		}
		Destroy(go);
	}
}
