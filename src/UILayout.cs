/*
 * Exposes named elements of an LWF layout as small serializable helpers for numbers and text, and
 * defines button events that a UIParts component binds to hit areas. The number helpers cache the
 * last value they wrote and skip the layout call when nothing changed, while UIString reads the
 * layout's text back to compare. UIParts loads its layout in Start, then registers its close
 * button and each serialized event. On a button release it runs the event's Do only while no lock
 * object is held. The object returned becomes the new lock, and events whose IsDestroy is true
 * remove the part afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

#region 数字表示

/// <summary>
/// 数字処理
/// </summary>
[System.Serializable]
public class LWFNumber
{
    /** [インスタンス名] */
    [SerializeField]
    string m_instanceName;

    /** [最大値] */
    [SerializeField]
    int m_digitMax;

    /** LWFレイアウト */
    LWFObjectEx m_layout;

    /** 数字 */
    int m_num;

    /**
     * 初期化
     */
    public void Init(LWFObjectEx layout)
    {
        // 最大数計算
        int max = 1;
        // Replaces the serialized digit count with the largest value it can show: 3 digits gives
        // 10^3 - 1 = 999, and 0 digits gives 0, which num reads as no limit.
        for (int i = 0; i < m_digitMax; ++i)
        {
            max = max * 10;
        }
        m_digitMax = max - 1;

        m_layout = layout;

        // -1 forces the first assignment to num to reach the layout.
        m_num = -1;
    }

    /** 数字を取得/設定です */
    public int num { get { return m_num; } set { if (m_num != value) { m_num = value; if (m_digitMax != 0) { m_layout.SetNumberMovie(m_instanceName, Mathf.Clamp(m_num, 0, m_digitMax), false); } else { m_layout.SetNumberMovie(m_instanceName, m_num, false); } } } }

    /** ラベルを設定です */
    public string label { set { m_layout.GotoAndPlayMovie(m_instanceName, value, false); m_num = -1; } }
}

#endregion

#region 文字列数値表示

/// <summary>
/// 文字列数値
/// </summary>
[Serializable]
public class UINumString {

    /** インスタンス名 */
    [SerializeField]
    string m_instanceName;

    /** LWFレイアウト */
    LWFObjectEx m_layout;

    /** 数字 */
    int m_num;

    /** 最大数字 */
    int m_max;

    #region pablic methods

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(LWFObjectEx layout) {
        m_layout = layout;
        // Starts blank, and -1 makes the first num assignment write.
        m_layout.SetText(m_instanceName, string.Empty);
        m_num = -1;
    }

    /// <summary>
    /// 数値を取得/設定します
    /// </summary>
    public int num {
        get { return m_num; }
        set {
            // Only the bare number is written here; m_max keeps the last value passed to Set.
            if(m_num != value) {
                m_num = value;
                m_layout.SetText(m_instanceName, m_num.ToString());
            }
        }
    }

    /// <summary>
    /// 最大数値を取得します
    /// </summary>
    public int max {
        get { return m_max; }
    }

    /// <summary>
    /// 数字の変更
    /// </summary>
    public void Set(int value, int max) {
        // Writes "value/max", e.g. "3/10", when either part changed, and records both.
        if (m_num != value || m_max != max) {
            m_num = value;
            m_max = max;
            m_layout.SetText(m_instanceName, string.Format("{0}/{1}", value, max));
        }
    }

    #endregion
}

#endregion

#region 文字列表示

/// <summary>
/// 文字列
/// </summary>
[System.Serializable]
public class UIString
{
	/** インスタンス名 */
	[SerializeField]
	string m_instanceName;

	/** LWFレイアウト */
	LWFObjectEx m_layout;

	/** リッチテキストを指定 */
	bool m_richText;

	/**
	 * 初期化
	 */
	public void Init(LWFObjectEx layout, bool richText = true)
	{
		m_layout = layout;
		m_richText = richText;
		// Clears the field in the same rich text mode that later writes use.
		m_layout.SetText(m_instanceName, string.Empty, m_richText);
	}

	/** 文字列を取得/設定です */
	public string text { get { return m_layout.GetText(m_instanceName); } set { if (text != value) { m_layout.SetText(m_instanceName, value, m_richText); } } }
}

#endregion

#region イベント

/// <summary>
/// イベント
/// </summary>
public abstract class UIEvent
{
	/// <summary>ボタンヒット名</summary>
	[SerializeField]
	private string m_hitName;

