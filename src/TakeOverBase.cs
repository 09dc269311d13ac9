/*
 * Drives an account hand-over screen with three pages: a portal, a page that registers a password
 * on the current account, and a page that takes another account's ID and password. SetMode changes
 * page by running the old page's exit hook and the new page's enter hook. Decide checks the
 * current page's input and sends the matching request, whose callback opens a result page. m_lock
 * holds the pending request or error popup and blocks Decide while it is live. After a successful
 * transfer, Back reloads the StartUp scene instead of changing page.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class TakeOverBase : MonoBehaviour {

	protected enum Mode {
		Unknown		= 0,
		Portal,
		Inherit,
		TakeOver,
		InheritResult,
		TakeOverResult,
	}

	protected enum InputID {
		UserID,
		Password,
		Password2,
	}

	/// <summary>
	/// Digits a player ID must have once dashes are removed; longer keyboard input is cut to this
	/// length.
	/// </summary>
	protected const int ID_LEN = 9;
	protected const int ID_SENTENCE_LEN = 3;

	[SerializeField]
	protected LWFObjectEx m_layout = null;
	[SerializeField]
	protected Keyboard m_keyboard = null;

	/// <summary>
	/// Starts as Unknown, so the first SetMode runs no exit hook.
	/// </summary>
	protected Mode m_mode;
	protected string m_playerID;
	protected string m_password;
	protected string m_passwordCheck;
	/// <summary>
	/// Decide uses Unity's object truth test on this, so a null or destroyed lock no longer blocks
	/// input.
	/// </summary>
	protected Object m_lock = null;
	protected bool m_isTakeOver = false;

	protected void SetMode(Mode mode) {
		switch(m_mode) {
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
		switch(mode) {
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
		// Only the portal page leaves this component enabled; every other mode disables it.
		enabled = (m_mode == Mode.Portal);
	}

	protected void Decide() {
		// Ignores the press while a request or popup from an earlier press is still live.
		if(m_lock) {
			return;
		}
		switch(m_mode) {
		case Mode.Portal:
			SetMode(Mode.TakeOver);
			break;
		case Mode.Inherit:
			if(CheckPassword()) {
				m_lock = ApiCommand.SetPassword(gameObject, m_password, RecvInherit);
				LoadingIcon.Add(m_lock);
			}
			break;
		case Mode.TakeOver:
			if(CheckID()) {
				m_lock = ApiCommand.Transit(gameObject, m_playerID, m_password, RecvTakeOver);
				LoadingIcon.Add(m_lock);
			}
			break;
		case Mode.InheritResult:
		case Mode.TakeOverResult:
			Back();
			break;
		}
	}

	virtual public void Back() {
		if(m_isTakeOver) {
			SceneManager.Load("StartUp");
			m_isTakeOver = false;
		} else {
			switch(m_mode) {
			case Mode.Portal:
				// Leaving from the portal closes the whole screen; from any other page Back
				// returns to the portal.
				TransitionManager.Inst.InitLeaveTransition(gameObject);
				Object.Destroy(gameObject);
				break;
			default:
				SetMode(Mode.Portal);
				break;
			}
		}
	}

	//!< 引き継ぎ入力
	private void OnEnterPortal() {
		m_layout.GotoAndPlayMovie("_root", "date_setting");
		m_layout.UpdateLWF();

		m_layout.SetText("txt_setting_user_id", Work.userData.playerID.ToString());
	}

	private void OnExitPortal() {
	}

	//!< パスワード登録
	private void OnEnterInherit() {
		// Both entries are cleared on each entry, so an earlier attempt never pre-fills the form.
		m_password = string.Empty;
		m_passwordCheck = string.Empty;
		m_layout.GotoAndPlayMovie("_root", "inheriting");
		m_layout.SetText("txt_user_id", Work.userData.playerID.ToString());
		m_layout.SetText("txt_password", m_password);
		m_layout.SetText("txt_password_reenter", m_passwordCheck);
	}

	private void OnExitInherit() {
	}

	private bool CheckID() {
		string error = string.Empty;
		if(string.IsNullOrEmpty(m_playerID)) {
			error = Lang.Get(Lang.Option.ErrorEmptyID);
		} else if(m_playerID.Replace("-", string.Empty).Length < ID_LEN || !Regex.IsMatch(m_playerID.Replace("-", string.Empty), @"^[0-9]+$")) {
			error = Lang.Get(Lang.Option.ErrorWrongID);
		} else if(string.IsNullOrEmpty(m_password)) {
			error = Lang.Get(Lang.Option.ErrorEmptyString);
		}

		bool hasError = !string.IsNullOrEmpty(error);
		if(hasError) {
			// The layout is hidden while the error popup is up, and the popup's close callback
			// shows it again.
			m_layout.gameObject.SetActive(false);
			MessagePopup.Check(error, ()=>{
				m_layout.gameObject.SetActive(true);
				}, Lang.Get(Lang.Option.TakeOverTitle));
		}
		return !hasError;
	}

	private bool CheckPassword() {
		string error = string.Empty;
		if(string.IsNullOrEmpty(m_password) || string.IsNullOrEmpty(m_passwordCheck)) {
			error = Lang.Get(Lang.Option.ErrorEmptyString);
		} else if(!m_password.Equals(m_passwordCheck)) {
			error = Lang.Get(Lang.Option.ErrorCheckPassword);
		}
		else if(!Regex.IsMatch(m_password, @"^[a-zA-Z0-9!-/:-@¥[-`{-~]+$")) {
			error = Lang.Get(Lang.Option.ErrorBadWordPassword);
		}

		bool hasError = !string.IsNullOrEmpty(error);
		if(hasError) {
			m_layout.gameObject.SetActive(false);
			// Keeping the popup in m_lock blocks Decide until the popup is gone.
			m_lock = MessagePopup.Check(error, ()=>{
				m_layout.gameObject.SetActive(true);
			}, Lang.Get(Lang.Option.SetPasswordTitle));
		}
		return !hasError;
	}

	//!< 引継前入力
	private void OnEnterTakeOver() {
		m_playerID = string.Empty;
		m_password = string.Empty;

		m_layout.GotoAndPlayMovie("_root", "take_over");
		m_layout.SetText("txt_user_id", m_playerID);
		m_layout.SetText("txt_password", m_password);
	}

	private void OnExitTakeOver() {
	}

	//!< パスワード登録完了
	private void OnEnterInheritResult() {
		m_layout.GotoAndPlayMovie("_root", "complet");
		m_layout.SetText("txt_user_id", Work.userData.playerID.ToString());
		m_layout.SetText("txt_password", m_password);
	}

	//!< アカウント引継完了
	private void OnEnterTakeOverResult() {
		m_playerID = string.Empty;
		m_password = string.Empty;
		m_passwordCheck = string.Empty;
		m_layout.GotoAndPlayMovie("_root", "take_over_end");
	}

	//!< パスワード設定受信
	private void RecvInherit(CommandResult result, CommandError error) {
		if(error != null)
			return;

		// The checker's return becomes the new lock; a non-null value means an error was found, so
		// the layout is hidden until the checker's callback shows it again.
		if(m_lock = Utility.CheckSetPasswardError(result, error, ()=>{
			m_layout.gameObject.SetActive(true);
		})) {
			m_layout.gameObject.SetActive(false);
			return;
		}

		SetMode(Mode.InheritResult);
	}

	//!< アカウント引継受信
	private void RecvTakeOver(CommandResult result, CommandError error) {
		if(error != null)
			return;

		if(m_lock = Utility.CheckTakeOverError(result, error, ()=>{
			m_layout.gameObject.SetActive(true);
		})) {
			m_layout.gameObject.SetActive(false);
			return;
		}

		Work.Import(result);
		m_isTakeOver = true;

		//!< チュートリアル終了
		UpdateTutorial(result);

		SetMode(Mode.TakeOverResult);
	}

	// io

	protected void InputUserID() {
		// The OK callback strips dashes, cuts the digits to ID_LEN and regroups them, so typing
		// 1234567890 gives 123-456-789.
		m_keyboard.Open(m_playerID, (txt)=>{	//!< OK
			m_playerID = txt;
			txt = txt.Replace("-", string.Empty);
			if(txt.Length > ID_LEN) {
				txt = txt.Substring(0, ID_LEN);
			}
			txt = FormatSerialCode(txt);
			m_playerID = txt;
			m_layout.SetText("txt_user_id", m_playerID);
		}, null);	//!< Cancel
	}

	protected void InputPassword() {
		m_keyboard.Open(m_password, (txt)=>{	//!< OK
			m_password = txt;
			m_layout.SetText("txt_password", m_password);
		}, null);	//!< Cancel
	}

	protected void InputPasswordCheck() {
		m_keyboard.Open(m_passwordCheck, (txt)=>{	//!< OK
			m_passwordCheck = txt;
			m_layout.SetText("txt_password_reenter", m_passwordCheck);
		}, null);	//!< Cancel
	}

	/// <summary>
	/// Adds a dash after each group of ID_SENTENCE_LEN characters and stops at the string's end or
	/// at ID_LEN characters. For "12345", index 0 adds "123-", then 3+3 reaches the length 5, so
	/// "45" is added, giving "123-45"; an empty string stays empty.
	/// </summary>
	private string FormatSerialCode(string serial) {
		int index = 0;
		string format = string.Empty;
		while(true) {
			int len = ID_SENTENCE_LEN;
			if(index + len >= serial.Length) {
				len = serial.Length - index;
				format += serial.Substring(index, len);
				break;
			} else if(index + len >= ID_LEN) {
				len = ID_LEN - index;
				format += serial.Substring(index, len);
				break;
			} else {
				format += serial.Substring(index, len);
				format += "-";
				index += len;
			}
		}
		return format;
	}

	/// <summary>
	/// Sets the step to INHERIT and, when tutorial_flag is present, ORs its values into one mask
	/// used as both start and end flags, so [1, 4] gives 5.
	/// </summary>
	private void UpdateTutorial(CommandResult result) {
		Work.tutorial.SetStep((int)TutorialFlag.STEP.INHERIT);
		//引き継ぎ完了時は全部完了にする
		int flag = 0;
		int[] finishFlag = result.GetIntArray("tutorial_flag");
		if(finishFlag != null) {
			foreach(int val in finishFlag) {
				flag = flag | val;
			}
			Work.tutorial.SetStartFlag(flag);
			Work.tutorial.SetEndFlag(flag);
		}
	}
}
