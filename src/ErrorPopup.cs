/*
 * Shows one error popup at a time and queues the rest. Create instantiates the prefab and stores
 * the code, message and callback. Awake either makes the popup current or adds it, hidden, to a
 * static waiting list, and OnDestroy promotes the oldest waiting popup when the current one goes.
 * Layout setup happens in Start, which only runs once the object is active, so a queued popup
 * builds its text and frame when it is shown. Every button closes the popup and runs the callback
 * once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ErrorPopup : MonoBehaviour
{
    private const int LINE_CHAR_COUNT = 16; //折返し文字数
    private const int L_LINE_COUNT = 11;    //行数Lサイズ
    private const int M_LINE_COUNT = 1;     //行数Mサイズ

    private static ErrorPopup s_current = null; //開いているポップアップ
    private static List<ErrorPopup> s_waitList = new List<ErrorPopup>(); //表示待ちリスト

    [SerializeField]
    private LWFObjectEx m_layout;

    private string m_errcode;
    private string m_message;
    private Action m_checkCallback;

    public static ErrorPopup Create(string errcode, string message, Action checkCallback = null)
    {
        GameObject obj = PrefabCache.Load("UI/Prefabs/ErrorPopup");
        GameObject work = Instantiate(obj) as GameObject;
        work.name = obj.name;
        ErrorPopup popup = work.GetComponent<ErrorPopup> ();
        // These fields are set after Instantiate has already run Awake, but before Start, so Start
        // sees them.
        popup.m_errcode = errcode;
        popup.m_message = message;
        popup.m_checkCallback = checkCallback;
        //引数の文字列が空だったら既定のエラーメッセージにする
        if(string.IsNullOrEmpty(popup.m_message))
        {
            popup.m_message = Lang.Get(Lang.Error.NetRespError);
        }
        return popup;
    }

    public static ErrorPopup Create(string message, Action checkCallback = null)
    {
        return ErrorPopup.Create(string.Empty, message, checkCallback);
    }

    public void Close()
    {
        if(m_checkCallback != null)
        {
            m_checkCallback();
            m_checkCallback = null;
        }
        // Destroy leads to OnDestroy, which shows the next queued popup.
        Destroy(gameObject);
    }

    private void Awake()
    {
        if(s_current == null)
        {
            s_current = this;
        }
        else
        {
            s_waitList.Add(this);
        }
        //自分が最初だったら表示
        gameObject.SetActive(s_current == this);
    }

    private void OnDestroy()
    {
        if(s_current == this)
        {
            s_current = null;
            //次を表示
            if(s_waitList.Count > 0)
            {
                s_current = s_waitList[0];
                s_current.gameObject.SetActive(true);
                s_waitList.RemoveAt(0);
            }
        }
        else
        {
            // A popup destroyed while still waiting is simply dropped from the queue.
            s_waitList.Remove(this);
        }
    }

    private void Start()
    {
        m_layout.Load(m_layout.lwfName, false);
        m_layout.SetText("txt_announce", m_message);
        m_layout.SetText("txt_error_code", m_errcode);

        // ボタンにハンドラ登録
        m_layout.AddButtonReleaseHandler("in_hit_btn_next", Close);
        m_layout.AddButtonReleaseHandler("in_hit_btn_yes", Close);
        m_layout.AddButtonReleaseHandler("in_hit_btn_no", Close);
        m_layout.AddButtonReleaseHandler("in_hit_btn_ok", Close);
        m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);
        m_layout.AddButtonReleaseHandler("in_hit_btn_recog", Close);

        //エラーメッセージが枠内収まるかどうかで表示枠切り替える
        string frame = "edge_base_s";
        // The estimated line count is the message length divided by 16 plus Utility.GetLineCount.
        // A 40-character message gives 2 plus that count. More than 11 picks the large frame, more
        // than 1 the medium one, and anything else keeps the small one.
        int lineCount = m_message.Length / LINE_CHAR_COUNT;
        lineCount += Utility.GetLineCount(m_message);
        if(lineCount > L_LINE_COUNT)
        {
            frame = "edge_base_l";
        }
        else if(lineCount > M_LINE_COUNT)
        {
            frame = "edge_base_m";
        }
        m_layout.GotoAndPlayMovie("_root", frame);
        m_layout.GotoAndPlayMovie("btn_switch_set", "ok");

        m_layout.UpdateLWF(0f);
    }
}
