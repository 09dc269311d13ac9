/*
 * Shows the battle's command history and shared tension for the local player. Start loads the LWF
 * layouts and the particle effect, subscribes to phase changes on Work.battleData, and draws the
 * current log and tension. OnChangedLog compares the local player's newest log entry with the
 * previous one to pick a normal or chain animation. It pops that equipment's thumbnail in with
 * iTween. UpdateTension sets the gauge number and label, and on an increase plays particles, a
 * sound and a rising "+N" counter driven by a coroutine. Entering the player phase clears the log
 * and resets the history display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LWF;

public class UICommandLog : MonoBehaviour {
	[SerializeField] LWFObjectEx m_layout;

	[SerializeField, Header("履歴表示")] LWFObjectEx m_equipChain;
	[SerializeField] EquipThumb m_equipAppearThumb;
	[SerializeField] float m_equipAppearScale;
	[SerializeField] float m_equipAppearTime;
	[SerializeField] iTween.EaseType m_equipAppearType;
	/// <summary>
	/// Resting scale captured in Start. It is restored before each appear tween because ScaleFrom
	/// ends at whatever scale the object has.
	/// </summary>
	Vector3 m_equipThumbScale;
	/// <summary>
	/// Entry last shown. The next entry is compared with it to choose the chain animation, and an
	/// identical entry is skipped.
	/// </summary>
	CommandLogData m_equipLog = null;

	[SerializeField, Header("テンションゲージ")] LWFObjectEx m_tensionLayout;
	[SerializeField, Header("テンション表示")] Transform m_tensionParent;
	[SerializeField] GameObject m_tensionUpPrefab;
	[SerializeField, Header("テンション演出")] LWFObjectEx m_tensionUpCount;
	[SerializeField] float m_lifetime;
	[SerializeField] float m_distance;
	[SerializeField] iTween.EaseType m_easeType;
	
	GameObject m_tensionUp;
	
	/// <summary>
	/// Tension currently drawn. Start sets it to -1 so that its UpdateTension(0) call differs from
	/// it and always draws.
	/// </summary>
	int m_dispTension;
	
	void Start() {
		TensionBall.SetEndPos(m_tensionParent.position);
		if (!m_layout.isLoaded) m_layout.Load(m_layout.lwfName, false);
		m_tensionUp = Utility.Instantiate(m_tensionUpPrefab);
		m_tensionUp.transform.parent = m_tensionParent;
		m_tensionUp.transform.localPosition = Vector3.zero;
		m_tensionUp.gameObject.SetActive(false);

		if (!m_tensionLayout.isLoaded) {
			m_tensionLayout.Load(m_tensionLayout.lwfName, false);
			m_tensionLayout.enabled = true;
			// Shifting by half the width and height centres the LWF on its transform. The same is
			// done for the counter below.
			m_tensionLayout.lwf.rootMovie.Move(m_tensionLayout.lwf.width * -0.5f, m_tensionLayout.lwf.height * -0.5f);
		}

		if (!m_tensionUpCount.isLoaded) {
			m_tensionUpCount.Load(m_tensionUpCount.lwfName, false);
			m_tensionUpCount.enabled = true;
			m_tensionUpCount.lwf.rootMovie.Move(m_tensionUpCount.lwf.width * -0.5f, m_tensionUpCount.lwf.height * -0.5f);
			m_tensionUpCount.gameObject.SetActive(false);
		}

		m_dispTension = -1;
		UpdateTension(0, true);

		// Work.battleData outlives this view, so OnDestroy removes these same handlers.
		Work.battleData.phaseChanged += OnPhaseChanged;
		Work.battleData.stateChanged += OnStateChanged;

		m_equipChain.Load(m_equipChain.lwfName, false);
		m_equipChain.gameObject.SetActive(false);
		m_equipAppearThumb.gameObject.SetActive(false);
		m_equipThumbScale = m_equipAppearThumb.transform.localScale;
		m_equipLog = null;
		OnChangedLog(Work.commandLog);
	}

	void OnDestroy() {
		Work.battleData.phaseChanged -= OnPhaseChanged;
		Work.battleData.stateChanged -= OnStateChanged;
	}

	public void UpdateLog() {
		OnChangedLog(Work.commandLog);
	}

	void OnChangedLog(CommandLog history) {
		// Only the local player's entry is shown. A missing entry, or the same object already
		// shown, leaves the display unchanged.
		CommandLogData cmd = history.GetLog(Work.myPlayer.userID);
		if (cmd == null || cmd == m_equipLog) return;
		m_equipChain.gameObject.SetActive(true);
		m_equipChain.lwf.Init();
		// When the intro animation ends, the icons switch to their "after" state. m_equipLog is
		// read at that point, when it already holds this new entry, because it is assigned at the
		// end of this method.
		m_equipChain.AddEventHandler("end", (m, b) => {
			EquipMaster equip = m_equipLog.equip;
			m_equipChain.GotoAndPlayMovie("support_icn_set_after", "support_icn_off_after", false);
			m_equipChain.GotoAndPlayMovie("type_set_off_after", Work.db.GetArmsType(equip.armsType).label, false);
			m_equipChain.GotoAndPlayMovie("attribute_set_after", Work.db.GetAttribute(equip.attribute).label, false);
			m_equipChain.GotoAndPlayMovie("support_icn_set_before", "support_icn_off_after", false);
			m_equipChain.GotoAndPlayMovie("type_set_off_before", "invisible", false);
			m_equipChain.GotoAndPlayMovie("attribute_set_before", "invisible", false);
		});

		bool isType = true;
		bool isAttribute = true;
		if (m_equipLog != null) {
			EquipMaster before = m_equipLog.equip;
			
			bool chainType = (before.armsType == cmd.equip.armsType);
			bool chainAttribute = (before.attribute == cmd.equip.attribute);

			// If both or neither attributes chain, both icons show. If only one chains, only that
			// one shows. Example: same arms type but a different attribute gives isType true and
			// isAttribute false, and chain_set plays "type_chain".
			isType = (chainType == chainAttribute) || chainType;
			isAttribute = (chainType == chainAttribute) || chainAttribute;
			if (!chainType && !chainAttribute) {
				m_equipChain.GotoAndPlayMovie("_root", "normal", false);
				m_equipChain.GotoAndPlayMovie("tension_support_layout_normal", "in", false);
				
			} else {
				m_equipChain.GotoAndPlayMovie("_root", "chain", false);
				m_equipChain.GotoAndPlayMovie("tension_support_layout_chain", "in", false);
				m_equipChain.GotoAndPlayMovie("chain_set", (chainType && chainAttribute) ? "w_chain" : chainType ? "type_chain" : "attribute_chain", false);
			}
			m_equipChain.GotoAndPlayMovie("support_icn_set_before", "support_icn_on", false);
			m_equipChain.GotoAndPlayMovie("type_set_on_before", isType ? Work.db.GetArmsType(before.armsType).label : "invisible", false);
			m_equipChain.GotoAndPlayMovie("attribute_set_on_before", isAttribute ? Work.db.GetAttribute(before.attribute).label : "invisible", false);
		} else {
			// First entry since the log was cleared: a "none" layout with no "before" icons.
			m_equipChain.GotoAndPlayMovie("_root", "none", false);
			m_equipChain.GotoAndPlayMovie("tension_support_layout_none", "in", false);
		}
		
		m_equipChain.GotoAndPlayMovie("support_icn_set_after", "support_icn_on", false);
		m_equipChain.GotoAndPlayMovie("type_set_on_after", isType ? Work.db.GetArmsType(cmd.equip.armsType).label : "invisible", false);
		m_equipChain.GotoAndPlayMovie("attribute_set_on_after", isAttribute ? Work.db.GetAttribute(cmd.equip.attribute).label : "invisible", false);

		m_equipAppearThumb.gameObject.SetActive(true);
		m_equipAppearThumb.SetEquip(cmd.equip);
		m_equipAppearThumb.transform.localScale = m_equipThumbScale;
		m_equipAppearThumb.renderer.material.color = Color.white;
		
		// With a scale of 0 or less there is no tween, so the thumbnail stays visible at rest
		// until the next phase reset hides it.
		if (m_equipAppearScale > 0) {
			// iTween finds OnChangedLogComplete by name on this GameObject, so renaming that
			// method stops the thumbnail from hiding.
			iTween.ScaleFrom(m_equipAppearThumb.gameObject, iTween.Hash(
				"scale", Vector3.one * m_equipAppearScale,
				"time", m_equipAppearTime,
				"easetype", m_equipAppearType,
				"oncomplete", "OnChangedLogComplete",
				"oncompletetarget", gameObject
			));
			// Fades the thumbnail to transparent over the same time as the scale tween.
			iTween.ColorTo(m_equipAppearThumb.gameObject, iTween.Hash(
				"color", new Color(1,1,1,0),
				"time", m_equipAppearTime,
				"easetype", m_equipAppearType
			));
		}
		
		// Assigned last so that every comparison above used the previous entry.
		m_equipLog = cmd;
	}
	
	void OnChangedLogComplete() {
		m_equipAppearThumb.gameObject.SetActive(false);
	}
	
	void OnPhaseChanged(BATTLE_PHASE phase) {
		switch (phase) {
		case BATTLE_PHASE.PLAYER:
			// The shared log is cleared and the chain display rewound and hidden, so the next
			// entry starts with the "none" layout.
			Work.commandLog.ClearLogs();
			m_equipChain.lwf.Init();
			m_equipChain.UpdateLWF(0, int.MinValue, int.MinValue, false, false);
			m_equipChain.gameObject.SetActive(false);
			m_equipAppearThumb.gameObject.SetActive(false);
			m_equipLog = null;
			break;
		default: break;
		}
	}
	
	void OnStateChanged(BATTLE_STATE state) {
	}
	
	public void UpdateTension() {
		Work.commandLog.UpdateLog();
		// The rising counter uses the local player's style when the log is empty or its first
		// entry belongs to the local player.
		bool isMe = (Work.commandLog.Count == 0 || Work.commandLog[0].userID == Work.myPlayer.userID);
		UpdateTension(Work.commandLog.tension, isMe);
	}
	
	public void UpdateTension(int tension, bool isMe = true) {
		// Negative values clamp to 0. An unchanged value, or a layout that isn't loaded, returns
		// without effects and leaves m_dispTension as it was.
		tension = Mathf.Max(tension, 0);
		if (m_dispTension == tension || !m_tensionLayout.isLoaded) return;
		m_tensionLayout.SetNumberMovie("_root.tension_gauge.tension_counter",tension);
		m_tensionLayout.GotoAndPlayMovie("tension_gauge", GetTensionLabel(tension));

		// Effects play only when tension rises above the value drawn before.
		if (tension > 0 && tension > m_dispTension) {
			m_tensionLayout.GotoAndPlayMovie("_root", "up");
			m_tensionUp.gameObject.SetActive(true);
			m_tensionUp.particleSystem.Play();
			SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_2d_percent");
		}

		if (tension > 0 && tension > m_dispTension) {
			string member = isMe?"_root.my_pc":"_root.tension_pc_digit_base";

			m_tensionUpCount.GotoAndPlayMovie("_root", isMe ? "my_pc" : "pc", false);
			// Shows the increase capped at 99. Example: 40 to 55 shows 15, and 0 to 150 shows 99.
			m_tensionUpCount.SetNumberMovie(member, Mathf.Min(tension - m_dispTension, 99));
			Utility.SetLocalXY(m_tensionUpCount.transform, 0, 0);
			// Started and stopped by name so that StopCoroutine can restart the rising counter
			// when increases come quickly.
			StopCoroutine("CoTensionUpCount");
			StartCoroutine("CoTensionUpCount");
		}

		m_dispTension = tension;
	}

	IEnumerator CoTensionUpCount() {
		iTween.Stop(m_tensionUpCount.gameObject);
		// Waits one frame after stopping the previous tween. The rise target is then taken from
		// the position UpdateTension just reset to the local origin, so each rise covers
		// m_distance.
		yield return null;
		Vector3 position = m_tensionUpCount.transform.position;
		position.y += m_distance;
		
		iTween.MoveTo(m_tensionUpCount.gameObject, iTween.Hash(
		  "position", position,
		  "time", m_lifetime,
		  "easetype", m_easeType,
		  "oncomplete", "OnTweenComplete",
		  "oncompletetarget", gameObject
		  ));
		
		m_tensionUpCount.gameObject.SetActive(true);
	}

	void OnTweenComplete() {
		m_tensionUpCount.gameObject.SetActive(false);
	}

	string GetTensionLabel(int tension) {
		if (tension > 0) {
			// The label depends only on the last two digits: 95 and 190 give "alert", 150 gives
			// "tension1", 0 gives "tension0".
			return ((tension % 100) >= 90)? "alert" : "tension1";
		}
		return "tension0";
	}
	
	public UIGuide MakeGuideHistory() {
		UIGuide guide = UIGuide.Create("arrow_up", m_layout.control, null);
		// The guide arrow is placed 50 units below the history thumbnail.
		guide.transform.position = m_equipAppearThumb.gameObject.transform.position - new Vector3(0,50,0);
		return guide;
	}

	public UIGuide MakeGuideTension() {
		UIGuide guide = UIGuide.Create("arrow_up", m_layout.control, null);
		guide.transform.position = m_tensionParent.position;
		return guide;
	}
}
