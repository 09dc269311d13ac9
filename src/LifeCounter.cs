/*
 * Pops a damage, recovery, or miss number at a position, with each digit animated as its own LWF
 * movie. In world mode it follows the stored 3D point through the battle camera each LateUpdate;
 * in UI mode it stays where it was placed. It destroys itself when the layout raises its "vanish"
 * event.
 */
using UnityEngine;

/// <summary>
/// ライフカウンター.
/// </summary>
public class LifeCounter : MonoBehaviour
{
	[SerializeField] private LWFObjectEx m_layout;

	private int m_number;
	private string m_instancePath;

	private Camera m_camera;
	private Vector3 m_position;
	private bool m_isUI;

	/// <summary>
	/// 生成.
	/// </summary>
	/// <param name="value">数値.</param>
	public static LifeCounter Create(int value, Vector3 position, bool isUI = false)
	{
		var resource = PrefabCache.Instantiate<LifeCounter>("UI/Prefabs/LifeCounter");
		resource.transform.parent = BattleBase.sceneRoot;

		resource.m_isUI = isUI;
		
		// ３D座標の場合、カメラ情報も適応
		if (resource.m_isUI)
		{
			resource.transform.localScale = Vector3.one;
		}
		else
		{
			// Only the world-mode counter gets a camera, and only that mode uses it in LateUpdate.
			resource.m_camera = BattleCamera.Instance.main_cam;
		}
		resource.m_position = position;

		Utility.SetXY(resource.transform, position);
		resource.Init(value);

		return resource;
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="number"></param>
	private void Init(int number)
	{
		// The sign only chooses the animation; the digits are drawn from the absolute value.
		m_number = Mathf.Abs(number);
		int digit = Utility.GetDigit(m_number); // このキャラクター表示は、桁で個別にアニメーションを再生する

		if (m_layout.isLoaded == false)
		{
			m_layout.Load(m_layout.lwfName, false);

			// ルートを中央に配置
			m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);

			// 子ムービーの寿命が終点に来たら破棄
			// 子ムービーを順次呼んでいこうと思ったが、展開毎にパスが変わるので、挙動を合わせるのが面倒だったので断念..
			m_layout.AddEventHandler("vanish", (m,b) =>
			{
				Destroy(gameObject);
			});
		}

		// Zero is not above zero, so a miss uses the "damage" movie with its "miss" label.
		string wing = number > 0 ? "recovery" : "damage";
		
		// ミスの場合は、早々に切り上げる
		if (number == 0)
		{
			m_layout.GotoAndPlayMovie("_root", wing);
			m_layout.GotoAndPlayMovie(wing, "miss");
			return;
		}

		// 事前にインスタンスパスを作っておく
		m_instancePath = string.Format("_root.{0}.digit_hit_{1:D2}", wing, digit);

		// 桁表示
		m_layout.GotoAndPlayMovie("_root", wing);
		// The digit count picks the layout variant that holds that many digit slots.
		m_layout.GotoAndPlayMovie(wing, string.Format("digit_hit_{0:D2}", digit)); 

		// 数値表示
		for (int i = 0; i < digit; i++)
		{
			// Digits fill from the lowest place: with 123 and digit 3, digit_01 plays num3, then
			// 12 gives digit_02 num2, then 1 gives digit_03 num1.
			SetNum(i + 1, m_number);
			m_number /= 10;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void LateUpdate()
	{
		if (m_isUI == false)
		{
			// カメラ座標から２D座標に変換
			Vector3 pos = UICamera.instance.ScreenToWorldPoint(m_camera.WorldToScreenPoint(m_position));
			Utility.SetXY(transform, pos);
		}
	}
	
	// 数値表示（桁,入力値）
	private void SetNum(int digit, int value)
	{
		// For recovery with three digits, the first call targets
		// "_root.recovery.digit_hit_03.digit_01".
		m_layout.GotoAndPlayMovie(string.Format("{0}.digit_{1:D2}", m_instancePath, digit), string.Format("num{0}", value % 10));
	}
}
