using System;
using UnityEngine;

/// <summary>
/// Takes face pictures of avatars: the face texture of the context drawn into a render texture
/// of its own, which the taker releases with ReleaseFace.
/// </summary>
public static class AvatarPhotoStudio
{
	private const int kFaceSize = 128;

	/// <summary>
	/// The callback gets the picture while owner still exists; otherwise the picture is released.
	/// The drawing runs on the AvatarManager, so an inactive owner can ask too.
	/// </summary>
	public static void ShotFace(AvatarContext context, MonoBehaviour owner, Action<RenderTexture> callback)
	{
		RenderTexture face = new RenderTexture(kFaceSize, kFaceSize, 0, RenderTextureFormat.ARGB32);
		SingletonMonoBehaviour<ResourceManager>.Instance.Load(context.GetTextureName(AvatarContext.TextureType.Face), delegate(UnityEngine.Object texture) {
			TextureSheetCamera.ShotThumb(face, 0, 0, kFaceSize, kFaceSize, texture as Texture2D, SingletonMonoBehaviour<AvatarManager>.Instance, delegate(Texture t) {
				if (owner != null)
				{
					callback(face);
				}
				else
				{
					ReleaseFace(ref face);
				}
			});
		}, null, true);
	}

	public static void ReleaseFace(ref RenderTexture face)
	{
		if (face != null)
		{
			face.Release();
			UnityEngine.Object.Destroy(face);
			face = null;
		}
	}
}
