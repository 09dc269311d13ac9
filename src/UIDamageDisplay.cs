/*
 * Spawns floating damage-number popups in battle and animates them with an LWF layout. The two
 * static factories instantiate the cached prefab, choose a type from the weakness flags, take that
 * type's LWF name and position the popup, then call SetNumber. SetNumber clamps the value, loads
 * the layout on first use and sets one movie per digit through SetNum and SetNumHit. When isMe is
 * false, LateUpdate projects the stored world position through the battle camera into UI space
 * every frame so the popup follows it. The popup destroys itself when the animation raises its
 * "vanish" event.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDamageDisplay : MonoBehaviour
{
	public enum Type
	{
		Normal,
		Good,
		Excellent,
		Hit,
	}

	[SerializeField]
	private LWFObjectEx m_layout;
	[SerializeField]
	[Header("現在の表示値")]
	private int m_number;
	[SerializeField]
	private int m_hitCount;
	[SerializeField]
	private bool m_critical;
	/// <summary>
	/// Awake sets this to 10^m_digitMax - 1, so a m_digitMax of 3 gives 999 and a m_digitMax of 0
	/// gives 0.
	/// </summary>
	private int m_numberMax;
	private string m_instancePath;
	
	private Type m_type;

	[SerializeField]
	[Header("調整パラメータ")]
	private Vector2 m_numberSize;
	[SerializeField]
	private Vector3 m_moveStep;
	[SerializeField]
	private float m_scaleStep;
	[Header("表示最大桁数")]
	[SerializeField]
	private int m_digitMax;

	[SerializeField]
	private TypeSetting[] m_lwfSetting;

	[System.Serializable]
	private struct TypeSetting
	{
		public Type m_type;
		public string m_lwfName;
	}

	private Camera m_camera;
	private Vector3 m_position;
	private Vector3 m_offset;
	private bool m_isMe;

	private static List<UIDamageDisplay> s_dispList = new List<UIDamageDisplay> ();

	private void Awake()
	{
		// Starting at -1 means the first SetNumber call can never match the clamped value, which
		// is at least 0, so it always draws.
		m_number = -1;
		m_numberMax = 1;
		for (int count = 0; count < m_digitMax; count++)
		{
			m_numberMax *= 10;
		}
		m_numberMax -= 1;
	}

	private void OnDestroy()
	{
		s_dispList.Remove (this);
	}

	private void LateUpdate()
	{
		if(!m_isMe){
			Vector3 position = UICamera.instance.ScreenToWorldPoint(m_camera.WorldToScreenPoint(m_position));
			Utility.SetXY (transform, position + m_offset);
		}
	}

	/// <summary>
	/// This is shared by all instances and rotates through four offset quadrants for successive
	/// random hit popups.
	/// </summary>
	static private int s_anchor = 0;
	static public UIDamageDisplay CreateBossDamage(int value, Vector3 position, bool critical = false, bool physical_weakness = false, bool attribute_weakness = false,int hitCount = 0,bool isMe = true)
	{
		UIDamageDisplay This = PrefabCache.Instantiate<UIDamageDisplay>("UI/Prefabs/DamageBoss");
		This.transform.parent = BattleBase.sceneRoot;
		This.m_offset = Vector3.zero;
		This.m_isMe = isMe;
		// With isMe set, the prefab's own position replaces the passed one, and LateUpdate leaves
		// the popup where it is.
		if(This.m_isMe){
			This.transform.localScale = Vector3.one;
			position = This.transform.position;
		}
		else{
			// isMeがfalseならhitCountはいらないので渡されても0にする
			hitCount = 0;
			This.m_camera = BattleCamera.Instance.main_cam;
			This.m_position = position;
			
		}
		
		if (physical_weakness && attribute_weakness)
		{
			This.m_type = Type.Excellent;
		}
		else if (physical_weakness || attribute_weakness)
		{
			This.m_type = Type.Good;
		}
		else
		{
			This.m_type = Type.Normal;
		}
		
		// If no setting matches the type, Array.Find returns a default struct and the name is
		// null.
		This.m_layout.lwfName = System.Array.Find<TypeSetting>(This.m_lwfSetting, (i) => i.m_type == This.m_type).m_lwfName;
		// Counts below 2 become 0, which SetNumHit hides. For example, 1 is hidden and 5 shows
		// "num5".
		This.m_hitCount = hitCount < 2 ? 0 : hitCount;

		Utility.SetXY(This.transform, position);
		This.m_critical = critical;
		This.SetNumber(value);
		
		return This;
	}
	
	static public UIDamageDisplay CreateHitDamage(int value, Vector3 position, bool critical = false, bool physical_weakness = false, bool attribute_weakness = false,bool isMe = true, bool isRandom = true)
	{
		UIDamageDisplay This = PrefabCache.Instantiate<UIDamageDisplay>("UI/Prefabs/DamageBoss");
		This.transform.parent = BattleBase.sceneRoot;
		This.m_offset = Vector3.zero;
		This.m_isMe = isMe;
		if(This.m_isMe){
			This.transform.localScale = Vector3.one;
			position = This.transform.position;
			if(isRandom){
				switch(s_anchor){
					case 0:
						// Each quadrant lies 100 units out on x and 80 on y, with integer jitter
						// of -30..29 and -20..19. Cases 0 and 1 are diagonal opposites, as are 2
						// and 3.
						This.m_offset = new Vector3(-100+Random.Range(-30,30),-80+Random.Range(-20,20));
						break;
					case 1:
						This.m_offset = new Vector3(100+Random.Range(-30,30),80+Random.Range(-20,20));
						break;
					case 2:
						This.m_offset = new Vector3(100+Random.Range(-30,30),-80+Random.Range(-20,20));
						break;
					case 3:
						This.m_offset = new Vector3(-100+Random.Range(-30,30),80+Random.Range(-20,20));
						break;
				}
				s_anchor = (s_anchor+1)%4;
			}
		}
		else{
			This.m_camera = BattleCamera.Instance.main_cam;
			This.m_position = position;
			
		}
		
		if (physical_weakness && attribute_weakness)
		{
			This.m_type = Type.Excellent;
		}
		else if (physical_weakness || attribute_weakness)
		{
			This.m_type = Type.Good;
		}
		else
		{
			This.m_type = Type.Normal;
		}
		
		This.m_layout.lwfName = System.Array.Find<TypeSetting>(This.m_lwfSetting, (i) => i.m_type == This.m_type).m_lwfName;

		Utility.SetXY(This.transform, position+This.m_offset);
		This.m_critical = critical;
		This.SetNumber(value);
		
		// Only hit popups join s_dispList, and OnDestroy removes them again.
		s_dispList.Add(This);
		return This;
	}

	public void SetNumber(int number, bool force = false)
	{
		// The value is clamped into 0..m_numberMax, so 12345 with a maximum of 999 is drawn as
		// 999. An unchanged value skips the redraw unless force is set.
		number = Mathf.Clamp(number, 0, m_numberMax);
		if (!force && m_number == number)
		{
			return;
		}

		m_number = number;
		int digit = Utility.GetDigit(number);
		
		// 初回のみロードする
		if(!m_layout.isLoaded){
			m_layout.Load(m_layout.lwfName, false);
			// Moving the root movie by half its width and height centres the layout on the
			// transform.
			m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
			m_layout.AddEventHandler("vanish", delegate (LWF.Movie m, LWF.Button b)
			                         {
				Destroy(gameObject);
			}
			);
		}

		if (m_type == Type.Hit)
		{
			m_instancePath = string.Format("_root.cont_damage");
			if(m_critical){
				m_layout.GotoAndPlayMovie("critical_base","play");
			}
			
            m_layout.GotoAndPlayMovie("cont_damage", string.Format ("digit_{0:D2}", digit));
		}
		else
		{
			// The frame is chosen by digit count, and the digit movies live under that instance.
			// For example, 345 uses "_root.digit_hit_03".
			m_instancePath = string.Format("_root.digit_hit_{0:D2}",digit);
			if(m_critical){
				SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_2d_critical");
			}
			m_layout.GotoAndPlayMovie("critical", m_critical?"visible":"invisible");
			m_layout.GotoAndPlayMovie("_root",string.Format ("digit_hit_{0:D2}", digit));
			SetNumHit(m_hitCount);
		}
		// The least significant digit is written first. For 345, digit_01 gets num5, digit_02 gets
		// num4 and digit_03 gets num3.
		for (int count = 0; count < digit; count++)
		{
            SetNum(count + 1, number);
			number /= 10;
		}
	}
	private void SetNumHit(int value){
		// Only the last decimal digit is shown, so 12 displays num2, and 0 hides the counter.
		m_layout.GotoAndPlayMovie(string.Format("{0}.damage_digit",m_instancePath),value == 0?"invisible":string.Format("num{0}", value % 10));
	}
	private void SetNum(int digit,int value){
		m_layout.GotoAndPlayMovie(string.Format("{0}.digit_{1:D2}",m_instancePath,digit), string.Format("num{0}", value % 10));
	}
}
