using System;

/// <summary>
/// 画面を切り替える前のぼかしトランジション. Start から一定時間 isTransition が true で、
/// 終わったら渡された処理を呼ぶ。途中で Start されたら同じトランジションの終わりにまとめて呼ぶ。
/// 時間は TransitionManager が進める。
/// </summary>
public static class ScreenTransitionBlur
{
	const float kTime = 0.3f;

	static float s_time;
	static Action s_done;

	public static bool isTransition { get { return s_time > 0f; } }

	public static void Start(Action onDone)
	{
		var dummy = TransitionManager.Inst;		// 時間を進める役を用意する
		if (!isTransition)
			s_time = kTime;
		s_done += onDone;
	}

	internal static void Update(float dt)
	{
		if (!isTransition)
			return;
		s_time -= dt;
		if (s_time > 0f)
			return;
		var done = s_done;
		s_done = null;
		if (done != null)
			done();
	}
}
