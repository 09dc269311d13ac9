/*
 * Plays a scripted conversation, looked up by label in a shared SkitData asset, by running its
 * command list one step per Update. Each command either advances m_iCommand at once or sets a
 * wait, such as a shown message, an open guide, a timer or a running event. OnNext, a guide
 * callback or OnEventEnd later clears that wait and steps forward. NextTypewriterChar reveals
 * messages a character at a time and keeps one inline tag closed while it is only partly shown.
 * AllTypewriterChar finishes them. GetLWF clones the speaker and message box layouts from
 * templates on demand, and holding the skip button makes Update show each message whole and move
 * on without taps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LWF;

public class SkitPlayer : MonoBehaviour
{
    /// <summary>
    /// Pairs a layout id used by commands ("msg", "l", "r") with a template layout and the live
    /// copy GetLWF clones from it.
    /// </summary>
    [Serializable]public class SkitLWF
    {
        public string id;
        public LWFObjectEx layoutBase;
        public LWFObjectEx layout;
        /// <summary>
        /// Set true while this character's open-mouth animation plays during typing, and false once
        /// the message is finished.
        /// </summary>
        [HideInInspector]public bool bSpeeking;
    }

    private const string kDefaultAssetPath = "Settings/SkitData";

    /// <summary>
    /// Divisor of the frame rate that gives the frames per typed character; at 60 frames per second
    /// the wait is 60 / 10 = 6 frames, so 10 characters a second.
    /// </summary>
    private const int WAITE_SPEED = 10;

    [SerializeField]
    private SkitLWF[] m_LayoutArr;

    [SerializeField]
    private UIControl m_control;
    public UIControl control { get { return m_control; } }

    /// <summary>
    /// Loaded once by Init and shared by every player; Load reads it without calling Init, so
    /// Create or allSkitLabelArr must have run first.
    /// </summary>
    private static SkitData s_skitData;

    private string m_skitLabel;

    /// <summary>
    /// Layout whose lwfName a guide command must match before a guide is shown.
    /// </summary>
    private LWFObjectEx m_guideTgtLayout;

    private SkitData.Skit m_skit;
    /// <summary>
    /// Index into m_skit.commands of the command Update runs next; running past the end closes the
    /// player.
    /// </summary>
    private int m_iCommand;
    /// <summary>
    /// Set by a msg command and cleared by OnNext once the whole message is shown.
    /// </summary>
    private bool m_isMsgWait;
    /// <summary>
    /// True while the skip button is held; wait and event commands clear it.
    /// </summary>
    private bool m_isSkipMsg;
    /// <summary>
    /// Set while a wait timer or event handler runs; OnEventEnd clears it and advances.
    /// </summary>
    private bool m_isEventWait;

    /// <summary>
    /// While not null, Update stops stepping commands until the guide's callback clears it.
    /// </summary>
    private UIGuide m_Guide;

    // クローズ時のコールバック
    private Action m_CloseCB;

    // 会話イベントのコールバック
    private Dictionary<string, Action<Action>> m_eventCallbackList;
    private Dictionary<string, Action<Action, string>> m_eventParamCallbackList;

    /// <summary>
    /// The most recently created player; Close clears it only when it still points at the closing
    /// instance.
    /// </summary>
    public static SkitPlayer current { get; private set; } 

    public static bool bActive { get { return current != null; } }

    /// <summary>
    /// Labels of all skits in asset order, loading the asset first if needed.
    /// </summary>
    public static string[] allSkitLabelArr
    {
        get
        {
            Init();

            List<string> args = new List<string>();
            foreach(SkitData.Skit skit in s_skitData.skitArr)
            {
                args.Add(skit.label);
            }

            return args.ToArray();
        }
    }

    /// <summary>
    /// Frames to wait between typed characters, computed once in Create.
    /// </summary>
    private int m_typewriterWaiteFrame;
    private int m_typewriterFrame;
    /// <summary>
    /// Text not yet typed; null or empty means no message is being revealed.
    /// </summary>
    private string m_typewriterMsg;
    /// <summary>
    /// Already revealed text that lies outside any partly typed tag.
    /// </summary>
    private string m_viewMsg;
    /// <summary>
    /// Last balloon alpha applied to the text; starting at -1 makes LateUpdate apply the first real
    /// alpha.
    /// </summary>
    private float m_msgAlpha = -1.0f;

    /// <summary>
    /// Opening tag, its closing tag and the characters typed between them are kept apart while a
    /// tagged span is only partly revealed, so the shown text always has a closed tag.
    /// </summary>
    private string m_tagStart = string.Empty;
    private string m_tagEnd = string.Empty;
    private string m_floatText = string.Empty;

    /// <summary>
    /// Tag matches CommandMsg finds in the message, sorted by position and cleared when the message
    /// completes.
    /// </summary>
    private List<Match> m_matchList = new List<Match>();

    /// <summary>
    /// Last speaker layout chosen through GetLWF, whose lip animation follows typing; "disable" on
    /// that id clears it.
    /// </summary>
    private SkitLWF m_activeCharacter;
    private LWFObject m_msgLayout;


    // 作成
    public static SkitPlayer Create(string skitLabel, Action closeCB = null, LWFObjectEx guideTgtLayout = null)
    {
        // Returns null and calls closeCB at once when no skit has the label, so the caller gets
        // the close notice either way; otherwise the new copy begins running from its Start.
        Init();

        SkitData.Skit skit = Array.Find(s_skitData.skitArr, (i) => i.label == skitLabel);
        if (skit == null)
        {
            Debug.LogWarning(string.Format("SkitPlayer:SkitData dose not exist that labeled \"{0}\"", skitLabel));

            if (closeCB != null)
            {
                closeCB();
            }

            return null;
        }

        GameObject prefab = PrefabCache.Load("UI/Prefabs/SkitPlayer");
        SkitPlayer inst = Utility.Instantiate<SkitPlayer>(prefab);
        inst.m_skitLabel = skitLabel;
        inst.m_skit = skit;
        inst.m_CloseCB = closeCB;
        inst.m_guideTgtLayout = guideTgtLayout;

        inst.m_eventCallbackList = new Dictionary<string, Action<Action>>();
        inst.m_eventParamCallbackList = new Dictionary<string, Action<Action, string>>();

        // Integer division: a target of 30 frames per second gives 3 frames per character, and any
        // rate below 10 gives 0, which types one character every frame.
        inst.m_typewriterWaiteFrame = Config.targetFrameRate / WAITE_SPEED;

        // Registered before Start runs, so bActive is true from creation.
        current = inst;

        return inst;
    }

    // ガイドの送りレイアウトの設定
    public void SetGuideTgtLayout(LWFObjectEx guideTgtLayout)
    {
        m_guideTgtLayout = guideTgtLayout;
    }

    // 会話イベントのコールバック追加
    public void AddEventHandler(string eventKey, Action<Action> callback)
    {
        // A second handler for the same key is combined into the multicast delegate, so both run
        // for that event.
        if (m_eventCallbackList.ContainsKey(eventKey))
        {
            m_eventCallbackList[eventKey] += callback;
        }
        else
        {
            m_eventCallbackList.Add(eventKey, callback);
        }
    }

    public void AddEventHandler(string eventKey, Action<Action, string> callback)
    {
        // Same combining rule, kept in a separate table that CommandEvent prefers when the command
        // carries a parameter.
        if (m_eventParamCallbackList.ContainsKey(eventKey))
        {
            m_eventParamCallbackList[eventKey] += callback;
        }
        else
        {
            m_eventParamCallbackList.Add(eventKey, callback);
        }
    }


    // 初期化
    private static void Init()
    {
        if (s_skitData == null)
        {
            // The asset is read from Resources only the first time.
            s_skitData = Resources.Load(kDefaultAssetPath, typeof(SkitData)) as SkitData;
        }
    }

    // データのロード
    public void Load(string skitLabel)
    {
        // Also used by the jump command: restarts at the first command of the named skit and
        // clears all waits, re-enabling the control a guide or event may have disabled.
        m_skitLabel = skitLabel;
        m_skit = Array.Find(s_skitData.skitArr, (i) => i.label == m_skitLabel);

        if (m_skit != null)
        {
            m_iCommand = 0;
            m_isMsgWait = m_isSkipMsg = m_isEventWait = false;
            m_control.SetInvalid(false);
            m_control.enabled = true;
        }
        else
        {
            Debug.LogWarning(string.Format("SkitPlayer:SkitData dose not exist that labeled \"{0}\"", m_skitLabel));

            // A missing label ends the whole player instead of continuing the current skit.
            Close();
        }
    }

    // クローズ
    public void Close()
    {
        if (m_Guide != null)
        {
            m_Guide.Close();
        }

        if (m_CloseCB != null)
        {
            // Nulling after the call makes the close callback run at most once even if Close is
            // reached again.
            m_CloseCB();
            m_CloseCB = null;
        }

        if (current == this)
        {
            current = null;
        }

        Destroy(this.gameObject);
    }

    // 対象のLWFを取得
    private LWFObjectEx GetLWF(string id, string lwfName = null)
    {
        // Returns null for an unknown id. "disable" hides the layout and returns it without
        // loading; otherwise a copy is made when none exists or when a non-empty lwfName differs
        // from the loaded one, the old copy being destroyed.
        SkitLWF target = Array.Find(m_LayoutArr, (i) => i.id == id);

        if(target != null)
        {
            if( lwfName == "disable" )
            {
                if( target.layout != null ) target.layout.gameObject.SetActive( false );
                if( m_activeCharacter == target ) m_activeCharacter = null;
                return target.layout;
            }

            bool bLayout = false;
            if (target.layout == null)
            {
                bLayout = true;
            }
            else if (target.layout != null)
            {
                if (!string.IsNullOrEmpty(lwfName))
                {
                    if (target.layout.lwfName != lwfName)
                    {
                        Destroy(target.layout.gameObject);
                        bLayout = true;
                    }
                }
            }

            if (bLayout)
            {
                // The copy sits beside the template under the same parent and takes its z, so
                // depth swaps start from the template's depth.
                target.layout = Utility.Instantiate<LWFObjectEx>(target.layoutBase.gameObject);
                target.layout.transform.parent = target.layoutBase.transform.parent;
                target.layout.transform.SetLocalZ(target.layoutBase.transform.localPosition.z);

                if (!string.IsNullOrEmpty(lwfName))
                {
                    target.layout.lwfName = lwfName;
                }

                target.layout.Load(target.layout.lwfName);

                // The message box gets skip-button handlers once per copy and stays hidden until
                // CommandMsg activates it; other layouts show at once.
                if(id == "msg")
                {
                    SetSkipEvent(target.layout);
                }
                else
                {
                    target.layout.gameObject.SetActive(true);
                }
            }

            // Also shows a speaker layout that already existed, undoing an earlier "disable".
            if(id != "msg")
            {
                target.layout.gameObject.SetActive(true);
            }

            // Naming a side brings it in front of the other side and makes it the speaker whose
            // lips move.
            if(id == "l")
            {
                SkitLWF rightObj = Array.Find(m_LayoutArr, (i) => i.id == "r");

                SwapLRLayoutZ(target.layout, rightObj.layout);
                m_activeCharacter = target;
            }
            else if(id == "r")
            {
                SkitLWF leftObj = Array.Find(m_LayoutArr, (i) => i.id == "l");

                SwapLRLayoutZ(target.layout, leftObj.layout);
                m_activeCharacter = target;
            }
            else if (id == "msg")
            {
                // Remembered for LateUpdate's alpha syncing.
                m_msgLayout = target.layout;
            }

            return target.layout;
        }

        return null;
    }

    // 各キャラクターのZオフセットを入れ替える
    private void SwapLRLayoutZ(LWFObjectEx front, LWFObjectEx back)
    {
        // Does nothing until both sides have a copy.
        if (front == null || back == null) return;

        float frontZ = front.transform.localPosition.z;
        float backZ = back.transform.localPosition.z;

        // Head/Tails時の初期化
        if (frontZ == backZ)
        {
            // Both copies start at the template's z, so the first swap sets fixed depths, front 7
            // and back 8.
            frontZ = 7.0f;
            backZ = 8.0f;
            front.transform.SetLocalZ(frontZ);
            back.transform.SetLocalZ(backZ);

        }
        else if (backZ < frontZ)
        {
            // Swaps only when the back one has the smaller z: front 8 and back 7 become front 7
            // and back 8, and if front already has the smaller value nothing changes, so front
            // always ends with the smaller z.
            float z = back.transform.localPosition.z;
            back.transform.SetLocalZ(front.transform.localPosition.z);
            front.transform.SetLocalZ(z);
        }
    }

    // スキップを有効にする
    private void SetSkipEvent(LWFObjectEx layout)
    {
        LWFObjectEx lo = layout;

        // Pressing the skip button starts skip mode and releasing it inside or outside ends it,
        // each also driving the button's own press or rollout visual.
        Action<LWF.Button> onPress = btn =>
        {
            layout.OnButtonPress(btn);
            OnStartSkip();
        };

        Action<LWF.Button> onRelease = btn =>
        {
            layout.OnButtonRollOut(btn);
            OnEndSkip();
        };

        Action<LWF.Button> onReleaseOutside = btn =>
        {
            layout.OnButtonRollOut(btn);
            OnEndSkip();
        };

        // Only the press, release and release-outside handlers are given for this button.
        lo.AddButtonEventHandler("in_hit_btn_sperak_skip", null, null, null, null, null, onPress, onRelease, null, onReleaseOutside, null, null);
    }

    // メッセージの"{user.name}"をログイン名に置き換える
    private string ReplaceMsg(string msg)
    {
        // Angle brackets in the name become full-width forms, so a name cannot open a tag for the
        // typewriter parser or the text markup.
        msg = msg.Replace("{user.name}", Work.userData.name.Replace("<", "＜").Replace(">", "＞"));
        return msg;
    }

    // メッセージを順番に表示する
    private void NextTypewriterChar()
    {
        // With one character or none left, AllTypewriterChar shows the rest whole.
        if (m_typewriterMsg.Length > 1)
        {
            // Looking up "msg" without a name reuses the existing copy.
            LWFObjectEx lwf = GetLWF("msg");

            string head = m_typewriterMsg.Substring(0, 1);

            if (head == "<")
            {
                // A leading "<" is either an opening tag, whose text up to ">" becomes m_tagStart
                // and whose next "<...>" becomes m_tagEnd, or, when a tag is already open, the
                // closing tag. For "<b>Hi</b>" the first call stores "<b>" and "</b>", leaves
                // "Hi</b>" and shows "<b>H</b>"; the next call shows "<b>Hi</b>".
                int tagheadPos = m_typewriterMsg.IndexOf(">");
                string checkText = m_typewriterMsg.Substring(tagheadPos + 1);

                if (string.IsNullOrEmpty(m_tagStart))
                {
                    m_tagStart = m_typewriterMsg.Substring(0, tagheadPos + 1);

                    int tagtall = checkText.IndexOf(@"<");
                    int tagwide = checkText.IndexOf(@">");
                    m_tagEnd = checkText.Substring(tagtall, tagwide - tagtall + 1);

                    m_typewriterMsg = checkText;
                }
                else
                {
                    // Closing tag reached: the finished span is committed to m_viewMsg and the tag
                    // state reset.
                    m_viewMsg = m_viewMsg + m_tagStart + m_floatText + m_tagEnd;
                    m_tagStart = m_floatText = m_tagEnd = string.Empty;

                    m_typewriterMsg = checkText;
                }
            }

            if (m_typewriterMsg.Length > 0)
            {
                if (string.IsNullOrEmpty(m_tagStart))
                {
                    m_viewMsg += m_typewriterMsg.Substring(0, 1);
                    m_typewriterMsg = m_typewriterMsg.Substring(1);

                    if (lwf != null)
                    {
                        lwf.SetText("txt_dialogue", m_viewMsg);
                    }
                }
                else
                {
                    // Inside a tag each character joins m_floatText, and the span is shown wrapped
                    // in its tags so the markup stays closed.
                    m_floatText += m_typewriterMsg.Substring(0, 1);
                    m_typewriterMsg = m_typewriterMsg.Substring(1);

                    string concatStr = m_viewMsg + m_tagStart + m_floatText + m_tagEnd;

                    if (lwf != null)
                    {
                        lwf.SetText("txt_dialogue", concatStr);
                    }
                }
            }
            else
            {
                // The text ended right after a tag.
                AllTypewriterChar();
            }
        }
        else
        {
            AllTypewriterChar();
        }
    }

    // メッセージを一括表示する
    private void AllTypewriterChar()
    {
        LWFObjectEx lwf = GetLWF("msg");
        if (lwf == null) return;

        // With no partly typed span the remainder, tags included, is appended as is; otherwise the
        // open tag and typed part are rejoined to the rest, which still holds the closing tag.
        if (string.IsNullOrEmpty(m_floatText))
        {
            m_viewMsg += m_typewriterMsg;
        }
        else
        {
            m_viewMsg = m_viewMsg + m_tagStart + m_floatText + m_typewriterMsg;
            m_tagStart = m_floatText = m_tagEnd = string.Empty;
        }

        lwf.SetText("txt_dialogue", m_viewMsg);
        // Null ends the typewriter phase, so Update goes back to stepping commands.
        m_typewriterMsg = null;

        // 使ったMatchを削除
        m_matchList.Clear();

        if (m_activeCharacter != null)
        {
            string id = m_activeCharacter.layout.lwfName;
            // The speaker's mouth animation is switched to lips_on and speaking is cleared.
            m_activeCharacter.layout.GotoAndPlayMovie(id + "_gra_set", "lips_on", false);
            m_activeCharacter.bSpeeking = false;
        }
    }

    /* MonoBehaviour method */

    private void Start()
    {
        Load(m_skitLabel);
    }

    private void Update()
    {
        // メッセージの頭から一文字ずつ表示
        if (string.IsNullOrEmpty(m_typewriterMsg) == false)
        {
            // While text is being typed no command runs; skip mode plays the fast-forward sound
            // and shows it all, otherwise one character is typed every m_typewriterWaiteFrame
            // frames.
            if (m_isSkipMsg)
            {
                SoundManager.Instance.Se.PlayWithName("se_ui_tap_navi_ff");
                AllTypewriterChar();
                m_typewriterFrame = 0;
            }
            else
            {
                m_typewriterFrame++;
                if (m_typewriterFrame >= m_typewriterWaiteFrame)
                {
                    SoundManager.Instance.Se.PlayWithName("se_ui_tap_navi");
                    NextTypewriterChar();
                    m_typewriterFrame = 0;
                }
            }

            // Returning keeps commands from stepping in the frame that finished typing.
            return;
        }

        // スキップ時はクリックを待たずに次に進む
        if (m_isSkipMsg == false && m_isMsgWait) return;
        // Each waiting state holds the command index; a pending message only holds it while skip
        // is off.
        if (m_isEventWait) return;
        if (m_Guide != null) return;

        // Running past the last command, or having no skit, closes the player.
        if (m_skit == null || m_iCommand >= m_skit.commands.Length)
        {
            Close();
            return;
        }

        SkitData.Command command = m_skit.commands[m_iCommand];

        // Each handler either increments m_iCommand itself or sets a wait whose completion
        // increments it; jump restarts from 0 through Load.
        switch (command.command)
        {
            case "lwf":
                CommandLWF(command);
                break;

            case "msg":
                CommandMsg(command);
                break;

            case "guide":
                CommandGuide(command);
                break;

            case "wait":
                CommandWait(command);
                break;

            case "jump":
                CommandJump(command);
                break;

            case "event":
                CommandEvent(command);
                break;

            case "se":
                // se and bgm play the named sound when args[0] is not empty and move on either
                // way.
                if (string.IsNullOrEmpty(command.args[0]) == false)
                {
                    SoundManager.Instance.Se.PlayWithName(command.args[0]);
                }
                m_iCommand++;
                break;

            case "bgm":
                if (string.IsNullOrEmpty(command.args[0]) == false)
                {
                    SoundManager.Instance.Bgm.PlayWithName(command.args[0], true, false, null);
                }
                m_iCommand++;
                break;
        }

        // In skip mode a shown message is stepped past in the same frame, without a tap.
        if (m_isSkipMsg)
        {
            OnNext();
        }
    }
    
    void LateUpdate()
    {
        // Whenever the balloon's alpha changes, the dialogue text is rewritten with that alpha
        // applied to its colour tags, so the text fades with the balloon.
        if (m_msgLayout && m_msgLayout.lwf != null)
        {
            var msgAlpha = m_msgLayout.lwf["navi_balloon"];
            if (msgAlpha != null)
            {
                if (m_msgAlpha != msgAlpha.alpha)
                {
                    m_msgAlpha = msgAlpha.alpha;

                    string textData = m_msgLayout.GetText("txt_dialogue");
                    m_msgLayout.SetText("txt_dialogue", textData.SetColorTagAlpha(m_msgAlpha));      
                }
            }   
        }
    }

    /// <summary>
    /// Taps are only received while the player object is enabled.
    /// </summary>
    private void OnEnable() { InputEvent.touchUp += OnTouchUp; }
    private void OnDisable() { InputEvent.touchUp -= OnTouchUp; }

    /* Coroutine */

    private IEnumerator yWaitTimer(float sec, Action callback)
    {
        // Used by wait commands, where the callback is OnEventEnd.
        yield return new WaitForSeconds(sec);
        callback();
    }

    /* Command method */

    private void CommandLWF(SkitData.Command command)
    {
        // args[0] is id:lwfName with an optional third part naming the message box frame; args[1]
        // and args[2] name the movie clip and the label to play, and both must be present.
        string[] layout = command.args[0].Split(':');    // #data.xyo:id or lwf_name

        string id = layout[0];
        string lwfName = layout[1];
        string mName = layout.Length >= 3 ? layout[2] : string.Empty;

        LWFObjectEx lwf = GetLWF(id, lwfName);

        if (command.args.Length >= 3)
        {
            if (string.IsNullOrEmpty(command.args[1]) == false && string.IsNullOrEmpty(command.args[2]) == false)
            {
                string mcName = command.args[1];
                string movieClip = command.args[2];

                // For speaker sides these four labels take a side suffix, so "normal" on "r" plays
                // "normal_r"; other labels play as given.
                if (id == "l" || id == "r" )
                {
                    switch( movieClip )
                    {
                    case "normal"         : movieClip += "_" + id; break;
                    case "gray_behind"    : movieClip += "_" + id; break;
                    case "close_up"       : movieClip += "_" + id; break;
                    case "jumping"        : movieClip += "_" + id; break;
                    }
                }
                else if (id == "msg" && !string.IsNullOrEmpty(mName))
                {
                    lwf.GotoAndPlayMovie("_root.tutorial_navi.navi_w_base", mName); // 初登場時に吹き出しがチカっとしないように先にフレームを飛ばしておく
                    lwf.GotoAndPlayMovie("_root.tutorial_navi.navi_m_base", mName); // #data.xylst のメッセージ表示アニメのLWFFrame名
                }

                lwf.GotoAndPlayMovie(mcName, movieClip);
            }
        }

        // Always advances, whether or not a movie was played.
        m_iCommand++;
    }

    private void CommandMsg(SkitData.Command command)
    {
        // Held until OnNext after the message is fully shown.
        m_isMsgWait = true;

        LWFObjectEx lwf = GetLWF("msg");
        lwf.gameObject.SetActive(true);

        // キャラクター名
        Lang.Character chara = (Lang.Character)Enum.Parse(typeof(Lang.Character), command.args[0]);
        // args[0] must name a Lang.Character member; the shown speaker name is its localised text.
        lwf.SetText("txt_speaker_name", Lang.Get(chara));

        // In skip mode the whole text appears at once with no typewriter, and Update's OnNext then
        // steps past it in this same frame.
        if (m_isSkipMsg)    // スキップ時
        {
            m_typewriterMsg = null;
            lwf.SetText("txt_dialogue", ReplaceMsg(command.args[1]));
        }
        else
        {
            m_viewMsg = string.Empty;
            m_typewriterMsg = ReplaceMsg(command.args[1]);

            // Matches of every tag pattern are gathered, then sorted by their position in the
            // message.
            for (int i =0; i < Utility.kTagPtn.Length; i ++)
            {
                MatchCollection mc = Regex.Matches(m_typewriterMsg, Utility.kTagPtn[i]);

                foreach (Match m in mc)
                {
                    m_matchList.Add(m);
                }
            }

            m_matchList.Sort((a, b) => a.Index.CompareTo(b.Index));

            // 一文字くらい空のすがたも見たい
            lwf.SetText("txt_dialogue", m_viewMsg);

            if (m_activeCharacter != null)
            {
                string id = m_activeCharacter.layout.lwfName;
                // Starts the speaker's open-mouth animation for the length of typing.
                m_activeCharacter.layout.GotoAndPlayMovie(id + "_gra_set", "lips_open", false);
                m_activeCharacter.bSpeeking = true;
            }
        }
    }

    private void CommandGuide(SkitData.Command command)
    {
        // args[0] is guideType:lwfName and args[1] the guide script name. A guide is shown only
        // when the layout set through Create or SetGuideTgtLayout has that lwfName; otherwise the
        // command is passed over.
        string[] layout = command.args[0].Split(':');    // #data.xyo:id or lwf_name

        string guideType = layout[0];
        string lwfName = layout[1];

        string scriptName = command.args[1];                                                            // GuideSetting(in #data.xyu) に記載のスクリプト名
        string movieClip = command.args.Length >= 3 ? command.args[2] : string.Empty;

        if (m_guideTgtLayout != null && m_guideTgtLayout.lwfName == lwfName)
        {
            // Control stays off while the guide is up; the guide's callback turns it back on,
            // advances and clears m_Guide so Update resumes.
            m_control.enabled = false;
            m_control.SetInvalid(true);

            if (m_Guide != null)
            {
                m_Guide.Close();
            }

            switch (guideType)
            {
                case "tap":
                case "arrow":
                    m_Guide = UIGuide.Create(guideType, m_guideTgtLayout, scriptName, delegate()
                    {
                        m_control.SetInvalid(false);
                        m_control.enabled = true;
                        m_iCommand++;
                        m_Guide = null;
                    });
                    break;
            }
        }
        else
        {
            m_iCommand++;
        }
    }

    private void CommandWait(SkitData.Command command)
    {
        float result = 0.0f;

        // args[0] is a delay in seconds, and skip mode ends here; text that is not a number is
        // passed over.
        if(float.TryParse(command.args[0], out result))
        {
            m_isEventWait = true;
            m_isSkipMsg = false;

            StartCoroutine(yWaitTimer(result, OnEventEnd));
        }
        else
        {
            m_iCommand++;
        }
    }

    private void CommandJump(SkitData.Command command)
    {
        // Load resets the command index to the target skit's start, or closes the player when the
        // label is unknown.
        if (string.IsNullOrEmpty(command.args[0]) == false)
        {
            Load(command.args[0]);
        }
        else
        {
            m_iCommand++;
        }
    }

    private void CommandEvent(SkitData.Command command)
    {
        // Handlers registered with a string parameter are used only when the command gives a
        // non-empty args[1]; otherwise the plain handlers for the key are tried, and a key with no
        // handler is passed over.
        if (string.IsNullOrEmpty(command.args[0]) == false)
        {
            string eventKey = command.args[0];
            string eventParam = command.args.Length >= 2 ? command.args[1] : string.Empty;

            Action<Action> func1 = null;
            Action<Action, string> func2 = null;

            if(string.IsNullOrEmpty(eventParam) == false && m_eventParamCallbackList.TryGetValue(eventKey, out func2))
            {
                m_isEventWait = true;
                m_isSkipMsg = false;

                // Control stays off until the handler invokes the completion callback it was
                // given; a handler that never calls it leaves the skit waiting.
                m_control.enabled = false;
                m_control.SetInvalid(true);

                func2(delegate()
                {
                    m_control.SetInvalid(false);
                    m_control.enabled = true;
                    OnEventEnd();
                }, eventParam);
            }
            else if (m_eventCallbackList.TryGetValue(eventKey, out func1))
            {
                m_isEventWait = true;
                m_isSkipMsg = false;

                m_control.enabled = false;
                m_control.SetInvalid(true);

                func1(delegate()
                {
                    m_control.SetInvalid(false);
                    m_control.enabled = true;
                    OnEventEnd();
                });
            }
            else
            {
                m_iCommand++;
            }
        }
        else
        {
            m_iCommand++;
        }
    }

    /* Event method */

    public void OnNext()
    {
        // The first tap finishes a message still being typed, and the next steps past it.
        if (string.IsNullOrEmpty(m_typewriterMsg) == false)
        {
            AllTypewriterChar();
        }
        else if (m_isMsgWait)
        {
            m_isMsgWait = false;
            m_iCommand++;
        }
    }

    public void OnBack()
    {
    }
    // コントロールアクティブ
    public void OnStartSkip()
    {
        m_isSkipMsg = true;
    }

     // コントロール無効
    public void OnEndSkip()
    {
        m_isSkipMsg = false;
    }

    public void OnEventEnd()
    {
        // The flag guard makes repeated calls advance only once per wait.
        if (m_isEventWait)
        {
            m_isEventWait = false;
            m_iCommand++;
        }
    }

    private void OnTouchUp(InputEventData e)
    {
        // A tap advances only when this control has input and no LWF button or scroll list is
        // being touched.
        if (m_control.hasControl && e.tapped && !LWFObjectEx.IsPressAnyButton() && !UIScrollList.IsTouchAnyInstance())
        {
            OnNext();
        }
    }
}
