/*
 * Row in a gacha result list that shows the details of one result, either an equipment or an item.
 * Each Create overload stores the data and a fixed row size, and Start later loads the LWF layout.
 * For equipment it plays the arms or armor frame and fills in stats, names, skill text, skill
 * category colour and the rarity and attribute icons. For an item it plays the item frame and
 * fills in the name and description. Contains hit-tests only the equipment thumbnail.
 */
using UnityEngine;

public class UIGachaResultInfoListItem : UIListItem {
    [SerializeField]
    private LWFObjectEx m_layout;

    [SerializeField]
    private EquipThumb m_equipThumb;

    [SerializeField]
    private ItemThumbnail m_itemThumb;

    private EquipData m_equip;
    private ItemData m_item;
    private UIControl m_control;

    /// <summary>
    /// UIGachaResultInfoListItemのインスタンスを作成
    /// </summary>
    public static UIGachaResultInfoListItem Create(GameObject pref, EquipData data, UIControl control) {
        // Equipment rows are 250 tall and item rows 161, both 620 wide; the list uses these sizes
        // for layout.
        UIGachaResultInfoListItem ret = Utility.Instantiate<UIGachaResultInfoListItem>(pref);
        ret.m_equip = data;
        ret.m_control = control;
        ret.width = 620f;
        ret.height = 250f;

        return ret;
    }

    /// <summary>
    /// UIGachaResultInfoListItemのインスタンスを作成
    /// </summary>
    public static UIGachaResultInfoListItem Create(GameObject pref, ItemData data, UIControl control) {
        UIGachaResultInfoListItem ret = Utility.Instantiate<UIGachaResultInfoListItem>(pref);
        ret.m_item = data;
        ret.m_control = control;
        ret.width = 620f;
        ret.height = 161f;

        return ret;
    }

    /// <summary>
    /// Depends on Create having set m_equip or m_item before Start runs. If neither is set, the
    /// layout loads but no frame or text is chosen.
    /// </summary>
    void Start() {
        m_layout.Load(m_layout.lwfName, false);
        m_layout.control = m_control;

        // Equipment takes priority over an item; each Create sets only one of the two.
        if (m_equip != null) {
            //武器防具箱の描画
            if (m_equip.equipType == EquipType.Arms) {
                m_layout.lwf.rootMovie.GotoAndPlay("arms");
                // Arms rows show attack and critical counters; the armor branch shows defense
                // instead and has no critical counter.
                m_layout.SetNumberMovie("_root.arms_lv_counter", m_equip.level);
                m_layout.SetNumberMovie("_root.arms_attack_counter", m_equip.attack);
                m_layout.SetNumberMovie("_root.arms_cost_counter", m_equip.cost);
                m_layout.SetNumberMovie("_root.arms_critical_counter", m_equip.critical);
                m_layout.SetText("txt_arms_name", m_equip.name);
                m_layout.SetText("txt_armor_name", m_equip.name);

                m_layout.SetText("txt_arms_skill_name", m_equip.skillName);
            } else {

                m_layout.lwf.rootMovie.GotoAndPlay("armor");
                m_layout.SetNumberMovie("_root.armor_lv_counter", m_equip.level);
                m_layout.SetNumberMovie("_root.armor_defense_counter", m_equip.defense);
                m_layout.SetNumberMovie("_root.armor_cost_counter", m_equip.cost);
                m_layout.SetText("txt_arms_name", m_equip.name);
                m_layout.SetText("txt_armor_name", m_equip.name);

                m_layout.SetText("txt_armor_skill_name", m_equip.skillName);
            }

            m_layout.SetText("txt_skill_detail", m_equip.skillDesc);

            // The category colour fills the first four ColorTransform values and the last four are
            // zero. With no category, the text is emptied and the edge gets an all-zero transform.
            if (m_equip.skillCate != null) {
                m_layout.SetText("txt_skill_type", m_equip.skillCate.name);
                var color = new LWF.ColorTransform(m_equip.skillCate.color.r, m_equip.skillCate.color.g, m_equip.skillCate.color.b, m_equip.skillCate.color.a, 0f, 0f, 0f, 0f);
                m_layout.SetColorTransformMovie("skill_type_edge", color);
            } else {
                m_layout.SetText("txt_skill_type", string.Empty);
                var color = new LWF.ColorTransform(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f);
                m_layout.SetColorTransformMovie("skill_type_edge", color);
            }

            // Rarity and attribute IDs are looked up in Work.db, and their label names the icon
            // frame to play.
            m_layout.GotoAndPlayMovie("_root.rarity_icn_set", Work.db.GetRarity(m_equip.rarity).label);
            m_layout.GotoAndPlayMovie("_root.attribute_icn_set", Work.db.GetAttribute(m_equip.attribute).label);
            m_equipThumb.SetEquip(m_equip);
        } else if (m_item != null) {
            //道具箱の描画
            m_layout.lwf.rootMovie.GotoAndPlay("item");
            m_layout.SetText("txt_item_name", m_item.name);
            m_layout.SetText("txt_skill_detail", m_item.description);
            m_itemThumb.SetItem(m_item.itemID, ItemThumbnail.Type.Item);
        }
    }

    /// <summary>
    /// Item rows always return false; equipment rows pass the position to the thumbnail's hit test.
    /// </summary>
    bool Contains(Vector2 pos) {
        if (m_equip != null) {
            return m_equipThumb.Contains(pos);
        }

        return false;
    }
}
