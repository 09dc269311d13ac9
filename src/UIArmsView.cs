/*
 * Shows details of one piece of equipment in an LWF layout, with a thumbnail. SetEquip stores the
 * data, and Refresh loads the layout on first use and picks the arms or protector frame. It then
 * fills counters, labels and icons and tints the skill edge. A null item hides the view instead.
 */
using UnityEngine;

public class UIArmsView : MonoBehaviour
{
    [SerializeField]
    private LWFObjectEx m_layout;
    [SerializeField]
    private EquipThumb m_thumb;

    [SerializeField]
    private string[] m_buffIcons;

    private Vector2 m_basePoint;
    private Vector2 m_offset;
    
    private Vector2 m_size;

    private EquipData m_equip;

    private void Init()
    {
        m_layout.Load(m_layout.lwfName);
        m_layout.AddMovieEventHandler("gears_img_tgt", m =>
        {
            var pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
            Utility.SetLocalXY(m_thumb.transform, pos.x, -pos.y);
        });
        // With the component left disabled here, Refresh advances the layout itself through
        // UpdateLWF calls.
        m_layout.enabled = false;
    }

    private void Refresh()
    {
        if (m_equip == null)
        {
            Clear();
            return;
        }

        if (!m_layout.isLoaded)
        {
            Init();
        }

        
        if (m_equip.isArms)
        {
            // Items with skillID 0 use the noskill frame. UpdateLWF runs at once so the chosen
            // frame is applied before its counters are set.
            m_layout.GotoAndPlayMovie("battle_skill_set", m_equip.skillID == 0 ? "arms_indicate_noskill" : "arms_indicate", false);
            m_layout.UpdateLWF(0, int.MinValue, int.MinValue, false);
            m_layout.SetNumberMovie("_root.battle_skill_set.arms_attack_counter", m_equip.attack);
            m_layout.SetNumberMovie("_root.battle_skill_set.arms_critical_counter", m_equip.critical);
        }
        else
        {
            m_layout.GotoAndPlayMovie("battle_skill_set", m_equip.skillID == 0 ? "protector_indicate_noskill" : "protector_indicate", false);
            m_layout.UpdateLWF(0, int.MinValue, int.MinValue, false);
            // Protectors show m_equip.param as their defense counter instead of attack and
            // critical.
            m_layout.SetNumberMovie("_root.battle_skill_set.armor_defense_counter", m_equip.param);
        }

        m_layout.SetText("txt_arms_name", m_equip.name);
        m_layout.SetNumberMovie("_root.battle_skill_set.arms_lv_counter", m_equip.level);

        m_layout.GotoAndPlayMovie("rarity_icn_set", Work.db.GetRarity(m_equip.rarity).label);
        m_layout.GotoAndPlayMovie("attribute_icn_set", Work.db.GetAttribute(m_equip.attribute).label);

        // Skill texts and the edge tint are set only when there is a skill; the edge color is
        // multiplied in with zero offsets.
        if(m_equip.skillID != 0)
        {
            m_layout.SetText("txt_arms_skill_name", m_equip.skillName);
            m_layout.SetText("txt_skill_detail", m_equip.skillDesc);
            m_layout.SetText("txt_skill_type", m_equip.skillType);

            var movie = m_layout.lwf["skill_type_edge"];
            if(movie != null && m_equip.skillCate != null)
            {
                var color = m_equip.skillCate.color;
                movie.SetColorTransform(new LWF.ColorTransform(color.r, color.g, color.b, color.a, 0, 0, 0, 0));
            }
        }


        m_layout.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
        m_thumb.SetEquip(m_equip);
        gameObject.SetActive(true);
    }

    public void Clear()
    {
        m_thumb.Clear();
        gameObject.SetActive(false);
    }

    public void SetEquip(EquipData equipData)
    {
        m_equip = equipData;
        Refresh();
    }
}
