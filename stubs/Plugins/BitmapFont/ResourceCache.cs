// Stand-in for the BitmapFont library that comes with LWF (namespace BitmapFont): its shared resource
// cache, which takes the loaders of the bitmap-font data and texture. Fonts are missing art.
using System;
using UnityEngine;

namespace BitmapFont
{
	public class ResourceCache
	{
		static ResourceCache s_instance;

		Func<string, byte[]> m_dataLoader;
		Func<string, Texture2D> m_textureLoader;
		Action<Texture2D> m_textureUnloader;

		public static ResourceCache SharedInstance()
		{
			if (s_instance == null) s_instance = new ResourceCache();
			return s_instance;
		}

		public void SetLoader(Func<string, byte[]> dataLoader, Func<string, Texture2D> textureLoader, Action<Texture2D> textureUnloader)
		{
			m_dataLoader = dataLoader;
			m_textureLoader = textureLoader;
			m_textureUnloader = textureUnloader;
		}
	}
}
