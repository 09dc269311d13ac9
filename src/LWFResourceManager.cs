/*
 * A scene-wide loader that supplies LWF data, textures and bitmap-font resources. Awake stores the
 * instance as the static singleton and plugs its methods into the shared LWF and BitmapFont
 * resource caches and the system font renderer constructor. Data and texture lookups try an
 * assigned AssetBundle first and then Resources under "LWF/". Font data and texture requests
 * return the single serialized asset whatever name is asked for.
 */
using UnityEngine;
using LWF.UnityRenderer;
using BitmapFont;
using System;

public class LWFResourceManager : MonoBehaviour, ILWFLoader {
	[SerializeField] Font m_defaultFont;
	[SerializeField] Font[] m_systemFont;

	static LWFResourceManager s_instance = null;

	// Bitmap Font生成データ格納リソース
	[SerializeField] TextAsset		m_lwfFontData;
	[SerializeField] Texture2D		m_lwfFontTexture;

	public static LWFResourceManager Instance {
		get {
			return s_instance;
		}
	}
	public Font systemFont {
		get { return m_defaultFont; }
	}

	/// <summary>
	/// Returns the first font whose fontNames contains the exact name, otherwise the default font.
	/// </summary>
	public Font GetSystemFont( string name ) {
		for ( int i = 0; i < m_systemFont.Length; i++ ) {
			int n = Array.FindIndex( m_systemFont[i].fontNames, (fontName)=>{ return fontName == name; } );
			if ( 0 <= n ) {
				return m_systemFont[i];
			}
		}

		return m_defaultFont;
	}

	void Awake () {
		// The static font loaders read s_instance, so they need this Awake to have run first.
		s_instance = this;

		LWF.UnityRenderer.ResourceCache rs = LWF.UnityRenderer.ResourceCache.SharedInstance();
		rs.SetLoader(LwfDataLoader,
		             TextureLoader,
		             TextureUnloader);

		BitmapFont.ResourceCache frs = BitmapFont.ResourceCache.SharedInstance();
		frs.SetLoader( LoadLwfFontData, LoadLwfFontTexture, UnloadLwfFontTexture );

		ISystemFontRenderer.SetConstructor(LWFSystemFontRenderer.Create);
	}

	AssetBundle m_lwfDataBundle;
	public void SetLWFDataBundle( AssetBundle ab ) {
		m_lwfDataBundle = ab;
	}

	/// <summary>
	/// Returns null when the asset is in neither the bundle nor Resources.
	/// </summary>
	public byte[] LwfDataLoader (string filename) {
		TextAsset tmp = null;

		// ダウンロードした資材を参瞠Ｓ
		if ( tmp == null && m_lwfDataBundle != null ) {
			// The bundle is consulted only after SetLWFDataBundle has assigned one.
			tmp = m_lwfDataBundle.Load( filename, typeof(TextAsset) ) as TextAsset;
		}

		if ( tmp == null ) {
			tmp = Resources.Load("LWF/" + filename, typeof(TextAsset)) as TextAsset;
		}

		if ( tmp ) {
			return tmp.bytes;
		}

		return null;
	}
	public Texture2D TextureLoader (string filename) {
		Texture2D tmp = null;

		// ダウンロードした資材を参瞠Ｓ
		if ( tmp == null && m_lwfDataBundle != null ) {
			tmp = m_lwfDataBundle.Load( filename, typeof(Texture2D) ) as Texture2D;
		}

		if ( tmp == null ) {
			tmp = Resources.Load("LWF/" + filename, typeof(Texture2D)) as Texture2D;
		}
		return tmp;
	}
	public void TextureUnloader (Texture2D texture) {
		// Textures from either source are released with Resources.UnloadAsset.
		Resources.UnloadAsset(texture);
	}

	/// <summary>
	/// The requested name only appears in the log; the serialized font data is returned, or null
	/// when none is assigned.
	/// </summary>
	static private byte[] LoadLwfFontData( string name ) {
		Debug.LogWarning( "LoadLwfFontData:"+name );
		if ( s_instance.m_lwfFontData == null ) {
			return null;
		}

		return s_instance.m_lwfFontData.bytes;
	}

	static private Texture2D LoadLwfFontTexture( string texturename ) {
		Debug.LogWarning( "LoadLwfFontTexture:"+texturename );
		return s_instance.m_lwfFontTexture;
	}

	/// <summary>
	/// Only logs; the shared font texture stays loaded.
	/// </summary>
	static private void UnloadLwfFontTexture( Texture2D texture ) {
		Debug.LogWarning( "UnloadLwfFontTexture:"+texture.name );
	}
	
}
