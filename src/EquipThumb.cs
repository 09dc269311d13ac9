/*
 * Draws an equipment thumbnail on a square plane whose side comes from m_sizeType. It takes its
 * image from the shared equip sheet only while the renderer is visible and gives it back when
 * hidden, so each Load is matched by one Release for the same equipID. SetEquip is the entry
 * point: it runs Awake on demand, builds the frame and type-icon LWF children once when decoration
 * is on, and picks their movies from the equip's rarity, attribute and arms type or kind. An
 * equipID of 0 means empty, and SetColor and SetAlpha tint the plane and the LWF children
 * together.
 */
using UnityEngine;

public class EquipThumb : SimplePlane
{
    [SerializeField]
    private bool m_decorate;
    [SerializeField]
    private SizeType m_sizeType;
    /// <summary>
    /// Sets both the plane's side length in Awake and the frame asset, icon asset and icon offset
    /// in InitDecorate.
    /// </summary>
    private enum SizeType
    {
        Small,
        Medium,
        Large,
        Battle,
    }

    /// <summary>
    /// Both are created by InitDecorate when m_decorate is set; a non-null m_frame marks that
    /// decoration already exists, and both stay null otherwise.
    /// </summary>
    private LWFObjectEx m_frame;
    private LWFObjectEx m_iconType;
    private MeshRenderer m_renderer;

    /// <summary>
    /// True while this instance holds a sheet load for m_equipID, which keeps each Load paired with
    /// exactly one Release.
    /// </summary>
    private bool m_loaded;
    private Color m_color;

    private int m_equipID;
    private EquipType m_equipType;

    protected override void Awake()
    {
        // SetEquip, SetColor and SetAlpha call Awake themselves when the renderer is missing, so
        // this guard keeps a later call, including Unity's own, from redoing setup.
        if (m_renderer != null)
        {
            return;
        }

        // 192 applies only if m_sizeType holds a value outside the four cases; Large, for example,
        // gives a 256 by 256 plane, and the size is set before base.Awake runs.
        var size = 192;
        switch (m_sizeType)
        {
        case SizeType.Small: size = 96; break;
        case SizeType.Medium: size = 128; break;
        case SizeType.Large: size = 256; break;
        case SizeType.Battle: size = 128; break;
        }
        m_width = size;
        m_height = size;

        base.Awake();
        m_renderer = GetComponent<MeshRenderer>();

        m_color = Color.white;
        m_equipID = 0;
        m_equipType = EquipType.Unknown;
    }

    private void OnBecameVisible()
    {
        if (isEmpty) return;
        if (m_loaded == false)
        {
            m_loaded = true;
            // Load returns the UV rectangle for m_equipID on the sheet's material;
            // OnBecameInvisible, Clear or a later SetEquip releases it.
            m_renderer.material = Work.equipSheet.GetMaterial();
            SetUV(Work.equipSheet.Load(m_equipID));
        }
    }

    private void OnBecameInvisible()
    {
        if (isEmpty) return;
        if (m_loaded)
        {
            // Clearing the flag first means repeated calls, such as Clear after the thumbnail
            // already left view, release only once.
            m_loaded = false;
            Work.equipSheet.Release(m_equipID);
        }
    }

    private void InitDecorate()
    {
        if (m_frame != null)
        {
            Debug.LogWarning("Decorate already init.");
            return;
        }

        string frameLwf = string.Empty;
        string iconLwf = string.Empty;
        Vector3 lp = Vector3.zero;

        switch (m_sizeType)
        {
        case SizeType.Small:
            frameLwf = "rarity_edge";
            iconLwf = "rarity_edge_type";
            // The icon offset grows with the plane, 29, 37 and 75 units for the 96, 128 and 256
            // sizes, placing it toward the upper left of the centred frame.
            lp = new Vector3(-29f, 29f, -0.01f);
            break;
        case SizeType.Medium:
            frameLwf = "rarity_edge_128";
            iconLwf = "rarity_edge_type_128";
            lp = new Vector3(-37f, 37f, -0.01f);
            break;
        case SizeType.Large:
            frameLwf = "rarity_edge_256";
            iconLwf = "rarity_edge_type_256";
            lp = new Vector3(-75f, 75f, -0.01f);
            break;
        case SizeType.Battle:
            frameLwf = "battle_rarity_edge_128";
            iconLwf = "rarity_edge_type_128";
            lp = new Vector3(-37f, 37f, -0.01f);
            break;
        }

        m_frame = CreateLWF(frameLwf, new Vector3(0f, 0f, 0.01f));
        m_iconType = CreateLWF(iconLwf, lp);
        // The type icon is kept disabled, so it changes only through the explicit UpdateLWF calls
        // after its label or colour is set.
        m_iconType.factory.zRate = 0f;
        m_iconType.enabled = false;
    }

    private LWFObjectEx CreateLWF(string lwfName, Vector3 localPos)
    {
        // Each LWF child gets its own GameObject under this transform with this object's layer, so
        // it is drawn through the same layer as the thumbnail.
        var go = new GameObject(lwfName, new [] { typeof(LWFObjectEx) });
        go.layer = this.gameObject.layer;

        var trans = go.transform;
        trans.parent = this.transform;
        trans.localPosition = localPos;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;

        var lwf = go.GetComponent<LWFObjectEx>();
        lwf.Load(lwfName, false);
        // Shifts the root movie back by half its size so it is centred on the child's local
        // position; a 128 by 128 movie moves by -64, -64.
        lwf.lwf.rootMovie.Move(lwf.lwf.width * -0.5f, lwf.lwf.height * -0.5f);

        return lwf;
    }

