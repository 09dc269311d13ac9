using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Queue of the navigator's battle announcements. BattleBase shows one at a time through Navico
/// while the navigator and the menu message are free; the entry of highest priority (its
/// BattleAnnounceTrigger) goes first, and equal ones in the order they came.
/// </summary>
public class BattleAnnounceManager
{
	private List<BattleAnnounce> m_announceList = new List<BattleAnnounce>();

	public void SetAnnounceMessage(string message, BattleAnnounceTrigger trigger, Navico.Type emotinalType, Navico.Face faceType)
	{
		BattleAnnounce announce = new BattleAnnounce();
		announce.messageData = message;
		announce.priority = (int)trigger;
		announce.EmotinalType = emotinalType;
		announce.faceType = faceType;
		m_announceList.Add(announce);
	}

	/// <summary>
	/// The message is the Lang.Battle text of the label (e.g. "EffectWeapon03").
	/// </summary>
	public void SetAnnounceDara(string label, BattleAnnounceTrigger trigger, Navico.Type emotinalType, Navico.Face faceType)
	{
		SetAnnounceMessage(Lang.Get((Lang.Battle)Enum.Parse(typeof(Lang.Battle), label)), trigger, emotinalType, faceType);
	}

	/// <summary>
	/// Whether Lang.Battle has a text of that label.
	/// </summary>
	public bool CheckAnnounceLabel(string label)
	{
		return Enum.IsDefined(typeof(Lang.Battle), label);
	}

	public void UpdateAnnounceMessage()
	{
		if (m_announceList.Count == 0) {
			return;
		}
		int index = 0;
		for (int i = 1; i < m_announceList.Count; i++) {
			if (m_announceList[i].priority > m_announceList[index].priority) {
				index = i;
			}
		}
		BattleAnnounce announce = m_announceList[index];
		m_announceList.RemoveAt(index);
		Navico.SetMessage(announce.messageData, announce.EmotinalType, announce.faceType);
	}
}
