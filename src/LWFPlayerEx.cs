/*
 * An LWFPlayer subclass whose Load always replaces the caller's zRate with the class ZRate and,
 * when no camera is passed, falls back to one found by GetCamera. The ILWFLoader overload forwards
 * to that Load with empty texture and font prefixes and the loader's data, texture and unload
 * callbacks. GetCamera prefers the main camera when it renders this object's layer, otherwise the
 * first camera whose culling mask includes that layer.
 */
using UnityEngine;
using System;
using LWF;
using LWF.UnityRenderer;

[AddComponentMenu("LWF/LWFPlayerEx")]
public class LWFPlayerEx : LWFPlayer {
	/// <summary>
	/// Used as the z rate for every load, whatever zRate the caller passes.
	/// </summary>
	public const float ZRate = 0.1f;

	public override bool Load(string path, string texturePrefix="", string fontPrefix="",
						   float zOffset=0, float zRate=1, int renderQueueOffset=0, int cachingFrames=0,
						   Camera camera=null, bool autoPlay=true,
						   bool useAdditionalColor=false,
						   Func<Data, bool> lwfDataCallback=null,
						   Action<LWFPlayer> lwfLoadCallback=null,
						   Action<LWFPlayer> lwfDestroyCallback=null,
						   Func<string, byte[]> lwfDataLoader=null,
						   Func<string, Texture2D> textureLoader=null,
						   Action<Texture2D> textureUnloader=null) {
		return base.Load( path, texturePrefix, fontPrefix, zOffset, ZRate, renderQueueOffset, cachingFrames, camera ?? GetCamera(), autoPlay, useAdditionalColor, lwfDataCallback, lwfLoadCallback, lwfDestroyCallback, lwfDataLoader, textureLoader, textureUnloader );
	}
	public bool Load(string path, ILWFLoader loader, float zOffset=0, int renderQueueOffset=0, int cachingFrames=0,
						   Camera camera=null, bool autoPlay=true,
						   bool useAdditionalColor=false,
						   Func<Data, bool> lwfDataCallback=null,
						   Action<LWFPlayer> lwfLoadCallback=null,
						   Action<LWFPlayer> lwfDestroyCallback=null) {
		return Load(path, string.Empty, string.Empty, zOffset, ZRate, renderQueueOffset, cachingFrames, camera ?? GetCamera(), autoPlay, useAdditionalColor, lwfDataCallback, lwfLoadCallback, lwfDestroyCallback, loader.LwfDataLoader, loader.TextureLoader, loader.TextureUnloader);

	}

	//読み込んでいるかどうか
	public bool isLoaded {
		get { return ( lwf != null ); }
	}
	/// <summary>
	/// With none matching, Camera.main is returned even if it does not render the layer, or null if
	/// there is none.
	/// </summary>
	protected virtual Camera GetCamera() {
		var layer  = 1 << gameObject.layer;
		var camera = Camera.main;
		if ( camera == null || (camera.cullingMask & layer) == 0 ) {
			// 3Dカメラを示すMainCameraは見つからなかった。
			// 代替のカメラを探す為、Layerが合致するカメラを探す処理を追加。
			foreach ( Camera c in Camera.allCameras ) {
				// The layer bit is 1 shifted by the layer index, e.g. layer 8 tests mask bit 256.
				if ( (c.cullingMask & layer) != 0 ) {
					return c;
				}
			}
		}
		return camera;
	}
}
