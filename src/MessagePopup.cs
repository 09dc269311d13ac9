/*
 * Builds a message popup with an OK button, Yes/No buttons or no buttons, and chooses a frame
 * layout from the message's line count. The static helpers load the shared prefab and call Create,
 * which stores the type, width mode and callbacks, sizes the scroll area and calls SetMessage.
 * SetMessage loads the layout on first use through Init and picks a LayoutData entry for the
 * current type. It then either writes the text directly or places it in a single MessageScrollItem
 * inside the scroll list, recycling items through a queue. Okey and Close each start a leave
 * transition, run their callback once and destroy the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class MessagePopup : MonoBehaviour
{
    [Serializable]
    protected class LayoutData
    {
        public string label;    //使用するラベル
        public string btnLabel; //使用するボタン周りのラベル
        public int lineNum;     //Commonラベルの行数を満たしているか
        public bool bScroll;    //行数指定がコードに強く依存しているので、その吸収のため
    }

    //枠サイズ指定用タイプ
    public enum Size
    {
        S,
        M,
        L,
        LW,
    }

    //ポップアップ種類
	public enum Type
	{
		Check,      //OKボタンのみ
		YesNo,      //はい・いいえボタン
        NoButton        //ボタン無し
	}

    [SerializeField]
    private LWFObjectEx m_layout;
    [SerializeField]
    private UIScrollList m_scrollList;
    [SerializeField]
    private UIControl m_control;
    [SerializeField]
    private GameObject m_messageItem;
    [SerializeField]
    private BackEventNotice m_backEventNotice;      //任意の範囲をタップしたら閉じるようにするコンポーネント
    [SerializeField]
    private Vector2 m_WideScrollArea;               //横幅の大きいポップアップ時のスクロールエリアサイズ
    [SerializeField]
    private Vector2 m_NormalScrollArea;             //横幅通常ポップアップ時のスクロールエリアサイズ
    [SerializeField]
    private LayoutData[] m_check;
    [SerializeField]
    private LayoutData[] m_yesno;
    [SerializeField]
    private LayoutData[] m_nobutton;
    [SerializeField]                                //範囲を対立配列化
    private Rect[] m_relativeAreaArr;

    private bool m_bWide;                           //横幅がウィンドウいっぱいに伸ばすかどうか
    private bool m_bCloseFreeSpace;                 //背景以外の任意の部分をタップしたらポップアップ閉じるためのフラグ
    private Type m_type;                            //ポップアップ種類
    private string m_title;                         //ポップアップのタイトル
    private string m_message;                       //ポップアップのメッセージ
    private Action m_checkCallback;                 //Checkにコールバックをいれたい時のみ指定 通常はnullで可
    private Action m_closeCallback;                 //ポップアップのClose時の拡張用コールバック
    /// <summary>
    /// Holds MessageScrollItem objects hidden by Clear so Refresh can reuse one instead of
    /// instantiating another; it is created in Init.
    /// </summary>
    private Queue m_freeList;                       //使い回し用リスト

    public static MessagePopup Create(GameObject prefab, Type type, string message, Action ok = null, Action close = null, string title = null, bool bWide = false, bool bCloseFreeSpace = true)
    {
        MessagePopup popup = Utility.Instantiate<MessagePopup>(prefab);
        popup.m_type = type;
        popup.m_bWide = bWide;
        popup.m_bCloseFreeSpace = bCloseFreeSpace;
        popup.m_checkCallback = ok;
        popup.m_closeCallback = close;
        // Set before SetMessage, so the scroll list already has its final viewable size when
        // Refresh adds the item.
        popup.m_scrollList.viewableArea = (bWide) ? popup.m_WideScrollArea : popup.m_NormalScrollArea;

        popup.SetMessage(message, title);
        return popup;
    }

    public static MessagePopup YesNo(string message, Action yes = null, Action no = null, string title = null, bool bWide = false, bool bCloseFreeSpace = true)
    {
        GameObject prefab = PrefabCache.Load("UI/Prefabs/MessagePopup");
        return Create(prefab, Type.YesNo, message, yes, no, title, bWide, bCloseFreeSpace);
    }

    public static MessagePopup Check(string message, Action ok = null, string title = null, bool bWide = false, bool bCloseFreeSpace = true)
    {
        GameObject prefab = PrefabCache.Load("UI/Prefabs/MessagePopup");
        // The ok action is passed as both callbacks, so both the OK path and the close path run
        // it. NoButton does the same.
        return Create(prefab, Type.Check, message, ok, ok, title, bWide, bCloseFreeSpace);
    }

    /// <summary>
    /// Unlike the other helpers, free-space closing is off by default here.
    /// </summary>
    public static MessagePopup NoButton(string message, Action ok = null, string title = null, bool bWide = false, bool bCloseFreeSpace = false)
    {
        GameObject prefab = PrefabCache.Load("UI/Prefabs/MessagePopup");
        return Create(prefab, Type.NoButton, message, ok, ok, title, bWide, bCloseFreeSpace);
    }

    public void SetMessage(string message, string title = null)
    {
        // Init loads the layout. If it is still not loaded afterwards, the layout branch below is
        // skipped and only the text fields are stored.
        if(!m_layout.isLoaded)
        {
            Init();
        }

        if(string.IsNullOrEmpty(title))
        {
            // YesNo popups get their own default title; Check and NoButton share the check title.
            title = Lang.Get(m_type == Type.YesNo ? Lang.System.DefaultYesNoPopupTitle : Lang.System.DefaultCheckPopupTitle);
        }
        m_title = title ?? string.Empty;
        m_message = message ?? string.Empty;

        if(m_layout.isLoaded)
        {
            LayoutData[] layoutData = null;
            switch(m_type)
            {
                case Type.Check:
                    layoutData = m_check;
                    break;
                case Type.YesNo:
                    layoutData = m_yesno;
                    break;
                case Type.NoButton:
                    layoutData = m_nobutton;
                    break;
                default: break;
            }
            //文章の行数判定
            int lineNum = Utility.GetLineCount(m_message);
            //RelativeAreaObj用
            int relativeAreaIndex = 0;

            // The first entry whose lineNum is at most the message's line count wins. With
            // thresholds 5, 3 and 0, a 6-line message at normal width matches entry 0, skips it
            // for width and uses entry 1.
            for(int i = 0; i < layoutData.Length; ++i)
            {
                LayoutData layout = layoutData[i];
                if(lineNum >= layout.lineNum)
                {
                    //横幅大きいポップアップ用はスキップ
                    if(i == 0 && !m_bWide)
                    {
                        continue;
                    }

                    m_layout.GotoAndPlayMovie("_root", layout.label);
                    m_layout.GotoAndPlayMovie("_root.btn_switch_set", layout.btnLabel);
                    m_layout.SetText("txt_subhead", m_title);
                    // Scrolling layouts put the text into a MessageScrollItem. The other layouts
                    // clear and hide the list and write the text into txt_announce. Clear runs
                    // before hiding because it only recycles items while the list is active.
                    if(layout.bScroll)
                    {
                        m_scrollList.gameObject.SetActive(true);
                        Refresh();
                    }
                    else
                    {
                        Clear();
                        m_scrollList.gameObject.SetActive(false);
                        m_layout.SetText("txt_announce", m_message);
                    }
                    relativeAreaIndex = i;
                    break;
                }
            }
            //指定した範囲をタッチしたら閉じるようにする処理
            if(m_bCloseFreeSpace && m_backEventNotice != null)
            {
                m_backEventNotice.IsEnableTouchFreeSpace = true;

                m_backEventNotice.relativeArea = m_relativeAreaArr[relativeAreaIndex];
            }
        }

        m_layout.UpdateLWF(0f);
    }
    
    public void Okey()
    {
        // The callback is cleared after running, so a second press before the deferred Destroy
        // takes effect does not run it again.
        TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);
        if(m_checkCallback != null)
        {
            m_checkCallback();
            m_checkCallback = null;
        }
        Destroy(gameObject);
    }

    public void Close()
    {
        TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);
        if(m_closeCallback != null)
        {
            m_closeCallback();
            m_closeCallback = null;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// The ok and yes buttons go to Okey, and the no and close buttons go to Close, which runs the
    /// close callback.
    /// </summary>
    private void Init()
    {
        m_layout.Load(m_layout.lwfName, false);
        // ボタンにハンドラ登録
        m_layout.AddButtonReleaseHandler("in_hit_btn_ok", Okey);
        m_layout.AddButtonReleaseHandler("in_hit_btn_yes", Okey);
        m_layout.AddButtonReleaseHandler("in_hit_btn_no", Close);
        m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);
 
        //TANUKIは使い回さないので、基本使い回しはしない方向で
        m_freeList = new Queue ();
    }

    private void Clear()
    {
        if(m_scrollList.gameObject.activeSelf)
        {
            foreach(MessageScrollItem item in m_scrollList)
            {
                item.Clear();
                item.gameObject.SetActive(false);
                //空いた項目は再利用リストに追加 Refreshで使う
                m_freeList.Enqueue(item);
            }
            //リストの破棄
            m_scrollList.ClearList(false);
        }
    }

    /// <summary>
    /// Always shows exactly one item. It reuses a queued item when one exists and otherwise
    /// instantiates a new one, which is initialised with the shared UIControl.
    /// </summary>
    private void Refresh()
    {
        Clear();

        MessageScrollItem item = null;
        if(m_freeList.Count > 0)
        {
            item = m_freeList.Dequeue() as MessageScrollItem;
            item.gameObject.SetActive(true);
        }
        else
        {
            item = Utility.Instantiate<MessageScrollItem>(m_messageItem);
            item.Init(m_control);
        }
        item.SetMessage(m_message, m_bWide);
        m_scrollList.AddItem(item);
    }
}