	/// <summary>実行時に呼び出される処理</summary>
	public abstract UnityEngine.Object Do();

	/// <summary>イベントを持つオブジェクト</summary>
	public GameObject gameObject { get; set; }

	/// <summary>
	/// リリース時に対象GameObjectが破棄される
	/// </summary>
	public virtual bool IsDestroy() {
		return false;
	}

	/// <summary>
	/// ヒット名の取得
	/// </summary>
	public string hitName { get { return m_hitName; } }
}

/// <summary>
/// インスタンス生成イベント
/// </summary>
[System.Serializable]
public class UIEvInstantiate : UIEvent
{
	/// <summary>インスタンス化するプレハブ</summary>
	[SerializeField]
	private GameObject m_prefab;

	/// <summary>パラメーター</summary>
	[SerializeField]
	private string m_parameter;

	/// <summary>演出有り</summary>
	[SerializeField]
	private bool m_transition;

	/// <summary>生成したら自分を破棄する</summary>
	[SerializeField]
	private bool m_suicide;

	/// <summary>生成したら自分のないをロックしない</summary>
	[SerializeField]
	private bool m_noLock;

	/// <summary>
	/// 実行
	/// </summary>
	public override UnityEngine.Object Do() {
		// A missing prefab shows a message popup; UIParts keeps whatever Do returns as its lock,
		// so the popup blocks other events until it is destroyed.
		if (m_prefab == null) {
			return MessagePopup.Check(Lang.Get(Lang.System.Making));
		}

		// With a transition the prefab is created later in the blur callback, and with m_noLock it
		// is created at once; neither returns it, so no lock is taken. Otherwise the new object
		// becomes the lock.
		if (m_transition) {
			ScreenTransitionBlur.Start(() => {
				Instantiate();
			});
			return null;
		} else if (m_noLock) {
			Instantiate();
			return null;
		} else {
			return Instantiate();
		}
	}

	/// <summary>プレハブをインスタンス化</summary>
	private GameObject Instantiate() {
		GameObject go = Object.Instantiate(m_prefab) as GameObject;
		// An optional string is handed to the new object through SendMessage on SetParameter.
		if (!string.IsNullOrEmpty(m_parameter)) {
			go.SendMessage("SetParameter", m_parameter);
		}
		return go;
	}

	/// <summary>
	/// Suicideフラグによる破棄
	/// </summary>
	public override bool IsDestroy() {
		return m_suicide;
	}
}

/// <summary>
/// シーン読み込みイベント
/// </summary>
[System.Serializable]
public class UIEvLoadScene : UIEvent
{
	/// <summary>シーン名</summary>
	[SerializeField]
	private string m_sceneName;

	/// <summary>
	/// 実行
	/// </summary>
	public override UnityEngine.Object Do() {
		if (string.IsNullOrEmpty(m_sceneName)) {
			return MessagePopup.Check(Lang.Get(Lang.System.Making));
		}

		// The leave transition is prepared only when moving to another scene; reloading the
		// current one loads directly.
		if (SceneManager.currentSceneName != m_sceneName) {
			TransitionManager.Inst.InitLeaveTransition(SceneManager.sceneObject, true);
		}

		SceneManager.Load(m_sceneName);
		return null;
	}
}

/// <summary>
/// スリープイベント
/// </summary>
[System.Serializable]
public class UIEvWakeup : UIEvent
{
	/// <summary>起動するゲームオブジェクト</summary>
	[SerializeField]
	private GameObject m_target;

	public override UnityEngine.Object Do() {
		if (m_target == null) {
			return MessagePopup.Check(Lang.Get(Lang.System.Making));
		}
		m_target.SetActive(true);
		return null;
	}
}

/// <summary>
/// 関数実行イベント
/// </summary>
[System.Serializable]
public class UIEvFunc : UIEvent
{
	/// <summary>関数名</summary>
	[SerializeField]
	private string m_funcName;

	/// <summary>関数</summary>
	private delegate void Func(UIEvFunc arg);

#region 関数テーブル
	/// <summary>関数テーブル</summary>
	private static readonly Dictionary<string, Func> map = new Dictionary<string, Func> {
		{ "Suicide" , Suicide },
		{ "FriendSearch" , CreateFriendSearch },
	};

	/// <summary>
	/// 関数一覧取得
	/// </summary>
	public static string[] GetFuncTable() {
		// Lists the names that m_funcName can match.
		return map.Keys.Select(k => k).ToArray();
	}

