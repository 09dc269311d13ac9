/*
 * Builds an automatic arms or protector set. It picks the strongest pieces that fit the player's
 * cost limit, pads the set to twelve slots, sends it with a set request for the deck's number and
 * reports the result. A new EquipDeck built from the given one receives the set. m_lock holds the
 * pending request or message, so OK is ignored meanwhile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// おまかせ装備. 強い順にコストの範囲で選んでセットに送る.
/// </summary>
public class UIEquipStrongSortPopup : MonoBehaviour
{
	const int kSlotNum = 12;	// 1セットの枠数

	[SerializeField] LWFObjectEx m_layout;

	EquipDeck m_deck;
	EquipType m_type;
	Action m_setCallback;
	UnityEngine.Object m_lock;

	public static UIEquipStrongSortPopup Create(EquipDeck deck, EquipType type, Action setCallback)
	{
		var popup = Utility.Instantiate<UIEquipStrongSortPopup>(PrefabCache.Load("UI/Prefabs/EquipStrongSortPopup"));
		popup.m_deck = deck;
		popup.m_type = type;
		popup.m_setCallback = setCallback;
		return popup;
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.SetText("txt_subhead", Lang.Get(Lang.Equip.StrongSortTitle));
		m_layout.AddButtonReleaseHandler("in_hit_btn_ok", OnOk);
		m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);
	}

	void OnOk()
	{
		if (m_lock) return;

		// Strongest first, cheaper first on ties; each piece is taken while the set cost stays in
		// the player's limit.
		var source = new List<EquipData>(m_type == EquipType.Arms ? Work.armsList : Work.protectorList);
		source.Sort((a, b) => a.param != b.param ? b.param - a.param : a.cost - b.cost);
		int costMax = m_type == EquipType.Arms ? Work.userData.costArms : Work.userData.costProtector;
		int cost = 0;
		var equips = new List<EquipData>();
		foreach (var equip in source)
		{
			// This is a greedy pick: a piece that would push the total past the limit is skipped,
			// and cheaper pieces further down can still fit. With a limit of 10 and sorted costs
			// 6, 5, 4, it takes 6, skips 5 and takes 4 for a total of 10.
			if (equips.Count >= kSlotNum) break;
			if (cost + equip.cost > costMax) continue;
			cost += equip.cost;
			equips.Add(equip);
		}
		if (equips.Count == 0)
		{
			m_lock = MessagePopup.Check(Lang.Get(Lang.Equip.ErrorStrongSort), null, Lang.Get(Lang.Equip.StrongSortTitle), false, true);
			return;
		}
		// Unfilled slots get empty entries of the same equipment type.
		while (equips.Count < kSlotNum)
		{
			var empty = new EquipData();
			empty.equipType = m_type;
			equips.Add(empty);
		}

		var deck = new EquipDeck(m_deck);
		int[] serials;
		if (m_type == EquipType.Arms)
		{
			deck.SetArms(equips);
			serials = deck.GetArmsSerials();
		}
		else
		{
			deck.SetProtectors(equips);
			serials = deck.GetProtectorSerials();
		}

		m_lock = ApiCommand.SetEquip(gameObject, deck.deckNo, m_type, serials, (result, error) =>
		{
			// Any non-null return becomes the lock, and the result is then not imported.
			m_lock = Utility.CheckEquipError(result, error, null);
			if (m_lock == null)
			{
				Work.Import(result);
				if (m_setCallback != null)
				{
					m_setCallback();
					m_setCallback = null;
				}
				MessagePopup.Check(Lang.Get(Lang.Equip.StrongSortSuccess), null, Lang.Get(Lang.Equip.StrongSortTitle), false, true);
				Close();
			}
		});
		LoadingIcon.Add(m_lock);
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
