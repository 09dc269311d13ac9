/*
 * Renders a scroll camera into a square power-of-two RenderTexture and shows it on a sampler mesh
 * sized to the given width and height. The mesh UVs crop the square texture to that aspect ratio.
 * Create instantiates the prefab, parents it, and calls Init, which frees any earlier texture and
 * then wires a new one to the camera and the sampler material. GetUvRect converts a world
 * rectangle into viewport coordinates for that camera. OnEnable restores the texture wiring if it
 * was lost, and LateUpdate keeps the sampler's size fixed against the camera's scale.
 */
using UnityEngine;

public class UIScrollCamera : MonoBehaviour {
	
	[SerializeField]
	private Camera m_scrollCamera = null;

	[SerializeField]
	private GameObject m_sampler = null;

	private RenderTexture	m_renderTex		= null;
	private Material		m_material		= null;

	private bool	m_isInit	= false;
	private float	m_width		= 0f;
	private float	m_height	= 0f;
	private int		m_texSize	= 0;
	private float	m_uvHalfU	= 0f;
	private float	m_uvHalfV	= 0f;
	private bool	m_snatched	= false;
	private bool	m_bCleared	= false;

	public static UIScrollCamera Create( GameObject prefab, Transform t, float width, float height )
	{
		UIScrollCamera obj = Utility.Instantiate<UIScrollCamera>(prefab);
		obj.transform.parent = t;
		Utility.SetLocalXY( obj.transform, 0f, 0f );
		Utility.SetLocalZ( obj.transform, -5f );

		obj.Init( width, height );

		return obj;
	}
	
	public void Init( float width, float height )
	{
		Release();
		
		m_width		= width;
		m_height	= height;
		
		// Picks the smallest power of two that covers the longer side, e.g. 300x200 gives 512.
		m_texSize = GetTextureSize();
		m_renderTex = new RenderTexture( m_texSize, m_texSize, 0, RenderTextureFormat.ARGB32 );
		m_renderTex.generateMips		= false;
		m_renderTex.useMipMap			= false;
		m_renderTex.antiAliasing		= 1;
		m_renderTex.anisoLevel			= 0;
		
		m_scrollCamera.targetTexture = m_renderTex;
		
		if( m_material == null )
		{
			// Reading renderer.material gives this object its own material instance, which
			// OnDestroy later destroys.
			m_material = m_sampler.renderer.material;
		}
		m_material.mainTexture = m_renderTex;
		
		Mesh mesh = m_sampler.GetComponent<MeshFilter>().mesh;
		if( mesh != null )
		{
			mesh.uv = GetSamplerUV();
		}

		m_sampler.transform.localScale = new Vector3( m_width, m_height, 1f );

		m_isInit = true;
	}
	
	private void Release()
	{
		if( m_renderTex != null )
		{
			// A snatched texture has been handed to another owner, so it is dropped here but not
			// destroyed.
			if( !m_snatched )
			{
				Destroy( m_renderTex );
			}
			m_renderTex = null;
			m_snatched = false;
		}
	}

	private int GetTextureSize()
	{
		int max = Mathf.RoundToInt( (m_width>m_height)?m_width:m_height );
		// Checks sizes 1 through 2048; a longer side above 2048 falls through and gives 0.
		for( int id=0; id<=11; id++ )
		{
			int size = 1 << id;
			if( max <= size )
			{
				return size;
			}
		}

		return 0;
	}

	private Vector2[] GetSamplerUV()
	{
		float center = 0.5f;

		// The shorter side fills a smaller share of the texture: width 200 and height 400 give
		// half U 0.25 and half V 0.5, so U spans 0.25 to 0.75.
		m_uvHalfU = (m_width/m_height)*0.5f;
		m_uvHalfV = (m_height/m_height)*0.5f;
		if( m_width > m_height  )
		{
			m_uvHalfU = 0.5f;
			m_uvHalfV = (m_height/m_width)*0.5f;
		}

		// The order of these corners must match the vertex order of the sampler mesh.
		return new Vector2[]{
			new Vector2( center-m_uvHalfU,	center-m_uvHalfV ),
			new Vector2( center+m_uvHalfU,	center+m_uvHalfV ),
			new Vector2( center+m_uvHalfU,	center-m_uvHalfV ),
			new Vector2( center-m_uvHalfU,	center+m_uvHalfV ),
		};
	}

