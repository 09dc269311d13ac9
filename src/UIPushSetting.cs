/*
 * Edits push notification categories stored on the server as one bitmask. Start requests the
 * current mask, and the layout with its toggle buttons is built only when the reply arrives. Each
 * press flips one bit locally; OK sends the mask only when it differs from the fetched value and
 * closes the screen on success. m_lock holds each pending command so the loading icon tracks it.
 */
using System;
using UnityEngine;

/// <summary>
/// プッシュ通知設定.
/// </summary>
public class UIPushSetting : MonoBehaviour
{
    /// <summary>
    /// レイアウトオブジェクト.
    /// </summary>
    [SerializeField]
    private LWFObjectEx m_layout = null;

    /// <summary>
    /// プッシュ通知設定.
    /// </summary>
    private int m_pushSetting = 0;

    /// <summary>
    /// プッシュ通知前回設定.
    /// </summary>
    private int m_beforeSetting = 0;

        /// <summary>
    /// レスポンスのロック処理.
    /// </summary>
    private UnityEngine.Object m_lock = null;
    
    /// <summary>
    /// 開始処理.
    /// </summary>
    private void Start()
    {
        // The layout is loaded only in Init, after this reply, so there are no buttons until then.
        m_lock = ApiCommand.GetPushStatus(gameObject, OnGetPushStatusEnd);
        LoadingIcon.Add(m_lock);
    }

    /// <summary>
    /// 表示切替時処理.
    /// </summary>
    private void OnEnable()
    {
        MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.PushSetting));
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Init()
    {
        // Each category is one bit of send_flag. For example, 5 means the first and third
        // categories are on.
        int frFlg = 1;
        int foFlg = 2;
        int coFlg = 4;
        int evFlg = 8;
        
        string frBtnKey = "_root.push_friend.btn_on_off";
        string foBtnKey = "_root.push_follow.btn_on_off";
        string coBtnKey = "_root.push_condition.btn_on_off";
        string evBtnKey = "_root.push_event.btn_on_off";

        m_layout.Load(m_layout.lwfName);

        m_layout.AddButtonReleaseHandler(frBtnKey + ".in_hit_btn_push", () => OnButton(frFlg, frBtnKey));
        m_layout.AddButtonReleaseHandler(foBtnKey + ".in_hit_btn_push", () => OnButton(foFlg, foBtnKey));
        m_layout.AddButtonReleaseHandler(coBtnKey + ".in_hit_btn_push", () => OnButton(coFlg, coBtnKey));
        m_layout.AddButtonReleaseHandler(evBtnKey + ".in_hit_btn_push", () => OnButton(evFlg, evBtnKey));
        m_layout.AddButtonReleaseHandler("in_hit_btn_ok",   OnDecide);
        
        m_layout.GotoAndPlayMovie(frBtnKey, IsEnable(frFlg) ? "on" : "off");
        m_layout.GotoAndPlayMovie(foBtnKey, IsEnable(foFlg) ? "on" : "off");
        m_layout.GotoAndPlayMovie(coBtnKey, IsEnable(coFlg) ? "on" : "off");
        m_layout.GotoAndPlayMovie(evBtnKey, IsEnable(evFlg) ? "on" : "off");
    }

    /// <summary>
    /// プッシュ通知取得.
    /// </summary>
    /// <param name="result"></param>
    /// <param name="error"></param>
    private void OnGetPushStatusEnd(CommandResult result, CommandError error)
    {
        // If the fetch fails, the screen is destroyed without the leave transition that Back
        // plays.
        if (result == null || error != null) {
            Destroy(gameObject);
            return;
        }

        // A missing key reads as 0, meaning all off. The copy is kept for comparison in OnDecide.
        m_pushSetting = result.GetInt("send_flag", 0);
        m_beforeSetting = m_pushSetting;
        Init();
    }

    /// <summary>
    /// プッシュ通知設定.
    /// </summary>
    /// <param name="result"></param>
    /// <param name="error"></param>
    private void OnSetPushStatusEnd(CommandResult result, CommandError error)
    {
        // On failure the screen stays open, so OK can be pressed again.
        if (result == null || error != null) {
            return;
        }
        
        Back();
    }

    /// <summary>
    /// 押した時.
    /// </summary>
    /// <param name="flag">押したボタン.</param>
    /// <param name="key">ボタンのキー.</param>
    private void OnButton(int flag, string key)
    {
        // XOR flips only this bit: 5 ^ 4 = 1, and pressing again restores 5.
        m_pushSetting ^= flag;
        m_layout.GotoAndPlayMovie(key, IsEnable(flag) ? "on" : "off");
    }

    /// <summary>
    /// 設定を全て反映する.
    /// </summary>
    private void OnDecide()
    {
        // Toggling a button twice restores the original mask, so no request is sent.
        if (m_pushSetting != m_beforeSetting) {
            m_lock = ApiCommand.SetPushStatus(gameObject, m_pushSetting, OnSetPushStatusEnd);
            LoadingIcon.Add(m_lock);
        } else {
            Back();
        }
    }

    /// <summary>
    /// 前の画面に戻る.
    /// </summary>
    public void Back()
    {
        TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);
        Destroy(gameObject);
    }

    /// <summary>
    /// flagが設定されているか判定.
    /// </summary>
    /// <param name="flag">判定するflag.</param>
    private bool IsEnable(int flag)
    {
        // Every flag is a single bit, so this is true exactly when that bit is set.
        return (m_pushSetting & flag) == flag;
    }
}
