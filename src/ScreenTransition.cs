/*
 * Full-screen fade state. Start records the current alpha as the origin, along with the target
 * alpha and the duration. Update, driven each frame by TransitionManager, lerps the alpha by
 * elapsed time over duration.
 */
using UnityEngine;

/// <summary>
/// 全画面のフェード(暗転). FadeOut で指定色に覆い、FadeIn で覆いを外す.
/// 時間は TransitionManager が進める。0秒ならその場で終わる。
/// </summary>
public static class ScreenTransition
{
	static Color s_color = Color.black;
	static float s_alpha;		// 覆いの濃さ 0:無し 1:全部
	static float s_from, s_to, s_time, s_elapsed;

	public static void BlackOut(float sec) { FadeOut(Color.black, sec); }
	public static void BlackIn(float sec) { FadeIn(Color.black, sec); }
	public static void FadeOut(Color color, float sec) { Start(color, 1f, sec); }
	public static void FadeIn(Color color, float sec) { Start(color, 0f, sec); }

	public static bool IsTransition()
	{
		return s_elapsed < s_time;
	}

	static void Start(Color color, float to, float sec)
	{
		// Touching Inst creates the TransitionManager if it is missing, so Update gets called.
		var dummy = TransitionManager.Inst;		// 時間を進める役を用意する
		s_color = color;
		s_from = s_alpha;
		s_to = to;
		s_time = Mathf.Max(sec, 0f);
		s_elapsed = 0f;
		// A zero or negative duration jumps straight to the target, and IsTransition is false at
		// once because 0 < 0 fails.
		if (s_time == 0f)
			s_alpha = to;
	}

	internal static void Update(float dt)
	{
		if (!IsTransition())
			return;
		s_elapsed += dt;
		// Starting from the current alpha lets a fade reverse midway: going from 0.4 toward 1 over
		// 2s gives 0.7 one second in.
		s_alpha = Mathf.Lerp(s_from, s_to, Mathf.Clamp01(s_elapsed / s_time));
	}
}
