using UnityEngine;

/// <summary>
/// Face picture of an avatar on a quad, taken by AvatarPhotoStudio from the context.
/// </summary>
public class AvatarThumbnail : MonoBehaviour
{
	[SerializeField]
	private MeshRenderer m_renderer;

	private RenderTexture m_face;

	public void SetContext(AvatarContext context)
	{
		AvatarPhotoStudio.ShotFace(context, this, delegate(RenderTexture face) {
			AvatarPhotoStudio.ReleaseFace(ref m_face);
			m_face = face;
			m_renderer.material.mainTexture = face;
		});
	}

	public void SetAlpha(float alpha)
	{
		Color color = m_renderer.material.color;
		color.a = alpha;
		m_renderer.material.color = color;
	}

	private void OnDestroy()
	{
		AvatarPhotoStudio.ReleaseFace(ref m_face);
	}
}
