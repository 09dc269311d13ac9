/*
 * One card in the gacha result carousel. Create stores the equipment or item and the decide
 * callback. UIGachaStaging calls Init when this card's turn comes in the drop sequence: Init loads
 * the card, flash and rarity LWF movies, fills in text and counters, and hooks the "arms256" movie
 * so that a Unity thumbnail follows it. That thumbnail is a mesh with the equipment texture or an
 * ItemThumbnail. The card's "end" event calls Init's callback after a delay that depends on
 * rarity. SetArrow later switches the card to browsing and wires its page buttons, and OnDestroy
 * frees the material copy and the loaded texture.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIGachaResultListItem : UIListItem {
    /// <summary>
    /// Callback that receives the index of the card to scroll to.
    /// </summary>
    public delegate void SetFocus(int index);
    [SerializeField]
    private LWFObjectEx m_layout;
    [SerializeField]
    private LWFObjectEx m_layoutFlash;
    [SerializeField]
    private EquipThumb m_thumb;

    [SerializeField]
    private ItemThumbnail m_itemThumb;

    [SerializeField]
    private LWFObjectEx m_rarity;

    [SerializeField]
    private MeshRenderer m_mr;

    private Material m_material;
    private Texture2D m_texture;
    private EquipData m_equipData;
    private ItemData m_itemData;
    private Transform m_thumbTrans;
    /// <summary>
    /// Bound to the decide button's hit area in Init.
    /// </summary>
    private Action m_checkCallback;

    public static UIGachaResultListItem Create(GameObject prefab, EquipData equip, Action checkCallback) {
        UIGachaResultListItem ret = Utility.Instantiate<UIGachaResultListItem>(prefab);
        ret.m_checkCallback = checkCallback;
        ret.m_equipData = equip;

        return ret;
    }

    public static UIGachaResultListItem Create(GameObject prefab, ItemData item, Action checkCallback) {
        UIGachaResultListItem ret = Utility.Instantiate<UIGachaResultListItem>(prefab);
        ret.m_checkCallback = checkCallback;
        ret.m_itemData = item;

        return ret;
    }

    public void Init(Action endCallback) {
        m_layout.Load(m_layout.lwfName, false);
        // The decide button starts hidden and appears only when SetArrow moves it to frame 0.
        m_layout.AddButtonReleaseHandler("in_hit_btn_decide", m_checkCallback);
        m_layout.GotoAndPlayMovie("_root.arms_descript.btn_decide", "invisible");
        // The end callback is not called directly; a coroutine on this card delays it.
        m_layout.AddEventHandler("end", (m, b) => StartCoroutine(yDelayEndCallback(endCallback)), null);

        m_layoutFlash.Load(m_layoutFlash.lwfName, false);
        // Setting the shader on sharedMaterial changes the material that every renderer sharing it
        // uses, not just this flash layer.
        m_layoutFlash.renderer.sharedMaterial.shader = Shader.Find("LWF/NormalAdditive");

        //武器防具箱の場合
        if (m_equipData != null) {
            m_rarity.Load(m_rarity.lwfName, false);
            m_rarity.GotoAndPlayMovie("_root.gacha_rarity", Work.db.GetRarity(m_equipData.rarity).label);

            //武器
            if (m_equipData.equipType == EquipType.Arms) {
                m_layout.GotoAndPlayMovie("_root.arms_descript", "arms");
                m_layout.GotoAndPlayMovie("_root.arms_descript.type_icn_set", Work.db.GetArmsType(m_equipData.armsType).label);
                m_layout.GotoAndPlayMovie("_root.arms_descript.attribute_icn_set", Work.db.GetAttribute(m_equipData.attribute).label);

                //Flash上でイベント対象を生成するため、初回起動
                m_layout.UpdateLWF(0f, int.MinValue, int.MinValue);

                // The generic param field fills the attack counter for arms and the armor counter
                // in the armor branch.
                m_layout.SetNumberMovie("_root.arms_descript.arms_attack_counter", m_equipData.param);
                m_layout.SetNumberMovie("_root.arms_descript.arms_critical_counter", m_equipData.critical);
            }
            //防具
            else {
                m_layout.GotoAndPlayMovie("_root.arms_descript", "armor");

                m_layout.GotoAndPlayMovie("_root.arms_descript.type_icn_set", Work.db.GetKind(m_equipData.kind).label);
                m_layout.GotoAndPlayMovie("_root.arms_descript.attribute_icn_set", Work.db.GetAttribute(m_equipData.attribute).label);

                //イベント対象を生成するため、初回起動
                m_layout.UpdateLWF(0f, int.MinValue, int.MinValue);

                m_layout.SetNumberMovie("_root.arms_descript.arms_armor_counter", m_equipData.param);
            }

            m_layout.GotoAndPlayMovie("_root.arms_descript.tex_new_base", m_equipData.isNew ? "new" : "invisible");

            m_layout.SetText("txt_arms_name", m_equipData.name);
            m_layout.SetText("txt_skill_name", m_equipData.skillName);
            m_layout.SetText("txt_skill_descript", m_equipData.skillDesc);

            m_layout.SetNumberMovie("_root.arms_descript.arms_lv_counter", m_equipData.level);
            m_layout.SetNumberMovie("_root.arms_descript.arms_cost_counter", m_equipData.cost);


            // 装備テクスチャを作成
            m_material = m_mr.material;
            m_material.mainTexture = null;

            // 配置用の空オブジェクトの取得
            m_thumbTrans = m_mr.transform;

            // Runs on the "arms256" movie's event. On the first call the LWF placeholder is hidden
            // and the real thumbnail is activated and textured; every call then moves the
            // thumbnail to the movie's position, converted to global LWF coordinates.
            m_layout.SetMovieEventHandler("arms256", null, null, null, null, (m) => {
                var pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));

                if (!m_thumbTrans.gameObject.activeSelf) {
                    m.alpha = 0f;

                    // 装備テクスチャの設定
                    m_thumbTrans.gameObject.SetActive(true);

                    // Any earlier texture is released before loading, so the card holds at most
                    // one reference.
                    if (m_texture) {
                        Work.ReleaseEquipTexture(m_texture);
                    }

                    m_texture = Work.LoadEquipTexture(m_equipData.equipID);
                    m_material.mainTexture = m_texture;
                }

                // LWF y grows downward, so it is negated for the Unity local position.
                Utility.SetLocalXY(m_thumbTrans, pos.x, -pos.y);
            });
        }
        //道具箱の場合
        else if (m_itemData != null) {
            m_rarity.Load(m_rarity.lwfName, false);
            m_rarity.GotoAndPlayMovie("_root.gacha_rarity", Work.db.GetRarity(m_itemData.rarity).label);
            m_layout.GotoAndPlayMovie("_root.arms_descript.tex_new_base", m_itemData.isNew ? "new" : "invisible");

            // 複数表示と、表示オブジェクトを変更。
            m_layout.GotoAndPlayMovie("_root.arms_descript", "item");

            //イベント対象を生成するため、初回起動
            m_layout.UpdateLWF(0f, int.MinValue, int.MinValue);

            string itemName = m_itemData.name;
            // The count suffix is added only for stacks above 1; a single item shows its bare
            // name.
            if (m_itemData.num > 1) {
                itemName += Lang.Format(Lang.System.MultiNum, m_itemData.num);
            }
            m_layout.SetText("txt_item_name", itemName);

            // 配置用の空オブジェクトの取得
            m_thumbTrans = m_itemThumb.transform;

            m_layout.SetMovieEventHandler("arms256", null, null, null, null, (m) => {
                var pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
                if (!m_thumbTrans.gameObject.activeSelf) {
                    m.alpha = 0f;
                    m_thumbTrans.gameObject.SetActive(true);
                    m_itemThumb.SetItem(m_itemData.itemID, ItemThumbnail.Type.Item);
                }

                Utility.SetLocalXY(m_thumbTrans, pos.x, -pos.y);
                // The item thumbnail is sized to 256 units times the movie's scale, so it follows
                // the placeholder's scale animation; the equipment mesh keeps its own scale.
                m_thumbTrans.localScale = new Vector3(256f * m.scaleX, 256f * m.scaleY, 1f);
            });
        }
    }

    /// <summary>
    /// index runs from 0 to max. A card gets a next button only when index &lt; max and a back
    /// button only when index &gt; 0; with max 9, card 0 has no back button and card 9 has no next
    /// button. Each handler captures its neighbour's index.
    /// </summary>
    public void SetArrow(int index, int max, SetFocus cbFocus) {
        m_layout.GotoAndPlayMovie("_root", "phase4");
        m_layout.GotoAndPlayMovie("_root.arms_descript.btn_decide", 0);

        // 一番右のアイテムでない場合
        if (index < max) {
            m_layout.GotoAndPlayMovie("_root.btn_page_change_next", "visible");
            m_layout.AddButtonReleaseHandler("_root.btn_page_change_next.in_hit_btn_page_change", () => cbFocus(index + 1));
        } else {
            m_layout.GotoAndPlayMovie("_root.btn_page_change_next", "invisible");
        }

        // 一番左のアイテムでない場合
        if (0 < index) {
            m_layout.GotoAndPlayMovie("_root.btn_page_change_back", "visible");
            m_layout.AddButtonReleaseHandler("_root.btn_page_change_back.in_hit_btn_page_change", () => cbFocus(index - 1));
        } else {
            m_layout.GotoAndPlayMovie("_root.btn_page_change_back", "invisible");
        }

        // Advances the layout at once, so the frame changes above take effect before the next
        // update.
        m_layout.UpdateLWF(0f, int.MinValue, int.MinValue);
    }

    private IEnumerator yDelayEndCallback(Action endCallback) {
        // 呼ばれるまでに時間がかかるので0.5秒延長
        if (m_equipData != null && 2 < m_equipData.rarity) {
            yield return new WaitForSeconds(0.8f);
        } else {
            yield return new WaitForSeconds(0.3f);
        }

        endCallback();
    }

    /// <summary>
    /// Destroys the material copy made in Init and returns the equipment texture to Work.
    /// </summary>
    void OnDestroy() {
        if (m_material) {
            Destroy(m_material);
            m_material = null;
        }

        if (m_texture) {
            Work.ReleaseEquipTexture(m_texture);
        }
    }
}
