/*
 * Shows an item or equip icon on a mesh by writing the icon's rectangle from a shared sheet into
 * the mesh's UVs, loading it from the sheet only while the renderer is visible and releasing it
 * when hidden. SetItem chooses the sheet from Type, releases any previous id first, and loads at
 * once if the mesh is already visible; Clear releases and zeroes the id. An id of 0 means empty,
 * and a non-zero id set in the inspector is shown as an Item when Awake runs. SetColor and
 * SetAlpha tint through per-vertex colours.
 */
using UnityEngine;

public class ItemThumbnail : MonoBehaviour
{
    public enum Type
    {
        Item,
        Equip,
    }

    [SerializeField]
    private int m_itemID;
    public int itemID { get { return m_itemID; } }
    private MeshRenderer m_renderer = null;
    private Mesh m_mesh = null;
    private bool m_load = false;
    private Color m_color;
    private FixedSizeTextureSheet m_sheet = null;

    private bool unawake
    {
        get
        {
            return m_renderer == null;
        }
    }

    private void Awake()
    {
        if(m_renderer != null)
        {
            return;
        }

        m_renderer = GetComponent<MeshRenderer>();
        m_color = Color.white;
        if(m_mesh == null)
        {
            // MeshFilter.mesh gives this renderer its own mesh copy, so UV and colour writes
            // affect only this thumbnail; OnDestroy destroys that copy.
            m_mesh = GetComponent<MeshFilter>().mesh;
        }

        if (m_itemID != 0)
        {
            SetItem(m_itemID, Type.Item);
        }
    }

    private void OnDestroy()
    {
        if (m_mesh)
        {
            Destroy(m_mesh);
            m_mesh = null;
        }
    }

    private void OnBecameVisible()
    {
        if(m_itemID != 0 && m_load == false)
        {
            m_load = true;
            m_renderer.material = m_sheet.GetMaterial();
            var rect = m_sheet.Load(m_itemID);
            m_mesh.uv = new[]
            {
                new Vector2(rect.xMin, rect.yMin),
                new Vector2(rect.xMax, rect.yMax),
                new Vector2(rect.xMax, rect.yMin),
                new Vector2(rect.xMin, rect.yMax),
            };
        }
    }

    private void OnBecameInvisible()
    {
        if(m_itemID != 0 && m_load)
        {
            m_load = false;
            m_sheet.Release(m_itemID);
        }
    }

    public void Clear()
    {
        OnBecameInvisible();
        m_itemID = 0;
    }

    public void SetItem(int itemID, Type type = Type.Item)
    {
        if(unawake)
        {
            Awake();
        }

        if(m_itemID != 0)
        {
            // The release goes to m_sheet, which still points at the sheet that loaded the old id
            // because it is reassigned only after this call.
            OnBecameInvisible();
        }
        m_itemID = itemID;

        switch(type)
        {
        case Type.Item:
            m_sheet = Work.itemSheet;
            break;
        case Type.Equip:
            m_sheet = Work.equipSheet;
            break;
        }

        if (m_renderer.isVisible)
        {
            OnBecameVisible();
        }
    }

    public void SetColor(Color color)
    {
        if(m_mesh == null)
        {
            Awake();
        }
        m_color = color;
        // Mesh.colors needs one entry per vertex, so the array length follows the vertex count.
        Color[] colors = new Color[m_mesh.vertices.Length];
        for(int i = 0; i < colors.Length; ++i)
        {
            colors[i] = m_color;
        }
        m_mesh.colors = colors;
    }

    public void SetAlpha(float alpha)
    {
        if(m_mesh == null)
        {
            Awake();
        }
        // Only alpha changes; RGB stays from the last SetColor, or white as set in Awake.
        m_color.a = alpha;
        Color[] colors = new Color[m_mesh.vertices.Length];
        for(int i = 0; i < colors.Length; ++i)
        {
            colors[i] = m_color;
        }
        m_mesh.colors = colors;
    }
}
