/*
 * Edits the chat phrase list held in Work.config. InitWindow instantiates pages from a prefab and
 * assigns each phrase to a UIChatPhrase slot in order, and Refresh runs every frame to update the
 * page marker and arrows. A tap on a phrase opens the keyboard; the result is shown and saved by
 * phrase index. The remove button resets every phrase after a yes/no confirmation. The touchUp
 * handler is added in OnEnable and removed in OnDisable, so taps are handled only while the screen
 * is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 定形文編集.
/// </summary>
public class UIPhraseEdit : MonoBehaviour
{
    /// <summary>
    /// 定型文の長さ.
    /// </summary>
    private const int PHRASE_LENGTH = 21;

    /// <summary>
    /// レイアウトオブジェクト.
    /// </summary>
    [SerializeField]
    private LWFObjectEx m_layout = null;

    /// <summary>
    /// ボタンのレイアウトオブジェクト.
    /// </summary>
    [SerializeField]
    private LWFObjectEx m_layoutButton = null;

    /// <summary>
    /// 操作コントロールオブジェクト.
    /// </summary>
    [SerializeField]
    private UIControl m_control = null;

    /// <summary>
    /// リストコントロールオブジェクト.
    /// </summary>
    [SerializeField]
    private UIScrollList m_scrollList = null;

    /// <summary>
    /// 定型文のリストアイテム.
    /// </summary>
    [SerializeField]
    private GameObject m_phrasePref = null;

    /// <summary>
    /// キーボード.
    /// </summary>
    [SerializeField]
    private Keyboard m_keyboard = null;

    /// <summary>
    /// 定型文リスト.
    /// </summary>
    private List<UIChatPhrase> m_phraseList = null;

    /// <summary>
    /// 開始処理.
    /// </summary>
    private void Awake()
    {
        m_phraseList = new List<UIChatPhrase>();
    }

    /// <summary>
    /// 表示切り替え時処理.
    /// </summary>
    private void OnEnable()
    {
        // Each time the screen is shown, it opens on the first page.
        m_scrollList.ScrollTo(0.0f);
        InputEvent.touchUp += OnTouchUp;
        MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.PhraseSetting));
    }

    /// <summary>
    /// 非表示切り替え時処理.
    /// </summary>
    private void OnDisable()
    {
        InputEvent.touchUp -= OnTouchUp;
        Utility.UntouchUI(this);
    }

    /// <summary>
    /// 開始処理.
    /// </summary>
    private void Start()
    {
        m_layout.Load(m_layout.lwfName);
        // Moves the root movie by half its width and height, which puts the layout's centre on the
        // object's origin.
        m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
        m_layout.AddButtonReleaseHandler("in_hit_btn_remove", OnInitPhraseAll);

        m_layoutButton.Load(m_layoutButton.lwfName);
        m_layoutButton.lwf.rootMovie.GotoAndPlay("routine_edit");
        m_layoutButton.AddButtonReleaseHandler("in_hit_btn_back", Back);

        InitWindow();
        Refresh();
    }

    /// <summary>
    /// 情報を更新する.
    /// </summary>
    private void Refresh()
    {
        m_layout.SetPageMarker("_root.chat_board.pos_marker", m_scrollList.Current, m_scrollList.Count);
        // With three pages, the back arrow is hidden on page 0 and the next arrow is hidden on
        // page 2.
        m_layout.GotoAndPlayMovie("btn_page_change_back", m_scrollList.Current > 0 ? "visible" : "invisible");
        m_layout.GotoAndPlayMovie("btn_page_change_next", m_scrollList.Current < m_scrollList.Count - 1 ? "visible" : "invisible");
    }

    /// <summary>
    /// 更新処理.
    /// </summary>
    private void Update()
    {
        Refresh();
    }

    /// <summary>
    /// タッチ終了時処理.
    /// </summary>
    /// <param name="ev"></param>
    private void OnTouchUp(InputEventData ev)
    {
        // Only taps, not drags, open editing, and only while this control has input; the first
        // phrase whose area contains the point wins.
        if (ev.tapped && m_control.hasControl) {
            foreach (var phrase in m_phraseList) {
                if (phrase.Contains(ev.pos)) {
                    EditPhrase(phrase);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 定型文の編集.
    /// </summary>
    /// <param name="phrase">編集対象の定型文.</param>
    private void EditPhrase(UIChatPhrase phrase)
    {
        m_keyboard.Open(phrase.text, (string txt) =>
        {
            // Empty input shows an error and leaves the phrase and the saved text unchanged.
            if (string.IsNullOrEmpty(txt)) {
                MessagePopup.Check(Lang.Get(Lang.Error.InputNullWord));
                return;
            }
            // Longer input is cut to PHRASE_LENGTH characters; 25 characters keep the first 21.
            if (txt.Length > PHRASE_LENGTH) {
                txt = txt.Substring(0, PHRASE_LENGTH);
            }
            phrase.SetText(txt);
            // phraseID is the index assigned in InitWindow, so the text is saved to that phrase's
            // position.
            Work.config.SavePhrase(phrase.phraseID, txt);
        });
    }

    /// <summary>
    /// 定型文一括初期化.
    /// </summary>
    private void OnInitPhraseAll()
    {
        string popupTitle = Lang.Get(Lang.Option.PhraseInitTitle);
        MessagePopup.YesNo(Lang.Get(Lang.Option.PhraseInitMessage),
            () =>
            {
                Work.config.InitPhraseAll();
                // 定型文更新.
                for (int i = 0; i < m_phraseList.Count; ++i) {
                    m_phraseList[i].SetText(Work.config.chatPhrase[i]);
                }
            },
            null, popupTitle);
    }

    /// <summary>
    /// 会話用のウィンドウを初期化する.
    /// </summary>
    private void InitWindow()
    {
        // A new page is created whenever the previous page's slots run out. With five slots per
        // page and twelve phrases, three pages are made, and three slots of the last page are
        // never initialized here.
        int itemCount = 0;
        int phraseCount = 0;
        UIChatPhrase[] phrases = null;
        foreach (var phrase in Work.config.chatPhrase) {
            if (phrases == null) {
                GameObject recruitMsgObj = Instantiate(m_phrasePref) as GameObject;
                recruitMsgObj.SetActive(true);
                m_scrollList.AddItem(recruitMsgObj);
                phrases = recruitMsgObj.GetComponentsInChildren<UIChatPhrase>();
                // Sorting by name fixes the order in which a page's slots are filled.
                Array.Sort(phrases, (x, y) => { return x.name.CompareTo(y.name); });
                itemCount = 0;
            }

            UIChatPhrase chatPhraseObj = phrases[itemCount];
            chatPhraseObj.Init(phraseCount);
            chatPhraseObj.SetText(phrase);
            ++phraseCount;
            m_phraseList.Add(chatPhraseObj);

            // A full page clears phrases, so the next phrase instantiates a new page.
            if (++itemCount >= phrases.Length) {
                phrases = null;
            }
        }
    }

    /// <summary>
    /// 戻る.
    /// </summary>
    public void Back()
    {
        TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);
        Destroy(gameObject);
    }
}
