using UnityEngine;
using System;

/// <summary>
/// 画面とUIの差異を吸収するクラス
/// </summary>
public static class UIScreen
{
	/// <summary>
	/// 有効なサイズや画面向きが変化した
	/// </summary>
	public static event Action viewportChanged;

	/// <summary>
	/// 回転することがあるか？
	/// </summary>
	static bool? s_autorotate;

	/// <summary>有効なサイズ</summary>
	static Vector2 s_size;

	/// <summary>画面全体が有効なビューポート</summary>
	static Rect s_viewport;

	/// <summary>
	/// 初期化
	/// </summary>
	static UIScreen()
	{
		// Forces the setter to run once, because s_autorotate starts out null.
		autorotate = false;
		Screen.autorotateToPortraitUpsideDown = true;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToLandscapeLeft = true;

		CalcViewport();
		// Makes sure the viewport is recalculated every time a rotation is reported.
		UIRotateNotice.AddCallback(CalcViewport);
	}

	/// <summary>
	/// ビューポートを再計算します
	/// </summary>
	private static void CalcViewport() {
		var landscape = isLandscape;

		// The configured size is portrait; in landscape its axes are swapped.
		s_size = landscape ? new Vector2(Config.ScreenSize.y, Config.ScreenSize.x) : Config.ScreenSize;
		s_viewport = new Rect(0, 0, 1, 1);
		float ratio1 = s_size.x / s_size.y;
		float ratio2 = (float)Screen.width / Screen.height; 
		// When aspect ratios differ by 0.01 or more, one axis is stretched to match the screen,
		// e.g. 640x1136 on a 0.75 screen becomes about 852 wide.
		if (Mathf.Abs(ratio1 - ratio2) >= 0.01f) {
			if (landscape) {
				if(ratio1 > ratio2) {
					s_size.y = s_size.x / ratio2;
				} else {
					s_size.x = s_size.y * ratio2;
				}
			} else {
				if(ratio1 > ratio2) {
					s_size.y = s_size.x / ratio2;
				} else {
					s_size.x = s_size.y * ratio2;
				}
			}
		}

		if(viewportChanged != null) {
			viewportChanged();
		}
	}
	/// <summary>
	/// Unity本体のScreen.orientationにそのまま接続したプロパティ
	/// </summary>
	public static ScreenOrientation orientation
	{
		get { return Screen.orientation; }
		set
		{
			if (value == ScreenOrientation.Unknown)
			{
				Debug.LogWarning("orientation set ScreenOrientation.Unknown");
				return;
			}
			// Unityは向きを変えてもautorotateを自動的に設定してくれない
			autorotate = value == ScreenOrientation.AutoRotation;
			// Set after autorotate, whose setter writes AutoRotation or Portrait.
			Screen.orientation = value;
		}
	}

	/// <summary>
	/// 画面が横向きか？
	/// </summary>
	public static bool isLandscape
	{
		get
		{
			ScreenOrientation orientation = UIScreen.orientation;
			return orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight;
		}
	}
	/// <summary>
	/// 回転することがあるか？
	/// </summary>
	public static bool autorotate
	{
		// Never null after the static constructor has run.
		get { return s_autorotate.Value; }
		set
		{
			// The null check makes the first assignment always apply, even when the value is
			// false.
			if (s_autorotate != value || s_autorotate == null)
			{
				s_autorotate = value;
				Screen.orientation = (value ? ScreenOrientation.AutoRotation : ScreenOrientation.Portrait);
			}
		}
	}

	/// <summary>
	/// 現在の向きにおける有効なサイズを得る
	/// </summary>
	/// <returns></returns>
	public static Vector2 size
	{
		get
		{
			return s_size;
		}
	}
	/// <summary>
	/// 現在の向きにおける有効な幅を得る
	/// </summary>
	/// <returns></returns>
	public static float width
	{
		get
		{
			return s_size.x;
		}
	}
	/// <summary>
	/// 現在の向きにおける有効な高さを得る
	/// </summary>
	/// <returns></returns>
	public static float height
	{
		get
		{
			return s_size.y;
		}
	}

	/// <summary>
	/// viewport with normalized mode (0,0) ~ (1,1)
	/// </summary>
	/// <returns></returns>
	public static Rect viewport
	{
		get { return s_viewport; }
	}

	/// <summary>
	/// 画面⇒UI
	/// </summary>
	public static float Screen2UI { get { return s_size.y / Screen.height; } }

	/// <summary>
	/// UI⇒画面
	/// </summary>
	public static float UI2Screen { get { return Screen.height / s_size.y; } }

	/// <summary>
	/// 差分
	/// </summary>
	public static Vector2 difference { get { return (s_size - Config.ScreenSize) * 0.5f; } }
}
