/*
 * Persistent manager that times screen-leave transitions and advances ScreenTransition and
 * ScreenTransitionBlur each frame. Inst finds one in the scene or creates a tagged one that is
 * kept across loads.
 */
using UnityEngine;

/// <summary>
/// 画面遷移の管理. 画面を閉じるときの退場トランジションの時間を計り、その間 isTransition が true.
/// ScreenTransition / ScreenTransitionBlur の時間もここの Update で進める。
/// Inst はシーンに無ければ作られ、シーンをまたいで残る。
/// </summary>
public class TransitionManager : MonoBehaviour
{
	const float kLeaveTime = 0.2f;		// 退場トランジションの長さ(秒)

	static TransitionManager s_inst;

	float m_leaveTime;

	public static TransitionManager Inst
	{
		get {
			if (s_inst == null)
				s_inst = FindObjectOfType(typeof(TransitionManager)) as TransitionManager;
			if (s_inst == null) {
				var go = new GameObject("TransitionManager");
				go.tag = "DontDestroyOnLoad";	// SceneManager はこのタグの無いルートを消す
				DontDestroyOnLoad(go);
				s_inst = go.AddComponent<TransitionManager>();
			}
			return s_inst;
		}
	}

	/// シーン読み込み中などで新しい退場トランジションを始めない
	public bool isLock { get; set; }

	public bool isTransition { get { return m_leaveTime > 0f; } }

	/// <summary>
	/// target の退場トランジションを始める. 絵は描かないので、blur(ぼかしてから消す)の違いは無く時間だけを計る。
	/// </summary>
	public void InitLeaveTransition(GameObject target, bool blur = false)
	{
		if (isLock || target == null)
			return;
		// Each call resets the timer to 0.2s rather than adding to it, so overlapping leaves share
		// one window.
		m_leaveTime = kLeaveTime;
	}

	void Update()
	{
		if (m_leaveTime > 0f)
			m_leaveTime -= Time.deltaTime;
		// Fades advance here even when no leave transition runs, and the scaled deltaTime makes
		// them pause when Time.timeScale is zero.
		ScreenTransition.Update(Time.deltaTime);
		ScreenTransitionBlur.Update(Time.deltaTime);
	}
}
