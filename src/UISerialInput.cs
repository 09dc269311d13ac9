/*
 * Lists serial-code campaigns from the server and submits a campaign's code when its item is
 * tapped. Start adjusts the scroll list to the screen and requests the list. OnGetCpList keeps
 * only items for this platform and then calls Init, which loads the layout and the empty message.
 * OnTapListItem records the item in m_current and sends the code. OnInputCodeEnd turns the result
 * into a message and counts down that item's remaining attempts. m_lock holds the pending command
 * or popup, and a new tap is ignored while it exists.
 */
using System;
using UnityEngine;

/// <summary>
/// シリアルコード入力画面.
/// </summary>
public class UISerialInput : MonoBehaviour
{
    /// <summary>
    /// レイアウトオブジェクト.
    /// </summary>
    [SerializeField]
    private LWFObjectEx m_layout = null;

    /// <summary>
    /// スクロールリスト.
    /// </summary>
    [SerializeField]
    private UIScrollList m_scrollList = null;

    /// <summary>
    /// 操作コントロールオブジェクト.
    /// </summary>
    [SerializeField]
    private UIControl m_control = null;

    /// <summary>
    /// アイテムプレハブ.
    /// </summary>
    [SerializeField]
    private GameObject m_itemPrefab = null;

    /// <summary>
    /// 対象なしメッセージオブジェクト.
    /// </summary>
    [SerializeField]
    private TextMesh m_emptyMsg = null;

    /// <summary>
    /// 通信時ロック.
    /// </summary>
    private UnityEngine.Object m_lock = null;

    /// <summary>
    /// 現在選択しているアイテムキャッシュ.
    /// </summary>
    private UISerialInputItem m_current = null;

    /// <summary>
    /// 開始処理.
    /// </summary>
    private void Start()
    {
        // Moves the list down by the screen difference and grows its viewable height by twice that
        // amount. A difference of 40 moves the list down 40 and adds 80 to the height.
        m_scrollList.transform.Translate(0.0f, -UIScreen.difference.y, 0.0f);
        m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y * 2.0f);

        m_lock = ApiCommand.GetSerialOpenList(gameObject, OnGetCpList);
        LoadingIcon.Add(m_lock);
    }

    /// <summary>
    /// 有効化された時.
    /// </summary>
    private void OnEnable()
    {
        MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.SerialCode));
    }

    /// <summary>
    /// 初期化する.
    /// </summary>
    private void Init()
    {
        m_layout.Load(m_layout.lwfName);
        m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

        // Init runs after the list is filled, so the empty message shows only when no item passed
        // the platform filter.
        if (m_emptyMsg != null) {
            m_emptyMsg.gameObject.SetActive(m_scrollList.Count == 0);
        }
    }

    /// <summary>
    /// キャンペーン一覧を受信.
    /// </summary>
    /// <param name="result">結果.</param>
    /// <param name="error">エラー.</param>
    private void OnGetCpList(CommandResult result, CommandError error)
    {
        // If the list request fails, the screen closes.
        if (result == null || error != null) {
            Back();
            return;
        }

        CommandResult[] tmpNotices = null;
        // Without a serial_list entry the list is left unchanged, and Init shows the empty message
        // if nothing is in it.
        if (result.TryGetChildren("serial_list", out tmpNotices)) {
            m_scrollList.ClearList(true);
            foreach (var r in tmpNotices) {
                // アイテム生成.
                if (Utility.CheckPlatform(r.GetInt("platform", 0))) {
                    UISerialInputItem item = UISerialInputItem.Create(m_itemPrefab, m_control, r, OnTapListItem);
                    m_scrollList.AddItem(item);
                }
            }
        }

        Init();
    }

    /// <summary>
    /// シリアルコード入力結果.
    /// </summary>
    /// <param name="result">受信結果.</param>
    /// <param name="error">受信エラー.</param>
    private void OnInputCodeEnd(CommandResult result, CommandError error)
    {
        if (result == null || error != null) {
            return;
        }

        string code = string.Empty;

        // Values not listed here, including the default 0, leave code empty and are reported as
        // success.
        switch (result.GetInt("error", 0)) {
        case 101:
            code = Lang.Get(Lang.SerialCode.ErrorCPIsEnd);
            break;
        case 102:
            code = Lang.Get(Lang.SerialCode.ErrorBadCodeUnlimited);
            break;
        case 105:
            // A wrong code counts down only for campaigns with a failure limit. Remaining 3 drops
            // to 2 and the count is shown; 1 drops to 0 and the limit-end message appears.
            if (m_current.faillibleNum > 0) {
                --m_current.nowFaillibleNum;
                if (m_current.nowFaillibleNum > 0) {
                    code = Lang.Format(Lang.SerialCode.ErrorBadCodeLimit, m_current.nowFaillibleNum);
                } else {
                    code = Lang.Get(Lang.SerialCode.ErrorBadCodeLimitEnd);
                }
            } else {
                code = Lang.Get(Lang.SerialCode.ErrorBadCodeUnlimited);
            }
            break;
        case 104:
            code = Lang.Get(Lang.SerialCode.ErrorInputLocked);
            break;
        case 103:
            code = Lang.Get(Lang.SerialCode.ErrorSuccessOver);
            break;
        case 106:
            code = Lang.Get(Lang.SerialCode.ErrorUsed);
            break;
        }

        if (!string.IsNullOrEmpty(code)) {
            m_lock = MessagePopup.Check(code, null, Lang.Get(Lang.SerialCode.Title));
        } else {
            // A success counts down in the same way when the campaign limits successes: above zero
            // the remaining count is shown, otherwise the limit-end message.
            if (m_current.passableNum > 0) {
                --m_current.nowPassableNum;
                if (m_current.nowPassableNum > 0) {
                    code = Lang.Format(Lang.SerialCode.SuccessLimit, m_current.nowPassableNum);
                } else {
                    code = Lang.Get(Lang.SerialCode.SuccessLimitEnd);
                }
            } else {
                code = Lang.Get(Lang.SerialCode.SuccessUnlimited);
            }
            m_lock = MessagePopup.Check(code, null, Lang.Get(Lang.SerialCode.Title));
        }
    }
    
    /// <summary>
    /// リストアイテムをタップした時.
    /// </summary>
    /// <param name="item">押されたリストアイテム.</param>
    private void OnTapListItem(UISerialInputItem item)
    {
        // A Unity object is true while it exists, so taps are ignored during a request or while a
        // result popup is open.
        if (m_lock) {
            return;
        }

        // Recorded before the request so OnInputCodeEnd updates the counters of this item.
        m_current = item;

        // Hyphens are stripped before sending; an empty code, or one made only of hyphens, sends
        // nothing.
        string serial = item.code.Replace("-", string.Empty);
        if (string.IsNullOrEmpty(serial)) {
            return;
        }
        m_lock = ApiCommand.InputSerial(gameObject, item.cpID, serial, OnInputCodeEnd);
        LoadingIcon.Add(m_lock);
    }

    /// <summary>
    /// 前の画面に戻る.
    /// </summary>
    public void Back()
    {
        TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);
        Destroy(gameObject);
    }
}
