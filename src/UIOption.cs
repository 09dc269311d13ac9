/*
 * Runs an options screen that stores BGM volume, SE volume and graphic level into Work.option, and
 * two account-transfer flows: setting a transfer password for the current player (Inherit) and
 * logging in with another player's ID and password (TakeOver). Start wires the layout buttons and
 * enters Portal mode. SetMode runs the exit hook of the old mode and the enter hook of the new
 * one, and keeps the component enabled only in Portal, so slider dragging in Update runs only
 * there. Server replies arrive in RecvInherit and RecvTakeOver, and m_lock holds the popup that
 * blocks Decide while it exists. A successful take-over sets m_isTakeOver, after which Back or
 * destruction loads the StartUp scene.
 */
using System;
using UnityEngine;

/// <summary>
/// オプション画面.
/// </summary>
public class UIOption : MonoBehaviour
{
    /// <summary>
    /// ユーザIDの長さ.
    /// </summary>
    private const int ID_LEN = 9;
    
    /// <summary>
    /// ユーザIDの文の長さ.
    /// </summary>
    private const int ID_SENTENCE_LEN = 3;

    /// <summary>
    /// レイアウトオブジェクト.
    /// </summary>
    [SerializeField]
    private LWFObjectEx m_layout = null;

    /// <summary>
    /// 引き継ぎ説明のレイアウトオブジェクト.
    /// </summary>
    [SerializeField]
    private LWFObjectEx m_layoutTitle = null;

    /// <summary>
    /// キーボード.
    /// </summary>
    [SerializeField]
    private Keyboard m_keyboard = null;

    /// <summary>
    /// スライダーゲージの長さ.
    /// </summary>
    [SerializeField]
    private float m_guageLength = 0.0f;

    /// <summary>
    /// 画面遷移モード.
    /// </summary>
    private Mode m_mode = Mode.Unknown;

    /// <summary>
    /// 画質.
    /// </summary>
    private int m_graph = 0;

    /// <summary>
    /// プレイヤーID.
    /// </summary>
    private string m_playerID = string.Empty;

    /// <summary>
    /// パスワード.
    /// </summary>
    private string m_password = string.Empty;

    /// <summary>
    /// 確認用パスワード.
    /// </summary>
    private string m_passwordCheck = string.Empty;

    /// <summary>
    /// レスポンスのロック処理.
    /// </summary>
    private UnityEngine.Object m_lock = null;

    /// <summary>
    /// 引き継ぎ遷移完了の判定.
    /// </summary>
    private bool m_isTakeOver = false;

    /// <summary>
    /// サウンドマネージャー.
    /// </summary>
    private SoundManager m_soundMgr = null;

    /// <summary>
    /// 音設定の選択音.
    /// </summary>
    [SerializeField]
    private string m_sampleSeLabel = null;

    /// <summary>
    /// インスタンス.
    /// </summary>
    private static UIOption s_instance = null;

    /// <summary>
    /// BGMのスライダー.
    /// </summary>
    private Slider m_bgm = new Slider();

    /// <summary>
    /// SEのスライダー.
    /// </summary>
    private Slider m_se = new Slider();

    /// <summary>
    /// 開始処理.
    /// </summary>
    private void Start()
    {
        // A second instance destroys itself, so only the one registered in s_instance drives the
        // screen; Save clears the registration when it writes the settings.
        if (s_instance != null) {
            Destroy(gameObject);
            return;
        }
        s_instance = this;

        m_layoutTitle.Load(m_layoutTitle.lwfName);
        m_layout.Load(m_layout.lwfName);
        // Decide and Back branch on m_mode, so the same decide and back buttons serve every mode.
        m_layout.AddButtonReleaseHandler("in_hit_btn_decide", Decide);
        m_layout.AddButtonReleaseHandler("in_hit_btn_inheriting", () => { SetMode(Mode.Inherit); });
        m_layout.AddButtonReleaseHandler("in_hit_btn_take_over", () => { SetMode(Mode.TakeOver); });
        m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);
        m_layout.AddButtonReleaseHandler("in_hit_password", InputPassword);
        m_layout.AddButtonReleaseHandler("in_hit_password_reenter", InputPasswordCheck);
        m_layout.AddButtonReleaseHandler("in_hit_user_id", InputUserID);
        m_layout.AddButtonReleaseHandler("in_hit_btn_ok", Save);
        m_layout.SetText("txt_announce", Lang.Get(Lang.Option.TakeOverMsg));