    public void Clear()
    {
        // The release must come before m_equipID is zeroed, because OnBecameInvisible uses the id
        // and returns early once isEmpty is true.
        OnBecameInvisible();
        m_equipID = 0;
        this.gameObject.SetActive(false);
    }

    public void SetEquip(EquipMaster equip)
    {
        if(equip == null)
        {
            Clear();
            return;
        }

        if(m_renderer == null)
        {
            Awake();
        }

        // Decoration is built on the first non-null SetEquip and reused for every later equip.
        if(m_decorate && m_frame == null)
        {
            InitDecorate();
        }

        this.gameObject.SetActive(true);

        // The old equip is released before the id changes; otherwise m_loaded would stay true, the
        // new id would never be loaded, and the later Release would name the new id instead of the
        // loaded one.
        if(isEmpty == false)
        {
            OnBecameInvisible();
        }

        m_equipID = equip.equipID;
        m_equipType = equip.equipType;

        if (m_decorate)
        {
            // Rarity selects the frame's top-level movie and attribute its sub-movie; Small and
            // Medium show rarity only, while Battle ignores rarity and shows the arms_edge frame
            // per attribute.
            var rarity = Work.db.GetRarity(equip.rarity);
            var attr = Work.db.GetAttribute(equip.attribute);
            switch (m_sizeType)
            {
            case SizeType.Small:
            case SizeType.Medium:
                m_frame.GotoAndPlayMovie("_root", rarity.label, false);
                break;
            case SizeType.Large:
                m_frame.GotoAndPlayMovie("_root", rarity.label, false);
                m_frame.GotoAndPlayMovie(rarity.label, attr.label, false);
                break;
            case SizeType.Battle:
                m_frame.GotoAndPlayMovie("_root", "arms_edge", false);
                m_frame.GotoAndPlayMovie("arms_edge", attr.label, false);
                break;
            }
            // Only rarities with anim set keep the frame component running; a still frame is
            // stepped once with zero time so the newly chosen movie is drawn.
            m_frame.enabled = rarity.anim;
            if (m_frame.enabled == false)
            {
                m_frame.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
            }

            var iconLabel = string.Empty;

            // Icon labels join parts with underscores: arms give armsTypeLabel_attrLabel, other
            // non-avatar equips give protector_kindLabel_attrLabel, and avatars get
            // attribute_none.
            if(m_equipType == EquipType.Arms)
            {
                iconLabel = Work.db.GetArmsType(equip.armsType).label + "_" + attr.label;
            }
            else if(equip.isAvatar == false)
            {
                iconLabel = "protector_" + Work.db.GetKind(equip.kind).label + "_" + attr.label;
            }
            else
            {
                iconLabel = "attribute_none";
            }

            m_iconType.GotoAndPlayMovie("type", iconLabel, false);
            if (m_iconType.enabled == false)
            {
                m_iconType.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
            }
        }

        // Avatars hide the frame; any other equip shows it again.
        if(m_frame != null)
        {
            m_frame.gameObject.SetActive(equip.isAvatar == false);
        }

        // OnBecameVisible fires only when visibility changes, so an already visible thumbnail
        // loads its new image here.
        if (m_renderer.isVisible)
        {
            OnBecameVisible();
        }
    }

    public bool isEmpty
    {
        get
        {
            return m_equipID == 0;
        }
    }

    public int equipID
    {
        get
        {
            return m_equipID;
        }
    }

    public override void SetColor(Color color)
    {
        if (m_renderer == null)
        {
            Awake();
        }

        base.SetColor(color);

        // The colour is remembered so that a later SetAlpha keeps these RGB values.
        m_color = color;
        if(m_decorate && m_frame != null)
        {
            var cpt = new LWF.ColorTransform(
                m_color.r,
                m_color.g,
                m_color.b,
                m_color.a,
                0f, 0f, 0f, 0f);
            m_frame.SetColorTransform(cpt);
            if(m_frame.enabled == false)
            {
                m_frame.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
            }

            m_iconType.SetColorTransform(cpt);
            // The icon is disabled at creation and not enabled anywhere in this class, so it is
            // stepped every time to show the new tint.
            m_iconType.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
        }
    }

    public override void SetAlpha(float alpha)
    {
        if (m_renderer == null)
        {
            Awake();
        }

        base.SetAlpha(alpha);

        // Only alpha changes; RGB stays from the last SetColor, or white as set in Awake.
        m_color.a = alpha;
        if (m_decorate && m_frame != null)
        {
            var cpt = new LWF.ColorTransform(
                m_color.r,
                m_color.g,
                m_color.b,
                m_color.a,
                0f, 0f, 0f, 0f);
            m_frame.SetColorTransform(cpt);
            if (m_frame.enabled == false)
            {
                m_frame.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
            }

            m_iconType.SetColorTransform(cpt);
            m_iconType.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
        }
    }
}
