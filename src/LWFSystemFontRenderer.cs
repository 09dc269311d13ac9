/*
 * Draws LWF text with a Unity TextMesh on a child GameObject that the constructor creates under
 * the given parent. Init sets the font size, the anchor and a horizontal offset taken from the
 * alignment. SetText stores the color, decides whether rich text and color-tag handling apply,
 * then writes the text. Each Render call moves the child to the matrix translation plus that
 * offset and reapplies the color. When the text holds hex color tags, their alpha digits are
 * rewritten to the mesh alpha whenever it changes, so tagged spans follow the same fade.
 */
using UnityEngine;
using System.Text;
using System.Text.RegularExpressions;
using System;

class LWFSystemFontRenderer : LWF.UnityRenderer.ISystemFontRenderer
{
	//*******************************************************************************
	//* public
	//*******************************************************************************
	const string kColorTagPatten = "<color=#[a-fA-F0-9]{8}>";

	Transform		m_textTrans;
	TextMesh		m_textMesh;
	Vector3			m_offset;
	Color			m_color;
	float			m_width;
	bool			m_useColorTab;
	/// <summary>
	/// The last alpha written into the color tags, from 0 to 255. Render compares against it to
	/// skip the rewrite when the value hasn't changed.
	/// </summary>
	byte			m_alpha;
	bool			m_richText;



	LWFSystemFontRenderer(GameObject go,string textName,string fontName)
	{
		// The TextMesh component is added when the object is created, and sharing the parent's
		// layer makes cameras that filter by layer treat the text like its parent.
		GameObject textGO = new GameObject(string.IsNullOrEmpty(textName)?"SystemFont":textName,new System.Type[] { typeof(TextMesh) });
		textGO.layer = go.layer;

		MeshRenderer meshRenderer = textGO.renderer as MeshRenderer;
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;

		LWFResourceManager resManager = LWFResourceManager.Instance;
		if(resManager) {
			// m_textMesh is only assigned inside this branch. SetText and GetText test it before
			// use.
			Font font = resManager.GetSystemFont(fontName);

			m_textMesh = textGO.GetComponent<TextMesh>();
			m_textMesh.font = font;
			textGO.renderer.sharedMaterial = font.material;
		}

		m_textTrans = textGO.transform;
		m_textTrans.parent = go.transform;
		m_textTrans.localScale = Vector3.one;
		m_textTrans.localPosition = Vector3.zero;

		m_richText = true;
	}
	public static LWFSystemFontRenderer Create(GameObject go,string textName,string fontName) { return new LWFSystemFontRenderer(go,textName,fontName); }
	public override void	Init(float scale,float size,float width,float height,Style style,Align align,VerticalAlign verticalAlign,float lineSpacing,float letterSpacing,float leftMargin,float rightMargin)
	{
		m_textMesh.fontSize = Mathf.RoundToInt(size);
		m_textMesh.characterSize = 10;
		
		m_width = width;
		m_offset = Vector3.zero;
		// Center and right anchors put the text's reference point at its middle or right edge, so
		// the offset moves that point into the box. With width 200 the x offset is 100 for CENTER
		// and 200 for RIGHT. It stays 0 for LEFT or any other value.
		switch (align)
		{
			case Align.LEFT:
				m_textMesh.anchor = TextAnchor.UpperLeft;
				m_textMesh.alignment = TextAlignment.Left;
				break;
			case Align.CENTER:
				m_textMesh.anchor = TextAnchor.UpperCenter;
				m_textMesh.alignment = TextAlignment.Center;
				m_offset.x = width / 2.0f;
				break;
			case Align.RIGHT:
				m_textMesh.anchor = TextAnchor.UpperRight;
				m_textMesh.alignment = TextAlignment.Right;
				m_offset.x = width;
				break;
		}
	}
	public override void	Destruct()
	{
		if(m_textTrans) {
			UnityEngine.Object.Destroy((m_textTrans.gameObject));
		}
		// Once these fields are cleared, GetText returns an empty string and SetText changes
		// nothing.
		m_textTrans = null;
		m_textMesh = null;
	}
	public override bool	SetText(string text,Color color)
	{
		m_color = color;

		if(m_textMesh) {
			m_textMesh.color		= color;
			// Rich text is turned on only when the text contains a closing tag "</".
			m_textMesh.richText		= (m_richText == true && (text.IndexOf("</") >= 0));
			m_useColorTab			= (m_richText == true && Regex.IsMatch(text, kColorTagPatten));

			// Passing force refreshes m_alpha from the color just set, whatever value was cached.
			if(m_useColorTab) {
				UpdateColorTagAlpha(true);
			}

			Utility.SetText(m_textMesh,text,m_width,0f);
		}

		return (false);
	}
	public override void	SetRichText(bool enable)
	{
		m_richText = enable;
	}
	public override string	GetText()
	{
		return (m_textMesh ? m_textMesh.text : String.Empty);
	}
	public override void	Render(Matrix4x4 matrix,int layer=0,Camera camera=null)
	{
		// Only the translation column of the matrix is used, so rotation and scale from the matrix
		// never reach the text.
		m_textTrans.position = new Vector3(matrix.m03,matrix.m13,matrix.m23) + m_offset;
		m_textMesh.color = m_color;

		if(m_useColorTab) {
			UpdateColorTagAlpha();
		}
	}
	public override void	Render(Matrix4x4 matrix,Color multColor,int layer=0,Camera camera=null)
	{
		m_textTrans.position = new Vector3(matrix.m03,matrix.m13,matrix.m23) + m_offset;
		// multColor scales each channel. For example, alpha 1 times 0.5 gives 0.5, which
		// UpdateColorTagAlpha then writes into the tags as "80".
		m_textMesh.color = m_color * multColor;

		if(m_useColorTab) {
			UpdateColorTagAlpha();
		}
	}



	//*******************************************************************************
	//* private
	//*******************************************************************************
	void	UpdateColorTagAlpha(bool force=false)
	{
		// Convert.ToByte rounds to the nearest value: alpha 0.5 gives 127.5, which becomes 128 and
		// is formatted below as "80".
		byte newAlpha = System.Convert.ToByte(255 * Mathf.Clamp01(m_textMesh.color.a));
		if(!force && (!m_useColorTab || m_alpha == newAlpha)) {
			return;
		}
		m_alpha = newAlpha;

		string alpha = m_alpha.ToString("x2");

		string text = m_textMesh.text;
		Regex pattern = new Regex(kColorTagPatten);
	
		StringBuilder str = new StringBuilder();

		int startIndex = 0;
		for(;;) {
			Match match = pattern.Match(text, startIndex);
			if(!match.Success) {
				break;
			}

			// Copies everything up to the tag's alpha digits, appends the new alpha, and resumes
			// at the closing '>'. With alpha 255, "<color=#ff000080>" becomes "<color=#ff0000ff>",
			// and the RGB part is kept.
			str.Append(text.Substring(startIndex, match.Index + 14 - startIndex));
			str.Append(alpha);

			startIndex = match.Index + 16;
		}
		// Appends the text after the last tag, or the whole text when no tag matched.
		str.Append(text.Substring(startIndex, text.Length - startIndex));

		m_textMesh.text = str.ToString();
	}
}