	/// <summary>
	/// 自殺します
	/// </summary>
	private static void Suicide(UIEvFunc arg) {
		// gameObject was set by UIParts.AddEvent, so this destroys the whole part.
		Object.Destroy(arg.gameObject);
	}

	/// <summary>
	/// 友達検索(テスト関数)
	/// </summary>
	private static void CreateFriendSearch(UIEvFunc arg) {
		UIFriendSearch.Create();
	}
#endregion

	/// <summary>
	/// 実行
	/// </summary>
	public override UnityEngine.Object Do() {
		Func func;
		// Unknown names are ignored, and no lock is taken either way.
		if (map.TryGetValue(m_funcName, out func)) {
			func(this);
		}
		return null;
	}

	/// <summary>
	/// Suicideによる破棄
	/// </summary>
	public override bool IsDestroy() {
		// Each function event ends with the part destroying itself through UIParts.Suicide.
		return true;
	}
}
#endregion

#region パーツ
/// <summary>
/// UIパーツ
/// </summary>
public class UIParts : MonoBehaviour
{
	/// <summary>LWFオブジェクト</summary>
	[SerializeField]
	protected LWFObjectEx m_layout = null;

	/// <summary>ボディー名</summary>
	[SerializeField]
	protected string m_bodyName = null;

	/// <summary>ボディーラベル</summary>
	[SerializeField]
	protected string m_bodyLabel = null;

	/// <summary>クローズボタン名</summary>
	[SerializeField]
	protected string m_closeName = null;

	/// <summary>インスタンス生成イベント情報</summary>
	[SerializeField]
	private UIEvInstantiate[] m_evInstantiate = new UIEvInstantiate[0];

	/// <summary>シーン読み込みイベント情報</summary>
	[SerializeField]
	private UIEvLoadScene[] m_evScene = new UIEvLoadScene[0];

	/// <summary>関数実行イベント情報</summary>
	[SerializeField]
	private UIEvFunc[] m_evFunc = new UIEvFunc[0];

	/// <summary>ロック情報</summary>
	protected Object m_lock = null;

	#region Start
	/// <summary>
	/// Start
	/// </summary>
	protected virtual void Start() {
		// If the layout was already loaded, the body movie and close button are left alone; the
		// serialized events are registered either way.
		if (!m_layout.isLoaded) {
			m_layout.Load(m_layout.lwfName);

			if(!string.IsNullOrEmpty(m_bodyName)) {
				m_layout.GotoAndPlayMovie(m_bodyName, m_bodyLabel);
			}

			if (!string.IsNullOrEmpty(m_closeName)) {
				m_layout.AddButtonReleaseHandler(m_closeName, Close);
			}
		}
		foreach(var ev in m_evInstantiate) {
			AddEvent(ev);
		}
		foreach(var ev in m_evScene) {
			AddEvent(ev);
		}
		foreach(var ev in m_evFunc) {
			AddEvent(ev);
		}
	}
	#endregion

	#region event
	/// <summary>
	/// イベント登録
	/// </summary>
	/// <param name="ev">イベント情報</param>
	public void AddEvent(UIEvent ev) {
		// Binds the event to this part so its functions act on the right GameObject, then attaches
		// it to the button named by hitName.
		ev.gameObject = gameObject;
		m_layout.AddButtonReleaseHandler(ev.hitName, () => OnEvent(ev));
	}

	/// <summary>イベントが実行されたときの処理</summary>
	private void OnEvent(UIEvent ev) {
		// Unity's == treats a destroyed object as null, so a lock held by a window or popup ends
		// when that object is destroyed; until then presses are ignored.
		if (m_lock == null) {
			m_lock = ev.Do();
			if (ev.IsDestroy()) {
				Suicide();
			}
		}
	}

	/// <summary>
	/// ロックの設定
	/// </summary>
	public void SetLock(Object obj) {
		// Lets outside code block event handling, or release it with null.
		m_lock = obj;
	}
	
	/// <summary>
	/// ロックの確認
	/// </summary>
	public bool isLocked { get { return m_lock != null; } }
#endregion

	/// <summary>
	/// 再構成の為に一時的にオフにする
	/// </summary>
	public void Sleep() {
		// Deactivates rather than destroys, so the part can be turned back on later.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 自殺します
	/// </summary>
	public void Suicide() {
		Object.Destroy(gameObject);
	}

	/// <summary>
	/// 閉じます
	/// </summary>
	public void Close()
	{
		// Bound as the close button handler in Start.
		Object.Destroy(gameObject);
	}
}
#endregion
