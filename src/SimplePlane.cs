/*
 * Component that builds a centered quad mesh of m_width by m_height, adding MeshFilter and
 * MeshRenderer if absent, and colours it through vertex colours. Derived classes set the size
 * before base Awake runs and may change UVs with SetUV. Contains tests a world point against the
 * quad in local space.
 */
using UnityEngine;

/// <summary>
/// 中心に置いた m_width x m_height の板(メッシュ)を描くコンポーネント. 派生クラスは
/// Awake の前に大きさを決める。
/// </summary>
public class SimplePlane : MonoBehaviour
{
	protected int m_width = 128;
	protected int m_height = 128;
	protected Mesh m_mesh;

	private MeshRenderer m_planeRenderer;
	private Color m_planeColor = Color.white;

	protected Material material
	{
		// Renderer.material hands back this renderer's own material instance.
		get { return m_planeRenderer.material; }
	}

	public float width { get { return m_width; } }

	protected virtual void Awake()
	{
		var filter = GetComponent<MeshFilter>();
		if (filter == null)
			filter = gameObject.AddComponent<MeshFilter>();
		m_planeRenderer = GetComponent<MeshRenderer>();
		if (m_planeRenderer == null)
			m_planeRenderer = gameObject.AddComponent<MeshRenderer>();
		// Without an assigned material, a Unlit/Transparent one is created.
		if (m_planeRenderer.material == null)
			m_planeRenderer.material = new Material(Shader.Find("Unlit/Transparent"));

		// 頂点の順は 左下, 右上, 右下, 左上 (SetUV も同じ順)
		float x = m_width * 0.5f;
		float y = m_height * 0.5f;
		m_mesh = new Mesh();
		m_mesh.vertices = new[] { new Vector3(-x, -y, 0f), new Vector3(x, y, 0f), new Vector3(x, -y, 0f), new Vector3(-x, y, 0f) };
		// Triangles (0,3,1) and (0,1,2) split the quad along the diagonal from bottom-left to
		// top-right.
		m_mesh.triangles = new[] { 0, 3, 1, 0, 1, 2 };
		// UVs and colours come after the vertices because Unity requires both arrays to match the
		// four-vertex count.
		SetUV(new Rect(0f, 0f, 1f, 1f));
		ApplyColor();
		m_mesh.RecalculateBounds();
		filter.mesh = m_mesh;
	}

	protected virtual void OnDestroy()
	{
		// The mesh created in Awake is owned here and is destroyed with the component.
		if (m_mesh) {
			Destroy(m_mesh);
			m_mesh = null;
		}
	}

	protected void SetUV(Rect rect)
	{
		m_mesh.uv = new[] {
			new Vector2(rect.xMin, rect.yMin),
			new Vector2(rect.xMax, rect.yMax),
			new Vector2(rect.xMax, rect.yMin),
			new Vector2(rect.xMin, rect.yMax),
		};
	}

	public virtual void SetColor(Color color)
	{
		m_planeColor = color;
		ApplyColor();
	}

	public virtual void SetAlpha(float alpha)
	{
		// Only alpha changes, and the rest of the last set colour is kept.
		m_planeColor.a = alpha;
		ApplyColor();
	}

	private void ApplyColor()
	{
		m_mesh.colors = new[] { m_planeColor, m_planeColor, m_planeColor, m_planeColor };
	}

	/// pos (ワールド座標) が板の上にあるか
	public bool Contains(Vector2 pos)
	{
		var p = transform.worldToLocalMatrix.MultiplyPoint(pos);
		// The matrix accounts for the transform's position, rotation and scale, and edges count as
		// inside, so a 128-wide plane accepts local x from -64 to 64.
		return Mathf.Abs(p.x) <= m_width * 0.5f && Mathf.Abs(p.y) <= m_height * 0.5f;
	}
}