        // Both sliders share one track length. Connect only registers handlers; the track minimum
        // is computed later in the slider's OnLoad, when the handle button loads.
        m_bgm.Connect(m_layout, "_root.option_gauge_bgm_base.option_handle.in_hit_btn_handle", m_guageLength);
        m_se.Connect(m_layout, "_root.option_gauge_se_base.option_handle.in_hit_btn_handle", m_guageLength);
        // Stored volumes are percents. Setting percentRatio divides by 100 and clamps, so 75
        // becomes ratio 0.75.
        m_bgm.percentRatio = Work.option.bgmVolume;
        m_se.percentRatio = Work.option.seVolume;

        // Highlights the saved level. A value that matches none of the four level parameters
        // leaves all four buttons "off".
        SetDrawLevel(Work.option.graphicLevel);

        m_layout.AddButtonReleaseHandler("in_hit_btn_drawing_level01", () => { SetDrawLevel(DRAW_LEVEL.GetDrawLevelParam(DrawLevel.LOW)); });
        m_layout.AddButtonReleaseHandler("in_hit_btn_drawing_level02", () => { SetDrawLevel(DRAW_LEVEL.GetDrawLevelParam(DrawLevel.MIDDLE)); });
        m_layout.AddButtonReleaseHandler("in_hit_btn_drawing_level03", () => { SetDrawLevel(DRAW_LEVEL.GetDrawLevelParam(DrawLevel.HIGH)); });
        m_layout.AddButtonReleaseHandler("in_hit_btn_drawing_level04", () => { SetDrawLevel(DRAW_LEVEL.GetDrawLevelParam(DrawLevel.MAX)); });

        // The sound manager may be absent; Update and OnDisable check for null.
        m_soundMgr = SingletonMonoBehaviour<SoundManager>.Exists() ? SingletonMonoBehaviour<SoundManager>.Instance : null;

