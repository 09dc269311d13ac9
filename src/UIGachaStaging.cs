/*
 * Runs the gacha reveal sequence for a list of equipment or items. Create instantiates the staging
 * and a UIGachaDemo that calls OnEffectEnd when it finishes. Start picks the surprise animation
 * from the best rarity, chooses the card to focus at the end and subscribes to taps. A touch
 * starts the demo. OnEffectEnd then starts yGachaResult, which adds one card per result, runs each
 * card's intro in turn while scrolling between them, and finally wires the page arrows, focuses
 * the chosen card and enables the decide button. Close hands the end callback to the result info
 * list, so OnDestroy calls it only if Close never ran.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGachaStaging : MonoBehaviour {
    /// <summary>
    /// m_phase starts at TouchScreen, OnEffectEnd sets DropAnime and yGachaResult sets End; Skip
    /// acts only during DropAnime.
    /// </summary>
    enum Phase {
        TouchScreen,  // タッチすれば次に行くよ
        Phase2,
        DropAnime,    // ドロップ演出中
        End
    }

    enum ResultPhase {
        /// <summary>
        /// Stop means waiting for the current card's end callback, which sets Move, or End for the
        /// last card.
        /// </summary>
        Drop,   // (ドロップ中)次の場所を描画中
        Stop,   // ドロップストップ
        Move,   // アイテムボタンを押して移動中
        End
    }

    public enum Type {
        Normal,  // ノーマルガチャ
        Payment, // 有償ガチャ
        Gold,    // 黄金ガチャ
        Mission  // ミッション（缶詰）
    }

    // 1秒あたりの移動アイテム数
    const float DROP_SPEED_NORMAL = 3f;
    const float DROP_SPEED_SKIP = 30f;

    // 1秒あたりの移動アイテム数
    const float FOCUS_SPEED = 10f;

    [SerializeField]
    private LWFObjectEx m_layout;

    [SerializeField]
    private UIScrollList m_scrollList;

    [SerializeField]
    private GameObject m_gachaResultItemPrefab;

    [SerializeField]
    private GameObject m_gachaResultInfoListPrefab;

    [SerializeField]
    private GameObject m_gachaDemoPrefab;

    [SerializeField]
    private LWFObjectEx m_layoutBtnSet;

    [SerializeField]
    private Type m_gachaType = Type.Normal;

    private GameObject m_demoScene;
    private Phase m_phase;
    private ResultPhase m_resultPhase;
    private Action m_endCallback;
    private List<EquipData> m_equipList;
    private List<ItemData> m_itemList;
    private bool m_isBusy;
    private int m_MostRareIndex;
    private float m_gachaDropSpeed;
    private UIGachaDemo m_demo;

    /// <summary>
    /// The demo is created here from the serialized prefab on the new instance, before Start runs,
    /// because Start's touch handler calls m_demo.
    /// </summary>
    public static UIGachaStaging Create(GameObject prefab, List<EquipData> equipList, int kitai, Action endCallback = null) {
        UIGachaStaging ret = Utility.Instantiate<UIGachaStaging>(prefab);
        ret.m_endCallback = endCallback;
        ret.m_equipList = equipList;
        ret.m_demo = UIGachaDemo.Create(ret.m_gachaDemoPrefab, kitai, ret.OnEffectEnd);

        return ret;
    }

    public static UIGachaStaging Create(GameObject prefab, List<ItemData> itemList, int kitai, Action endCallback = null) {
        UIGachaStaging ret = Utility.Instantiate<UIGachaStaging>(prefab);
        ret.m_endCallback = endCallback;
        ret.m_itemList = itemList;
        ret.m_demo = UIGachaDemo.Create(ret.m_gachaDemoPrefab, kitai, ret.OnEffectEnd);

        return ret;
    }

    void Start() {
        m_layout.Load(m_layout.lwfName, false);

        m_layout.AddButtonReleaseHandler("in_hit_touch_screen", () => {
            // The touch layer is hidden only if the demo reports that it started.
            if (m_demo.OnStart()) {
                m_layout.GotoAndPlayMovie("_root", "invisible");
            }
        });

        if (m_equipList != null) {
            InitEquipPerformance();
        } else {
            InitItemPerformance();
        }

        // Finds the first card with the strictly highest rarity, so ties keep the earliest. Item
        // results focus the last card.
        if (m_equipList != null) {
            m_MostRareIndex = 0;
            int maxRarity = Work.db.rarities[0].id;
            for (int i = 0; i < m_equipList.Count; i++) {
                if (maxRarity < m_equipList[i].rarity) {
                    m_MostRareIndex = i;
                    maxRarity = m_equipList[i].rarity;
                }
            }
        } else if (m_itemList != null) {
            m_MostRareIndex = m_itemList.Count - 1;
        }

        InputEvent.touchUp += OnTouchUp;
    }

    void OnDestroy() {
        // Still set only if Close never ran, since Close passes the callback on and clears it.
        if (m_endCallback != null) {
            m_endCallback();
        }

        InputEvent.touchUp -= OnTouchUp;
    }

    /// <summary>
    /// Any tap speeds up the drop to the skip rate.
    /// </summary>
    void OnTouchUp(InputEventData e) {
        if (e.tapped) {
            Skip();
        }
    }

    public void Skip() {
        if (m_phase == Phase.DropAnime) {
            m_gachaDropSpeed = DROP_SPEED_SKIP / Config.targetFrameRate;
        }
    }

    /// <summary>
    /// The callback is moved to the result info list and cleared, so OnDestroy does not call it a
    /// second time.
    /// </summary>
    private void Close() {
        SingletonMonoBehaviour<SoundManager>.Instance.Bgm.PlayWithName("bgm_menu_gacha_01", true);

        if (m_equipList != null) {
            UIGachaResultInfoList.Create(m_gachaResultInfoListPrefab, m_equipList, m_endCallback);
            m_endCallback = null;
        } else {
            UIGachaResultInfoList.Create(m_gachaResultInfoListPrefab, m_itemList, m_endCallback);
            m_endCallback = null;
        }

        m_demo.Close();

        Destroy(gameObject);
    }

    // 動画の再生が終わったら
    void OnEffectEnd() {
        m_phase = Phase.DropAnime;

        m_gachaDropSpeed = DROP_SPEED_NORMAL / Config.targetFrameRate;

        // 演出中にＢＧＭが流れることを想定してません。
        SingletonMonoBehaviour<SoundManager>.Instance.Bgm.StopAll();

        StartCoroutine(yGachaResult());
    }

    private void SetForcus(int index) {
        // Ignored while a focus move is running, so arrow presses cannot start overlapping
        // coroutines.
        if (m_isBusy) {
            return;
        }

        int max = m_scrollList.Count - 1;
        // A single card has nowhere to scroll, and this also keeps the division by max below from
        // dividing by zero.
        if (max == 0) {
            return;
        }

        // The goal is the card's share of the scroll range: index 3 with max 9 gives 0.333. The
        // step is FOCUS_SPEED per second scaled to one card's width, negative when the goal is
        // behind the current position.
        float goal = 1f * index / max;
        float abs_speed = FOCUS_SPEED / Config.targetFrameRate;
        float speed = 1f / (max + 1) * abs_speed * ((goal < m_scrollList.CurrentPos) ? -1f : 1f);

        m_isBusy = true;

        StartCoroutine(yMoveFocus(speed, goal));
    }

    private IEnumerator yGachaResult() {
        // Touch scrolling stays off while cards drop and is turned back on after the final focus.
        m_scrollList.touchScroll = false;

        if (m_equipList != null) {
            foreach (EquipData equip in m_equipList) {
                var item = UIGachaResultListItem.Create(m_gachaResultItemPrefab, equip, Close);
                m_scrollList.AddItem(item);
            }
        } else if (m_itemList != null) {
            foreach (ItemData item in m_itemList) {
                var itemUI = UIGachaResultListItem.Create(m_gachaResultItemPrefab, item, Close);
                m_scrollList.AddItem(itemUI);
            }
        }

        int max = m_scrollList.Count - 1;
        int num = 0;
        float currentPos = 0f;

        m_resultPhase = ResultPhase.Drop;

        while (m_resultPhase != ResultPhase.End) {
            float speed = 1f / (max + 1) * m_gachaDropSpeed;
            switch (m_resultPhase) {
            case ResultPhase.Drop:
                m_resultPhase = ResultPhase.Stop;
                // Each pass in Drop initialises one card and then waits in Stop. Every card before
                // the last moves on to Move, and the last card ends the loop. With one card, the
                // loop ends before Move runs.
                if (num < max) {
                    ((UIGachaResultListItem)m_scrollList[num]).Init(() => {
                        m_resultPhase = ResultPhase.Move;
                    }
                    );
                } else {
                    ((UIGachaResultListItem)m_scrollList[num]).Init(() => m_resultPhase = ResultPhase.End);
                }
                ++num;
                break;

            case ResultPhase.Move:
                currentPos += speed;
                // num has already been advanced, so the goal is the next card: with max 4, the
                // first move stops at 0.25.
                float goal = 1f * num / max;
                if (currentPos > goal) {
                    currentPos = goal;
                    m_resultPhase = ResultPhase.Drop;
                }

                m_scrollList.ScrollTo(currentPos);

                break;
            }

            yield return null;
        }

        num = 0;
        // After the drop, every card gets its arrows; the callbacks go through SetForcus, so
        // m_isBusy guards them too.
        while (num <= max) {
            ((UIGachaResultListItem)m_scrollList[num]).SetArrow(num, max, SetForcus);
            ++num;
        }

        SetForcus(m_MostRareIndex);
        m_scrollList.touchScroll = true;
        m_scrollList.adjustScroll = true;

        m_phase = Phase.End;
        m_layoutBtnSet.Load(m_layoutBtnSet.lwfName, false);
        m_layoutBtnSet.AddButtonReleaseHandler("in_hit_btn_decide", Close);
    }

    /// <summary>
    /// Moves the scroll by speed each frame and snaps to goal when a step would overshoot; the snap
    /// is what makes the exact comparison in the loop end the loop.
    /// </summary>
    private IEnumerator yMoveFocus(float speed, float goal) {
        float next = -1f;

        while (next != goal) {
            next = m_scrollList.CurrentPos + speed;
            if (speed > 0f && goal < next) {
                next = goal;
            } else if (speed <= 0f && goal > next) {
                next = goal;
            }

            m_scrollList.ScrollTo(next);

            yield return null;
        }

        m_isBusy = false;
    }

    /// <summary>
    /// Normal, payment and gold results play "surprise" plus the best rarity minus one in two
    /// digits (rarity 4 gives "surprise03") when it is above the first rarity entry; otherwise the
    /// label stays "invisible". Gold also recolours 16 numbered sets of movies. Mission results
    /// compare with the second rarity entry and pick one of two fixed labels.
    /// </summary>
    private void InitEquipPerformance() {
        string label = "invisible";
        switch (m_gachaType) {
        case Type.Normal:
        case Type.Payment:
            int num = MaxRarity();
            if (num > Work.db.rarities[0].id) {
                label = "surprise" + string.Format("{0:00}", num - 1);
            }
            break;

        case Type.Gold:
            m_layout.GotoAndPlayMovie("_root.bg_start", "bg_gold");

            for (int i = 1; i <= 16; ++i) {
                m_layout.GotoAndPlayMovie("_root.jank_s" + i, "gold");
                m_layout.GotoAndPlayMovie("_root.jank_s_base" + i + ".jank_s", "gold");
                m_layout.GotoAndPlayMovie("_root.jank_result_s" + i, "gold");
            }

            int maxRarity = MaxRarity();
            if (maxRarity > Work.db.rarities[0].id) {
                label = "surprise" + string.Format("{0:00}", maxRarity - 1);
            }
            break;
        case Type.Mission:
            int maxMissionRarity = MaxRarity();
            if (maxMissionRarity > Work.db.rarities[1].id) {
                label = "surprise03";
            } else {
                label = "surprise01";
            }
            break;
        }

        m_layout.GotoAndPlayMovie("_root.surprise_base", label);
    }

    private void InitItemPerformance() {
        // Item results always play the same surprise animation, whatever their rarity.
        string label = "surprise02";
        m_layout.GotoAndPlayMovie("_root.surprise_base", label);
    }

    /// <summary>
    /// Starts from the first rarity entry's ID as the floor, so a list with no equipment returns
    /// that ID.
    /// </summary>
    private int MaxRarity() {
        int num = Work.db.rarities[0].id;
        foreach (EquipData equip in m_equipList) {
            if (equip.rarity > num) {
                num = equip.rarity;
            }
        }
        return num;
    }
}
