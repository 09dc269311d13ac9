/*
 * Collects a four-digit numeric passcode and passes it to the enter callback. Awake starts with an
 * empty code in the Input step, and Start loads the layout and wires three buttons. Tapping the
 * field opens a numeric keypad whose result either replaces the stored code or switches the
 * display to the error frame. OK with no code shows the error; otherwise the close callback is
 * dropped, the enter callback receives the code and the popup closes.
 */
using UnityEngine;

//--------------------------------------------------
/// <summary>
/// パスコードポップアップ
/// </summary>
public class UIBattlePassCodePopup : MonoBehaviour
{
    private enum Step
    {
        Input = 0,
        Error,
    }

    //--------------------------------------------------

    [SerializeField] private LWFObjectEx m_layout;            // ルームデフォルトレイアウト

    // 
    private bool m_destroyOnBack;
    private System.Action m_closeCallback;
    private System.Action<string> m_enterCallback;

    // 
    private UnityEngine.Object m_lock;

    /// <summary>
    /// Holds only a code that passed the keypad check; it stays empty until one does.
    /// </summary>
    private string m_passcode;
    private Step m_step;

    //--------------------------------------------------

    /// <summary>
    /// プレハブからポップアップを生成
    /// </summary>
    static public UIBattlePassCodePopup Create(
        GameObject prefab,
        System.Action<string> enterCallback = null, System.Action closeCallback = null)
    {
        UIBattlePassCodePopup popup = Utility.Instantiate<UIBattlePassCodePopup>(prefab);

        popup.m_enterCallback = enterCallback;
        popup.m_closeCallback = closeCallback;
        popup.m_destroyOnBack = true;

        return popup;
    }

    //--------------------------------------------------

    void Awake()
    {
        m_passcode = string.Empty;
        // Set in Awake so the values exist before Start's first Refresh.
        m_step = Step.Input;
    }

    void Start()
    {
        m_layout.Load(m_layout.lwfName);

        // Centres the layout on this object by moving it back by half its width and height.
        m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
        m_layout.AddButtonReleaseHandler("in_hit_btn_ok", OnComplete);
        m_layout.AddButtonReleaseHandler("in_hit_btn_close", Back);
        m_layout.AddButtonReleaseHandler("in_hit_kyojin_password", OnEnterPasscode);

        m_layout.GotoAndPlayMovie("_root", "in");

        Refresh();
    }

    void OnDestroy()
    {
        // Reports closing when the popup is destroyed without Back having already done it.
        if (m_closeCallback != null)
        {
            m_closeCallback();
            m_closeCallback = null;
        }
    }

    private void Refresh()
    {
        m_layout.SetText("txt_kyojin_password", m_passcode);
        // The step alone picks the frame, while the text always shows the last accepted code.
        m_layout.GotoAndPlayMovie("kyojin_password_popup",
            m_step == Step.Error ? "password_error" : "password_input");
    }

    private void OnComplete()
    {
        // Pressing OK before a valid code was entered only switches to the error display.
        if (string.IsNullOrEmpty(m_passcode))
        {
            m_step = Step.Error;
            Refresh();
            return;
        }

        // Cleared so Back does not report a cancel after a successful entry.
        m_closeCallback = null;

        if (m_enterCallback != null)
        {
            m_enterCallback(m_passcode);
            m_enterCallback = null;
        }

        Back();
    }

    private void OnStepEnd(LWF.Movie movie, LWF.Button button)
    {
        // Closes exactly as the close button does.
        Back();
    }

    /// <summary>
    /// パスコード入力画面を開く
    /// </summary>
    private void OnEnterPasscode()
    {
        // While the keypad's returned object is held, further taps on the field are ignored.
        if (m_lock != null)
        {
            return;
        }

        // Opening the keypad clears any earlier error display.
        m_step = Step.Input;
        Refresh();

        m_lock = Keyboard.OpenNumPad(gameObject, m_passcode, delegate (string txt)
        {
            int ret;
            // Text must parse as an integer, be exactly four characters and be non-negative.
            // "0123" is kept as text with its leading zero, while "123" and "-123" fail. A failure
            // keeps the previous code.
            if (!int.TryParse(txt, out ret) || txt.Length != 4 || ret < 0)
            {
                m_step = Step.Error;
            }
            else
            {
                m_passcode = txt;
            }
            Refresh();
        });
    }

    public void Back()
    {
        if (m_closeCallback != null)
        {
            m_closeCallback();
            m_closeCallback = null;
        }

        // Created popups are destroyed, which also runs OnDestroy; a scene-placed popup is only
        // hidden.
        if (m_destroyOnBack)
        {
            Object.Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
