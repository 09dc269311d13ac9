/*
 * Shows a timed cut-in whose image is picked by type. Activate stores the type and an end callback
 * and re-enables the object. OnEnable loads the matching texture from Resources, scales the object
 * to the texture's aspect and schedules Deactivate. OnDisable unloads the texture and runs the
 * callback once.
 */
using UnityEngine;
using System;

public class StateCutIn : MonoBehaviour
{
    [SerializeField]
    private TextureSet[] m_textureList;

    [SerializeField]
    private string m_resoucePath;
    [SerializeField]
    private StateCutInType m_type;
    [SerializeField]
    private Material m_material;

    [SerializeField]
    private float m_duration;

    private Texture m_texture;
    private Action m_endCB;

    private void OnEnable()
    {
        // If the type has no entry, or the texture is missing, the cut-in deactivates at once,
        // which still runs the end callback through OnDisable.
        var tex = Array.Find(m_textureList, i => i.type == m_type);
        if (tex == null)
        {
            Debug.LogWarning("StateCutIn not found. " + m_type);
            Deactivate();
            return;
        }
        if (m_texture)
        {
            Resources.UnloadAsset(m_texture);
            m_texture = null;
        }
        m_texture = Resources.Load(m_resoucePath + tex.textureName) as Texture;
        if (m_texture == null)
        {
            Debug.LogWarning("Texture not found." + m_resoucePath + tex.textureName);
            Deactivate();
            return;
        }
        
        m_material.mainTexture = m_texture;
        // Width keeps the entry's size and height is divided by the aspect ratio: a 512 by 256
        // texture with size 2 gives scale (2, 1, 2).
        var texScale = Vector3.one * tex.size;
        var aspectRatio = (float)m_texture.width / m_texture.height;
        if (aspectRatio > 0)
        {
            texScale.y /= aspectRatio;
        }
        else
        {
            texScale.x *= aspectRatio;
        }
        transform.localScale = texScale;
        Invoke("Deactivate", m_duration);
    }

    private void OnDisable()
    {
        if (m_texture)
        {
            Resources.UnloadAsset(m_texture);
            m_texture = null;
        }
        m_material.mainTexture = null;
        if (m_endCB != null)
        {
            m_endCB();
            m_endCB = null;
        }
    }

    public void Activate(StateCutInType cutinType, Action cb = null)
    {
        // A pending callback from an earlier cut-in runs before it is replaced. The new one is
        // stored only after the object is switched off, so OnDisable here cannot call it early.
        if (m_endCB != null)
        {
            m_endCB();
            m_endCB = null;
        }
        m_type = cutinType;
        CancelInvoke("Deactivate");
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
        m_endCB = cb;
        gameObject.SetActive(true);
        
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    [Serializable]
    public class TextureSet
    {
        public StateCutInType type;
        public string textureName;
        public float size;
    }
}
