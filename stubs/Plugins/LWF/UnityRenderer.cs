// Stand-in for the LWF library's Unity renderer (namespace LWF.UnityRenderer): the renderer factory that
// an LWFObject keeps, the system-font renderer base (this project's customised form: Init with a scale,
// SetRichText, SetConstructor) and the shared resource cache that takes the game's loaders.
// Nothing is drawn: the .lwf data and textures are missing art.
using System;
using UnityEngine;

namespace LWF.UnityRenderer
{
	public class Factory
	{
		public Camera camera;
		public float zOffset;
		public float zRate;
	}

	/// <summary>Draws the texts of an LWF with a system font; the game supplies the implementation.</summary>
	public abstract class ISystemFontRenderer
	{
		public enum Style { NORMAL }
		public enum Align { LEFT, CENTER, RIGHT }
		public enum VerticalAlign { TOP }

		static Func<GameObject, string, string, ISystemFontRenderer> s_constructor;

		/// <summary>Sets what makes a renderer for (object, text name, font name).</summary>
		public static void SetConstructor(Func<GameObject, string, string, ISystemFontRenderer> constructor)
		{
			s_constructor = constructor;
		}

		/// <summary>The game's renderer for a text of an LWF on that object (null if none was set).</summary>
		internal static ISystemFontRenderer Create(GameObject go, string textName, string fontName)
		{
			return s_constructor != null ? s_constructor(go, textName, fontName) : null;
		}

		public abstract void Init(float scale, float size, float width, float height, Style style, Align align,
			VerticalAlign verticalAlign, float lineSpacing, float letterSpacing, float leftMargin, float rightMargin);
		public abstract void Destruct();
		public abstract bool SetText(string text, Color color);
		public abstract void SetRichText(bool enable);
		public abstract string GetText();
		public abstract void Render(Matrix4x4 matrix, int layer = 0, Camera camera = null);
		public abstract void Render(Matrix4x4 matrix, Color multColor, int layer = 0, Camera camera = null);
	}

	/// <summary>The loaders every LWF load goes through (data bytes, texture, texture release).</summary>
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
