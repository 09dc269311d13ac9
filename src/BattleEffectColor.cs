/*
 * Recolors this object's descendant particle systems. It builds a material from the
 * "Custom/EffectColorChange" shader, copies each renderer's main texture into it and sets its
 * emission color. When the shader cannot be found, it logs a warning and changes nothing.
 */
using UnityEngine;
using System.Linq;

/*エフェクトの色を変更する*/
public class BattleEffectColor : MonoBehaviour
{
	private Color m_effect_color;
	private Material _material;
	
	// Use this for initialization
	void Start()
	{
		m_effect_color = Color.white;
	}

	void OnDestroy()
	{
		// シェーダを削除
		if(_material != null)
		{
			// Destroys the material currently held in _material, which is the last one SetColor
			// created.
			DestroyImmediate(_material , true);
		}
	}

	public void SetColor(Color color_data)
	{

		m_effect_color = color_data;
		Shader shader_data = Shader.Find("Custom/EffectColorChange");
		if(shader_data == null)
		{
			Debug.LogWarning("no shader for setcolor");
			return;
		}

		// The root transform is filtered out, so only descendants are recolored.
		GameObject[] objs = gameObject.GetComponentsInChildren<Transform>().Where(c => c != gameObject.transform).Select(c => c.gameObject).ToArray();

		if (objs != null)
		{
			foreach (GameObject v1 in objs)
			{
				ParticleSystem p_effect = v1.GetComponent<ParticleSystem>();
				if (p_effect != null)
				{
					_material = new Material(shader_data);
					_material.SetColor("_EmisColor" , m_effect_color);
					_material.mainTexture = v1.renderer.material.mainTexture;
					p_effect.renderer.material = _material;
				}
			}		
		}
	}
}
