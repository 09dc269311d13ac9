/*
 * Shows one stamp on a mesh by pointing its UVs at that stamp's region of a shared stamp sheet.
 * The region is loaded only while the renderer is visible and released when it becomes invisible.
 * Create, Awake and SetStamp all pass through those visibility callbacks, and m_load pairs each
 * Load with one Release.
 */
using UnityEngine;

/// <summary>
/// スタンプオブジェクト
/// </summary>
public class StampObject : MonoBehaviour {

	[SerializeField]private int			m_stampID;

	MeshRenderer m_renderer;
	Mesh m_mesh;
	bool	m_load;
	Color	m_color;

	/// <summary>
	/// プレハブから生成
	/// </summary>
	public static StampObject Create(GameObject prefab, int stampID)
	{
		GameObject	object_dat = Instantiate(prefab) as GameObject;
		
		StampObject libstamp = object_dat.GetComponent<StampObject>();
		if(libstamp == null)
		{
			Debug.LogWarning("StampObject not attached at " + prefab.name);
			Destroy(object_dat);
			return null;
		}
		
		libstamp.SetStamp(stampID);
		
		return libstamp;
	}
	
	void Awake()
	{
		// SetStamp, SetColor or SetAlpha may run Awake early, so a renderer that is already set
		// means setup is done and Unity's own Awake call returns here.
		if(m_renderer != null)return;
		
		m_renderer = GetComponent<MeshRenderer>();
		m_color = Color.white;

		// MeshFilter.mesh gives this object its own mesh instance, which OnDestroy then destroys.
		if(m_mesh == null)	m_mesh = GetComponent<MeshFilter>().mesh;
		if(m_stampID != 0)	SetStamp(m_stampID);
	}

	void OnDestroy()
	{
		if(m_mesh)
		{
			Destroy(m_mesh);
			m_mesh = null;
		}
	}

	void OnBecameVisible()
	{
		if(m_stampID == 0)return;
		// Stops a second Load of the same ID while the stamp is already loaded.
		if(m_load)return;
		
		m_renderer.material = Work.stampSheet.GetMaterial();
		
		m_load = true;
		Rect uvRect = Work.stampSheet.Load(m_stampID);
		
		m_mesh.uv = new Vector2[]{
			new Vector2(uvRect.xMin,uvRect.yMin),
			new Vector2(uvRect.xMax,uvRect.yMax),
			new Vector2(uvRect.xMax,uvRect.yMin),
			new Vector2(uvRect.xMin,uvRect.yMax)
		};
	}
	
	void	OnBecameInvisible()
	{
		if(m_stampID == 0)return;
		if(!m_load)return;
		m_load = false;
		Work.stampSheet.Release(m_stampID);
	}
	
	public void Clear()
	{
		OnBecameInvisible();
		m_stampID = 0;
	}
	
	public void SetStamp(int stampID)
	{
		if(unawake)Awake();
		
		// Stamp ID 0 means no stamp, so only a real ID is released before it is replaced, which
		// keeps the sheet's load and release calls paired.
		if(m_stampID != 0)
		{
			OnBecameInvisible();
		}
		
		m_stampID = stampID;
		if(m_renderer.isVisible)
		{
			OnBecameVisible();
		}
	}
	
	public void SetColor(Color color)
	{
		if(m_mesh == null)Awake();
		
		m_color = color;
		// Fills one color per vertex, since Unity needs the colors array to match the vertex
		// count.
		Color[] colors = new Color[m_mesh.vertices.Length];
		for(int i=0;i<colors.Length;i++)colors[i] = m_color;
		m_mesh.colors = colors;
	}
	
	public void SetAlpha(float alpha)
	{
		if(m_mesh == null)Awake();
		
		m_color.a = alpha;
		Color[] colors = new Color[m_mesh.vertices.Length];
		for(int i=0;i<colors.Length;i++)colors[i] = m_color;
		m_mesh.colors = colors;
	}

	bool unawake { get { return (m_renderer == null); } }
	
	public int stampID
	{
		get { return m_stampID; }
	}
}
