/*
 * Draws a full-screen black quad whose alpha fades from 0 to Aplha over Duration seconds and back,
 * and destroys itself once fully faded out. Create spawns it from a Resources prefab, SetDepth
 * places it, and FadeIn and FadeOut drive it; the quad is rebuilt when the viewport changes.
 */
using UnityEngine;

public class UIFilterMesh : MonoBehaviour
{
	private enum State
	{
		Default,
		
		FadeIn,
		Idle,
		FadeOut,
	}
	
	private Material		m_material;
	private Mesh			m_mesh;

	private State			m_state;
	private float			m_time;
	
	private readonly float	Aplha		= 0.5f;
	private readonly float	Duration	= 0.2f;
	
	private Vector3[]		m_vertices	= new Vector3[4];
	private Color[]			m_colors	= new Color[4];
	private Vector2[]		m_uvs		= new Vector2[4];
	private int[]			m_faces		= new int[3 * 2];

	public static UIFilterMesh Create()
	{
		var resource	= Resources.Load("UI/Prefabs/UIFilterMesh", typeof(GameObject)) as GameObject;
		var clone		= Instantiate(resource) as GameObject;
		clone.name		= resource.name;
		return			clone.GetComponent<UIFilterMesh>();
	}

	private void Start()
	{
		CreateMesh();

		var meshFilter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		if (meshFilter == null)
			meshFilter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
		meshFilter.sharedMesh = m_mesh;

		var shader = Shader.Find("Custom/Primitive");
		m_material = new Material(shader);
		// Starts fully transparent, so nothing shows before the first Update sets the faded black
		// colour.
		m_material.color = new Color(1f, 1f, 1f, 0f);

		var renderer = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		if (renderer == null)
			renderer = gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		renderer.castShadows = renderer.receiveShadows = false;
		renderer.sharedMaterial = m_material;
		renderer.enabled = true;
		
		// FadeIn or FadeOut may already have been called between Create and Start; a fade is
		// started here only if none was set.
		if (m_state == State.Default)
			FadeIn();

		UIScreen.viewportChanged += CreateMesh;
	}
	
	private void OnDestroy()
	{
		UIScreen.viewportChanged -= CreateMesh;
		
		if (m_mesh)
			Destroy(m_mesh);
		if (m_material)
			Destroy(m_material);
	}
	
	private void Update()
	{
		switch (m_state) {
		case State.FadeIn:
			m_time += Time.deltaTime;
			if (m_material)
				m_material.color = new Color(0f, 0f, 0f, Mathf.Lerp(0f, Aplha, m_time / Duration));
			
			if (m_time >= Duration)
				m_state = State.Idle;
			break;
		case State.FadeOut:
			// FadeOut resets m_time to Duration, so a fade-out that starts during a fade-in first
			// jumps to full alpha.
			m_time -= Time.deltaTime;
			if (m_material)
				m_material.color = new Color(0f, 0f, 0f, Mathf.Lerp(0f, Aplha, m_time / Duration));

			if (m_time < 0f)
				Destroy(gameObject);
			break;
		}
	}
	
	private void CreateMesh()
	{
		if (m_mesh == null)
			m_mesh = new Mesh();
		
		
		var size = UIScreen.size;
		// Half of UIScreen.size plus a 2-unit margin, e.g. 960 by 640 gives corners at ±482 and
		// ±322 around the object.
		size.x = size.x / 2f + 2f;
		size.y = size.y / 2f + 2f;
		m_vertices[0] = new Vector3(-size.x, size.y, 0f);
		m_vertices[1] = new Vector3(-size.x, -size.y, 0f);
		m_vertices[2] = new Vector3(size.x, -size.y, 0f);
		m_vertices[3] = new Vector3(size.x, size.y, 0f);
		m_mesh.vertices = m_vertices;
		m_uvs[0] = Vector2.zero;
		m_uvs[1] = Vector2.zero;
		m_uvs[2] = Vector2.zero;
		m_uvs[3] = Vector2.zero;
		m_mesh.uv = m_uvs;
		m_colors[0] = m_colors[1] = m_colors[2] = m_colors[3] = Color.black;
		m_mesh.colors = m_colors;
		// The triangles 0-3-1 and 3-2-1 cover the quad, with corners ordered top-left,
		// bottom-left, bottom-right, top-right.
		m_faces[0] = 0;
		m_faces[1] = 3;
		m_faces[2] = 1;
		m_faces[3] = 3;
		m_faces[4] = 2;
		m_faces[5] = 1;
		m_mesh.triangles = m_faces;
		m_mesh.RecalculateBounds();
		m_mesh.RecalculateNormals();
	}
	
	public void SetDepth(float depth, int layer)
	{
		// Only z comes from depth; x and y reset to zero, so the quad stays centred.
		transform.position = Vector3.forward * depth;
		Utility.SetLayerRecursively(gameObject, layer);
	}
	
	public void FadeIn()
	{
		m_state	= State.FadeIn;
		m_time	= 0f;
	}
	
	public void FadeOut()
	{
		m_state	= State.FadeOut;
		m_time	= Duration;
	}
}
