/*
 * Scene singleton for a timed navigator announcement: SetMessage shows a message with a character
 * type and face, or a skill caption. The message hides after m_displayTime and then runs the
 * caller's callback once. Start loads the layout and hides it, so nothing shows until the first
 * message.
 */
using UnityEngine;
using System;

public class Navico : MonoBehaviour {
	public enum Type
	{
		navi_w,
		navi_m,
		skill,
	}
	
	public enum Face
	{
		face_01,
		face_02,
		face_03,
		face_04,
	}
	
	[SerializeField] private	LWFObjectEx m_layout;
	[SerializeField] private	float m_displayTime;
	
	private Type m_type;
	private Face m_face;
	
	private Action m_endCallback;
	
	// シングルトン
	private static Navico s_instance;
	public static Navico instance{
		get{
			if(s_instance == null){
				s_instance = FindObjectOfType(typeof(Navico)) as Navico;
				if( s_instance == null ){
					Debug.LogWarning("Navico not found");
				}
			}
			return s_instance;
		}
	}
	
	// 表示する
	static public void SetMessage(string message, Type type, Face face, Action callbackFunc = null)
	{
		// This dereferences the instance, so it needs a Navico in the scene.
		instance.SetMessageConcrete(message, type, face, callbackFunc);
	}

	static public void SetMessage(string message, Action callbackFunc = null)
	{
		instance.SetMessageConcrete(message, Type.navi_w, Face.face_01, callbackFunc);
	}

	static public bool GetNavicoActive()
	{
		return instance.m_layout.gameObject.activeSelf;
	}
	
	void SetMessageConcrete(string message, Type type, Face face, Action callbackFunc = null)
	{
		m_endCallback = callbackFunc;
		
		m_type = type;
		m_face = face;

		// The enum member's name is used directly as the LWF label, so enum names must match the
		// layout's labels.
		string strType = Enum.GetName(typeof(Type), m_type);
		
		// Naviを表示
		m_layout.gameObject.SetActive(true);
		m_layout.GotoAndPlayMovie("battle_announce", strType);
		// Skill announcements show only the skill text, with no face animation.
		if (m_type != Type.skill)
		{
			m_layout.GotoAndPlayMovie(strType, Enum.GetName(typeof(Face), m_face));
			m_layout.SetText("txt_navi_announce", message);
		}
		else
		{
			m_layout.SetText("txt_skill", message);
		}

		m_layout.UpdateLWF(0f, int.MinValue, int.MinValue);

		// A new message restarts the hide timer and replaces m_endCallback, so a pending callback
		// from an earlier message never runs.
		CancelInvoke("Invisible");
		Invoke("Invisible", m_displayTime);
	}
	
	void Invisible()
	{
		m_layout.gameObject.SetActive(false);

		if (m_endCallback != null)
		{
			Action callback = m_endCallback;
			// Cleared before the call, so each callback runs at most once.
			m_endCallback = null;
			callback();
		}
	}

	void	Start () {
		m_layout.Load(m_layout.lwfName, false);
		m_layout.UpdateLWF(0f, int.MinValue, int.MinValue);
		
		// レイアウトはデフォルト状態では停止しておく
		m_layout.enabled = false;
		
		// The layout object, not this component, is hidden, so Invoke timers on this object keep
		// working.
		m_layout.gameObject.SetActive(false);

		m_endCallback = null;
	}
}
