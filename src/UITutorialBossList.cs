/*
 * Tutorial variant of the boss battle list; for boss area 1 it plays a guide skit and steers the
 * player to tap the first boss entry. OnEnable starts the skit once and locks scroll tapping. The
 * skit's wait_select_boss event calls CreateGuide, which unlocks tapping, keeps the skit's
 * continue callback and places a tap guide over the first list item. Selecting a battle, or
 * destroying the list while the guide exists, closes the guide and invokes that callback.
 */
using UnityEngine;

public class UITutorialBossList : UIBattleBossList
{
    private SkitPlayer m_skit;
    private UIGuide m_guide;
    private System.Action m_callback;

    protected override void Start() {
        base.Start();

        // VisibleSetを呼ばせないようにしつつ呼ぶ
        OnEnable();
    }
    
    private void OnEnable() {
        if ((m_areaInfo != null) && (m_areaInfo.kind == BattleArea.Boss) && (m_areaInfo.bossAreaID == 1)) {
            // The m_skit check keeps later re-enables, such as the one after returning from the
            // entry list, from starting the skit again.
            if (m_skit == null) {
                // チュートリアのボスエントリー選択画面
                m_skit = SkitPlayer.Create("battle_select03", null, null);

                m_skit.AddEventHandler("wait_select_boss", CreateGuide);

                //スクロールをタップで押せなくする
                SetTouchScroll(false);
            }
        }
    }

    private void OnDestroy() {
        if (m_guide != null) {
            m_guide.Close();
            m_callback();
            m_callback = null;
        }
    }

    public override void SelectBattle(UIBattleSelectItem item) {
        //NOTE:element.battleEntryListPrefabを切り替えるのは違和感があるので
        //タップ時の処理をオーバーライドして呼び出し先を切り替え
        gameObject.SetActive(false);
        UIBattleEntryList.Create(
            m_entryListPref, m_areaInfo, item.battleInfo,
            delegate {
                gameObject.SetActive(true);
            }
        );
        if (m_guide != null) {
            m_guide.Close();
            m_callback();
            m_callback = null;
        }
    }

    private void CreateGuide(System.Action cb) {
        if (m_guide != null) {
            cb();
            return;
        }

        //スクロールをタップで押せるようにする
        SetTouchScroll(true);

        // タップのガイド用コライダーを表示
        m_callback = cb;
        m_guide = UIGuide.Create("tap", m_control, null);

        // 選択できるアイテムを探す
        UIScrollList l = m_scrollList.GetComponent<UIScrollList>();

        if (l != null) {
            // タップの矢印の位置を、対象のアイテムに移動
            Vector2 p = l[0].transform.position;

            // Moves from the item's corner to its centre. A position of (100, 200), offset zero,
            // width 80 and height 40 gives (140, 180), and the guide's z is set to the item's z
            // plus 0.1.
            p += l[0].offset;
            p.x += l[0].width * 0.5f;
            p.y -= l[0].height * 0.5f;

            m_guide.SetPosXY(p);
            Utility.SetZ(m_guide.transform, l[0].transform.position.z + 0.1f);
        }
    }

    /// <summary>
    /// スクロールをタップで押せるかどうか設定
    /// </summary>
    private void SetTouchScroll(bool touchable) {
        m_scrollList.touchScroll = touchable;
    }
}