	public RenderTexture renderTex
	{
		get{ return m_renderTex; }
	}

	public bool snatched
	{
		get { return m_snatched; }
		set { m_snatched = value; }
	}
	
	public Rect GetUvRect( ref Vector2 worldPos, ref float width, ref float hight )
	{
		float middleW = 0.5f * width;
		float middleH = 0.5f * hight;
		Vector3 left_bottom	= new Vector3( worldPos.x - middleW, worldPos.y - middleH, 0.0f );
		Vector3 right_top	= new Vector3( worldPos.x + middleW, worldPos.y + middleH, 0.0f );

		Camera camera = m_scrollCamera;
		Vector3 uv_lb = camera.WorldToViewportPoint( left_bottom );
		Vector3 uv_rt = camera.WorldToViewportPoint( right_top );

		// Each call can move worldPos and shrink width or hight through ref, so later calls see
		// the adjusted values, and the caller gets them back.
		uv_lb.x = AdjustClamp( uv_lb.x, ref worldPos.x, ref width, camera.pixelWidth, m_uvHalfU );
		uv_lb.y = AdjustClamp( uv_lb.y, ref worldPos.y, ref hight, camera.pixelHeight, m_uvHalfV );
		uv_rt.x = AdjustClamp( uv_rt.x, ref worldPos.x, ref width, camera.pixelWidth, m_uvHalfU );
		uv_rt.y = AdjustClamp( uv_rt.y, ref worldPos.y, ref hight, camera.pixelHeight, m_uvHalfV );
		
		Rect rect = new Rect(uv_lb.x, uv_lb.y, uv_rt.x - uv_lb.x, uv_rt.y - uv_lb.y);
		return rect;
	}

	private float AdjustClamp( float v, ref float p, ref float s, float camSize, float uvHalf )
	{
		float clamp = Mathf.Clamp( v, 0f, 1f );
		if( clamp != v )
		{
			// clamp が起こった距離
			float delta = (v - clamp) * camSize;

			p = p - delta * 0.3f;
			s = s - Mathf.Abs( delta ) * 0.7f;
		}

		return clamp;
	}
	
	public bool isVisible
	{
		get
		{
			return m_sampler.gameObject.activeSelf;
		}
		set
		{
			if( m_sampler.gameObject.activeSelf != value )
			{
				m_sampler.SetActive( value );
			}
		}
	}
	
	private void OnEnable()
	{
		if( !m_isInit )
		{
			return;
		}

		isVisible = true;
		
		if( m_renderTex == null )
		{
			Init( m_width, m_height );
		}
		
		// If the camera points at a different texture, that texture is destroyed once the camera
		// is rewired.
		if( m_scrollCamera.targetTexture != m_renderTex )
		{
			RenderTexture targetTexture = m_scrollCamera.targetTexture;
			m_scrollCamera.targetTexture = m_renderTex;
			Destroy( targetTexture );
			targetTexture = null;
		}
		
		if( m_material.mainTexture != m_renderTex )
		{
			m_material.mainTexture = m_renderTex;
		}
	}
	
	private void OnDestroy()
	{
		if( m_material != null )
		{
			m_material.mainTexture = null;
			Destroy( m_material );
			m_material = null;
		}

		Release();
	}

	private void OnPreRender()
	{
		// Clears colour and depth only before the first render; later frames draw over the old
		// content.
		if( !m_bCleared )
		{
			GL.Clear( true, true, Color.clear );
			m_bCleared = true;
		}
	}
	
	private void LateUpdate()
	{
		Vector3 camScale = m_scrollCamera.transform.lossyScale;

		// Dividing by the camera's lossy scale keeps the sampler at m_width by m_height; a zero
		// scale is skipped to avoid dividing by zero.
		if( camScale.x != 0f && camScale.y != 0f )
		{
			m_sampler.transform.localScale = new Vector3( m_width / camScale.x, m_height / camScale.y, 1f );
		}
	}
}