        // m_mode starts as Unknown, so this first SetMode runs no exit hook.
        SetMode(Mode.Portal);
    }

    /// <summary>
    /// 表示.
    /// </summary>
    private void OnEnable()
    {
        // The layout name picks the marquee text; OnEnterPortal applies the same name test to
        // choose the root frame.
        if (m_layout.lwfName == "Option") MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Option));
        else MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.TakeOver));
    }

    /// <summary>
    /// BGMの音量を復帰.
    /// </summary>
    private void OnDisable()
    {
        // Puts the live volumes back to the saved values, undoing any unsaved preview from
        // dragging. SetMode disables the component whenever it leaves Portal, so this also runs on
        // each of those mode changes.
        if (m_soundMgr != null) {
            m_soundMgr.Bgm.Volume = Work.option.bgmVolume;
            m_soundMgr.Se.Volume = Work.option.seVolume;
        }
        // MovePercentRatio does nothing until the handle has been grabbed at least once. After
        // that it moves the handle back to the saved value.
        m_bgm.MovePercentRatio(Work.option.bgmVolume);
        m_se.MovePercentRatio(Work.option.seVolume);
    }

    /// <summary>
    /// 更新処理.
    /// </summary>
    private void Update()
    {
        // The screen point is converted to world space and made relative to the layout. SetX then
        // converts it into the handle's parent space.
        if (InputEvent.IsTouch) {
            Vector3 pos = UICamera.instance.ScreenToWorldPoint(InputEvent.mousePosition);
            pos -= m_layout.transform.position;
            // BGM volume follows the drag every frame. SE is applied and sampled only in the
            // release branch below, so the sample sound plays once per drag.
            if (m_bgm.IsGrab()) {
                m_bgm.SetX(pos.x);
                if (m_soundMgr != null) {
                    m_soundMgr.Bgm.Volume = m_bgm.percentRatio;
                }
            }
            if (m_se.IsGrab()) {
                m_se.SetX(pos.x);
            }
        } else {
            // Runs on the first frame without touch, if the button's release handler has not
            // already freed the slider; both sliders are freed afterwards either way.
            if (m_se.IsGrab() && m_soundMgr != null) {
                m_soundMgr.Se.Volume = m_se.percentRatio;
                m_soundMgr.Se.PlayWithName(m_sampleSeLabel);
            }
            m_bgm.Free();
            m_se.Free();
        }
    }

    /// <summary>
    /// 終了処理.
    /// </summary>
    private void OnDestroy()
    {
        // Loads StartUp even when the object is destroyed without Back having run after a
        // successful take-over.
        if (m_isTakeOver) {
            SceneManager.Load("StartUp");
            m_isTakeOver = false;
        }
    }

    /// <summary>
    /// 設定の保存.
    /// </summary>
    private void Save()
    {
        // Only the registered instance writes Work.option and calls Work.option.Save, then clears
        // s_instance. Back runs in every case.
        if (s_instance == this) {
            Work.option.bgmVolume = m_bgm.percentRatio;
            Work.option.seVolume = m_se.percentRatio;
            Work.option.graphicLevel = m_graph;
            Work.option.Save();
            s_instance = null;
        }

        Back();
    }

    /// <summary>
    /// 画質を設定する.
    /// </summary>
    /// <param name="level"></param>
    private void SetDrawLevel(int level)
    {
        // m_graph holds the parameter value returned by DRAW_LEVEL.GetDrawLevelParam, and Save
        // stores that same value in graphicLevel.
        m_graph = level;
        m_layout.GotoAndPlayMovie("drawing_level01", m_graph == DRAW_LEVEL.GetDrawLevelParam(DrawLevel.LOW) ? "on" : "off");
        m_layout.GotoAndPlayMovie("drawing_level02", m_graph == DRAW_LEVEL.GetDrawLevelParam(DrawLevel.MIDDLE) ? "on" : "off");
        m_layout.GotoAndPlayMovie("drawing_level03", m_graph == DRAW_LEVEL.GetDrawLevelParam(DrawLevel.HIGH) ? "on" : "off");
        m_layout.GotoAndPlayMovie("drawing_level04", m_graph == DRAW_LEVEL.GetDrawLevelParam(DrawLevel.MAX) ? "on" : "off");
    }

    /// <summary>
    /// モードを変更する.
    /// </summary>
    /// <param name="mode">遷移先.</param>
    private void SetMode(Mode mode)
    {
        // Only Portal, Inherit and TakeOver have exit hooks; leaving Unknown or a result mode runs
        // nothing.
        switch (m_mode) {
        case Mode.Portal:
            OnExitPortal();
            break;
        case Mode.Inherit:
            OnExitInherit();
            break;
        case Mode.TakeOver:
            OnExitTakeOver();
            break;
        }

        m_mode = mode;
        switch (mode) {
        case Mode.Portal:
            OnEnterPortal();
            break;
        case Mode.Inherit:
            OnEnterInherit();
            break;
        case Mode.TakeOver:
            OnEnterTakeOver();
            break;
        case Mode.InheritResult:
            OnEnterInheritResult();
            break;
        case Mode.TakeOverResult:
            OnEnterTakeOverResult();
            break;
        }

        // Set after the enter hook, so OnDisable restores the volumes each time Portal is left,
        // and OnEnable shows the marquee again on return.
        enabled = m_mode == Mode.Portal;
    }

    /// <summary>
    /// 決定.
    /// </summary>
    private void Decide()
    {
        // The cast of a Unity object is false once the object is null or destroyed. Decide is
        // therefore blocked only while the last error popup still exists.
        if ((bool)m_lock) {
            return;
        }

        switch (m_mode) {
        case Mode.Portal:
            // In Portal, the decide button opens the take-over input screen.
            SetMode(Mode.TakeOver);
            break;
        case Mode.Inherit:
            // Sends only when both fields are filled and equal; otherwise CheckPassword has
            // already shown a popup.
            if (CheckPassword()) {
                ApiCommand.SetPassword(gameObject, m_password, RecvInherit);
            }
            break;
        case Mode.TakeOver:
            // m_playerID is sent in the hyphenated form produced by FormatSerialCode.
            ApiCommand.Transit(gameObject, m_playerID, m_password, RecvTakeOver);
            break;
        case Mode.InheritResult:
        case Mode.TakeOverResult:
            Back();
            break;
        }
    }

    /// <summary>
    /// 戻る.
    /// </summary>
    public void Back()
    {
        // Once Work.Import has loaded another player's data, every back action restarts from
        // StartUp instead of returning to Portal.
        if (m_isTakeOver) {
            SceneManager.Load("StartUp");
            m_isTakeOver = false;
            return;
        }

        switch (m_mode) {
        case Mode.Portal:
            // Leaving from Portal closes the screen; from any other mode, Back returns to Portal.
            TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);
            Destroy(gameObject);
            break;
        default:
            SetMode(Mode.Portal);
            break;
        }
    }

    #region ポータル

    /// <summary>
    /// ポータルモードに入る処理.
    /// </summary>
    private void OnEnterPortal()
    {
        if (m_layout.lwfName == "Option") {
            m_layout.GotoAndPlayMovie("_root", "option_setting");
        }
        else {
            m_layout.GotoAndPlayMovie("_root", "date_setting");
        }

        m_layout.UpdateLWF(0.0f, int.MinValue, int.MinValue, false, false);
        m_layout.SetText("txt_setting_user_id", Work.userData.playerID.ToString());
    }

    /// <summary>
    /// ポータルモードから出る処理.
    /// </summary>
    private void OnExitPortal()
    {
        // Drops any grab in progress so a drag cannot carry over when Portal is entered again.
        m_bgm.Free();
        m_se.Free();
    }

    #endregion ポータル

    #region 引き継ぐ

    /// <summary>
    /// 引き継ぐモードに入る処理.
    /// </summary>
    private void OnEnterInherit()
    {
        // Both fields are cleared on each entry, so an earlier attempt is neither shown nor
        // resent.
        m_password = string.Empty;
        m_passwordCheck = string.Empty;

        m_layout.GotoAndPlayMovie("_root", "inheriting");

        m_layout.SetText("txt_user_id", Work.userData.playerID.ToString());
        m_layout.SetText("txt_password", m_password);
        m_layout.SetText("txt_password_reenter", m_passwordCheck);
    }

    /// <summary>
    /// 引き継ぐモードから出る処理.
    /// </summary>
    private void OnExitInherit()
    {
    }

    /// <summary>
    /// パスワードチェック.
    /// </summary>
    private bool CheckPassword()
    {
        // The empty test comes first, so two empty strings, though equal, get the empty error.
        // Each popup is kept in m_lock, which blocks Decide until it closes.
        bool isNotEmpty = !string.IsNullOrEmpty(m_password) && !string.IsNullOrEmpty(m_passwordCheck);
        bool isSame = m_password.Equals(m_passwordCheck);
        if (!isNotEmpty) {
            m_lock = MessagePopup.Check(Lang.Get(Lang.Option.ErrorEmptyString), null, Lang.Get(Lang.Option.SetPasswordTitle), false, true);
        } else if (!isSame) {
            m_lock = MessagePopup.Check(Lang.Get(Lang.Option.ErrorCheckPassword), null, Lang.Get(Lang.Option.SetPasswordTitle), false, true);
        }

        return isNotEmpty && isSame;
    }

    #endregion 引き継ぐ

    #region 引き継ぎ

    /// <summary>
    /// 引き継ぎモードに入る処理.
    /// </summary>
    private void OnEnterTakeOver()
    {
        // Clears the credentials on each entry so the fields start blank.
        m_playerID = string.Empty;
        m_password = string.Empty;

        m_layout.GotoAndPlayMovie("_root", "take_over");

        m_layout.SetText("txt_user_id", m_playerID);
        m_layout.SetText("txt_password", m_password);
    }

    /// <summary>
    /// 引き継ぎモードから出る処理.
    /// </summary>
    private void OnExitTakeOver()
    {
    }

    #endregion 引き継ぎ

    #region 引き継ぐ結果

    /// <summary>
    /// 引き継ぐ結果モードに入る処理.
    /// </summary>
    private void OnEnterInheritResult()
    {
        // Shows the password that was just registered. It stays in m_password until Inherit is
        // entered again.
        m_layout.GotoAndPlayMovie("_root", "complet");

        m_layout.SetText("txt_user_id", Work.userData.playerID.ToString());
        m_layout.SetText("txt_password", m_password);
    }

    #endregion 引き継ぐ結果

    #region 引き継ぎ結果

    /// <summary>
    /// 引き継ぎ結果モードに入る処理.
    /// </summary>
    private void OnEnterTakeOverResult()
    {
        // Clears the credentials once the take-over has succeeded. m_isTakeOver is already set, so
        // leaving this screen loads StartUp.
        m_playerID = string.Empty;
        m_password = string.Empty;
        m_passwordCheck = string.Empty;

        m_layout.GotoAndPlayMovie("_root", "take_over_end");
    }

    #endregion 引き継ぎ結果

    #region レスポンス

    /// <summary>
    /// 引き継ぐコマンドからのレスポンス受信.
    /// </summary>
    /// <param name="result"></param>
    /// <param name="error"></param>
    private void RecvInherit(CommandResult result, CommandError error)
    {
        // A transport error leaves the mode unchanged.
        if (error != null) {
            return;
        }

        // A null result from the check means success; any other value is an error popup, which
        // then blocks Decide.
        m_lock = Utility.CheckSetPasswardError(result, error);
        if (m_lock == null) {
            SetMode(Mode.InheritResult);
        }
    }

    /// <summary>
    /// 引き継ぎコマンドからのレスポンス受信.
    /// </summary>
    /// <param name="result"></param>
    /// <param name="error"></param>
    private void RecvTakeOver(CommandResult result, CommandError error)
    {
        if (error != null) {
            return;
        }

        m_lock = Utility.CheckTakeOverError(result, error);
        if (m_lock == null) {
            // Imports the received data before setting the flag that forces the StartUp reload.
            Work.Import(result);
            m_isTakeOver = true;
            SetMode(Mode.TakeOverResult);
        }
    }

    #endregion レスポンス

    #region キーボード

    /// <summary>
    /// ユーザIDを入力する.
    /// </summary>
    private void InputUserID()
    {
        // The callback normalizes the typed text. For example, "123-456-78901" becomes
        // "12345678901", is cut to nine characters "123456789", and is shown as "123-456-789".
        m_keyboard.Open(m_playerID, (string txt) =>
        {
            m_playerID = txt;
            // 加工する.
            txt = txt.Replace("-", string.Empty);
            if (txt.Length > ID_LEN) {
                txt = txt.Substring(0, ID_LEN);
            }
            txt = FormatSerialCode(txt);
            m_playerID = txt;
            m_layout.SetText("txt_user_id", m_playerID);
        });
    }

    /// <summary>
    /// パスワードを入力する.
    /// </summary>
    private void InputPassword()
    {
        m_keyboard.Open(m_password, (string txt) =>
        {
            m_password = txt;
            m_layout.SetText("txt_password", m_password);
        });
    }

    /// <summary>
    /// パスワード(確認用)を入力する.
    /// </summary>
    private void InputPasswordCheck()
    {
        m_keyboard.Open(m_passwordCheck, (string txt) =>
        {
            m_passwordCheck = txt;
            m_layout.SetText("txt_password_reenter", m_passwordCheck);
        });
    }

    /// <summary>
    /// シリアルコードのフォーマット.
    /// </summary>
    private string FormatSerialCode(string serial)
    {
        // Builds groups of ID_SENTENCE_LEN characters joined by hyphens, with no trailing hyphen.
        // "12345" gives "123-45", "123456" gives "123-456", and an empty string gives an empty
        // result. The ID_LEN branch stops at ID_LEN characters when the input is longer, so ten
        // characters give "123-456-789".
        int startIndex = 0;
        string formatSerial = string.Empty;
        while (true) {
            int length = ID_SENTENCE_LEN;
            if (startIndex + length >= serial.Length) {
                length = serial.Length - startIndex;
                formatSerial += serial.Substring(startIndex, length);
                break;
            }
            if (startIndex + length >= ID_LEN) {
                length = ID_LEN - startIndex;
                formatSerial += serial.Substring(startIndex, length);
                break;
            }
            formatSerial += serial.Substring(startIndex, length);
            formatSerial += "-";
            startIndex += length;
        }

        return formatSerial;
    }

    #endregion キーボード

    /// <summary>
    /// 画面の種類.
    /// </summary>
    private enum Mode
    {
        /// <summary>
        /// Used only as the starting state; no caller passes it to SetMode.
        /// </summary>
        Unknown,
        Portal,
        Inherit,
        TakeOver,
        InheritResult,
        TakeOverResult,
    }

    /// <summary>
    /// 入力中の文字.
    /// </summary>
    private enum InputID
    {
        UserID,
        Password,
        Password2,
    }

    /// <summary>
    /// スライダー表現.
    /// </summary>
    private class Slider
    {
        /// <summary>
        /// スライダームービー.
        /// </summary>
        private LWF.Movie m_slider = null;

        /// <summary>
        /// スライダーのコピー.
        /// </summary>
        private LWF.Movie m_sliderCopy = null;

        /// <summary>
        /// 最小座標.
        /// </summary>
        private float m_min = 0.0f;

        /// <summary>
        /// スライダー長さ.
        /// </summary>
        private float m_length = 0.0f;

        /// <summary>
        /// スライダーの値.
        /// </summary>
        private float m_ratio = 0.0f;

        /// <summary>
        /// スライダーの値.
        /// </summary>
        public float ratio
        {
            get { return m_ratio; }
            set
            {
                // Clamps to 0–1. The handle moves only while it is grabbed, because m_slider is
                // non-null only then.
                m_ratio = Mathf.Clamp01(value);
                if (m_slider != null) {
                    m_slider.x = m_min + m_length * m_ratio;
                }
            }
        }

        /// <summary>
        /// スライダーの値をパーセント表記に変換.
        /// </summary>
        public int percentRatio
        {
            // Rounds to the nearest percent, so 0.456 reads as 46. Writing 150 gives 1.5, which
            // the ratio setter clamps to 1.
            get { return Mathf.RoundToInt(ratio * 100.0f); }
            set { ratio = value / 100.0f; }
        }

        /// <summary>
        /// スライダーを話した状態で位置を移動する.
        /// </summary>
        /// <param name="r">位置.</param>
        public void MovePercentRatio(int r)
        {
            // m_sliderCopy is set on the first grab and is never cleared by Free, so it still
            // points at the handle after release.
            if (m_sliderCopy == null) {
                return;
            }

            percentRatio = r;
            // Uses m_ratio after percentRatio has clamped it, so the handle stays on the track.
            float x = m_min + m_length * m_ratio;

            m_sliderCopy.x = x;
        }

        /// <summary>
        /// コネクト.
        /// </summary>
        /// <param name="layout">レイアウト.</param>
        /// <param name="hitName">ヒットオブジェクト名.</param>
        /// <param name="length">長さ.</param>
        public void Connect(LWFObjectEx layout, string hitName, float length)
        {
            m_length = length;
            // Fills only the load, grab and release slots of the button event handler.
            layout.AddButtonEventHandler(hitName, OnLoad, null, null, null, null, OnGrab, OnRelease, null, null, null, null);
        }

        /// <summary>
        /// スライダーを持っているかどうか.
        /// </summary>
        public bool IsGrab()
        {
            return m_slider != null;
        }

        /// <summary>
        /// スライダーをつかむ.
        /// </summary>
        public void SetX(float x)
        {
            // The layout-relative x goes into the handle's parent space and is clamped to the
            // track before the ratio is derived. With m_min -50 and length 100, a local x of 0
            // gives ratio 0.5. It must be called only while grabbed, as Update does after IsGrab.
            LWF.Point localPkt = m_slider.parent.GlobalToLocal(new LWF.Point(x, 0));
            m_slider.x = Mathf.Clamp(localPkt.x, m_min, m_min + m_length);
            m_ratio = (m_slider.x - m_min) / m_length;
        }

        /// <summary>
        /// つかんでいない状態にする.
        /// </summary>
        public void Free()
        {
            m_slider = null;
        }

        /// <summary>
        /// ロード時処理.
        /// </summary>
        /// <param name="btn"></param>
        private void OnLoad(LWF.Button btn)
        {
            // Treats the handle's authored x as the track centre. With centre 10 and length 200,
            // m_min is -90, and a ratio of 0.75 set in Start places the handle at 60.
            m_min = btn.parent.x - m_length * 0.5f;
            btn.parent.x = m_min + m_length * m_ratio;
        }

        /// <summary>
        /// つかみ処理.
        /// </summary>
        /// <param name="btn">ボタン.</param>
        private void OnGrab(LWF.Button btn)
        {
            // Grabbing makes IsGrab true and records the handle for later use by MovePercentRatio.
            m_slider = btn.parent;
            m_sliderCopy = m_slider;
        }

        /// <summary>
        /// 離し処理.
        /// </summary>
        /// <param name="btn">ボタン.</param>
        private void OnRelease(LWF.Button btn)
        {
            Free();
        }
    }
}
