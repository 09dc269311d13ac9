/*
 * Shows the popup used when the equipment box is full. It offers the equipment screen, a close
 * button and, optionally, a paid slot extension. Create sets the callback and flags before Start
 * reads them to fill the texts and wire the buttons. The extension path checks the slot cap and
 * the stone count locally, asks for confirmation, sends the extend request and imports its result.
 * It closes once the box holds everything again.
 */
using System;
using UnityEngine;

/// <summary>
/// 装備の所持数が上限の時のポップアップ. 装備画面へ行くか、結晶石で所持枠を広げる.
/// </summary>
public class UIEquipLimitPopup : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	Action m_closeCallback;
	bool m_extend;
	bool m_shop;
	/// <summary>
	/// Holds the open message popup or pending request; while it is alive every button handler
	/// returns at once.
	/// </summary>
	UnityEngine.Object m_lock;

	/// <summary>
	/// extend: 所持枠拡張ボタンを出す. shop: 拡張を勧める文面にする.
	/// </summary>
	public static UIEquipLimitPopup Create(Action closeCallback, bool extend, bool shop = false)
	{
		var popup = Utility.Instantiate<UIEquipLimitPopup>(PrefabCache.Load("UI/Prefabs/EquipLimitPopup"));
		popup.m_closeCallback = closeCallback;
		popup.m_extend = extend;
		popup.m_shop = shop;
		return popup;
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.SetText("txt_subhead", Lang.Get(Lang.Equip.LimitPopupTitle));
		m_layout.SetText("txt_announce", Lang.Get(m_shop ? Lang.Equip.LimitPopupMsgShop : Lang.Equip.LimitPopupMsgNormal));
		m_layout.GotoAndPlayMovie("btn_extend", m_extend ? "on" : "invisible");
		m_layout.AddButtonReleaseHandler("in_hit_btn_equip", OnEquip);
		m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);
		// The extend handler is registered only when the extend button is shown.
		if (m_extend)
		{
			m_layout.AddButtonReleaseHandler("in_hit_btn_extend", OnExtend);
		}
	}

	void OnEquip()
	{
		if (m_lock) return;
		// Going to the equipment screen replaces whatever the close callback would have opened.
		m_closeCallback = null;
		Destroy(gameObject);
		SceneManager.Load("Equip");
	}

	void OnExtend()
	{
		if (m_lock) return;

		if (Work.userData.maxEquipNum >= CSDEF.USER.MAX_EQUIP_NUM_LIMIT)
		{
			m_lock = MessagePopup.Check(Lang.Get(Lang.Equip.ExtendEquipEndLimitMsg), null, Lang.Get(Lang.Shop.ExtendEquipTitle), false, true);
			return;
		}
		if (Work.userData.ruby < CSDEF.EQUIP.EXTEND_REQUIRE_STONE_NUM)
		{
			m_lock = MessagePopup.Check(Lang.Get(Lang.BattleSelect.NotEnoughStone), null, Lang.Get(Lang.Shop.ExtendEquipTitle), false, true);
			return;
		}

		m_lock = MessagePopup.YesNo(Lang.Get(Lang.Shop.ExtendEquipMsg1) + "\n" + Lang.Get(Lang.Shop.ExtendEquipMsg2), () =>
		{
			m_lock = ApiCommand.ExtendEquip(gameObject, (result, error) =>
			{
				m_lock = null;
				if (result == null || error != null) return;

				Work.Import(result);
				m_lock = MessagePopup.Check(Lang.Get(Lang.Equip.ExtendEquipEndMsg), () =>
				{
					// Once the box holds the equipment again, this popup is done.
					if (Work.equipList.Count <= Work.userData.maxEquipNum) Close();
				}, Lang.Get(Lang.Equip.ExtendEquipEndTitle), false, true);
			});
			LoadingIcon.Add(m_lock);
		}, null, Lang.Get(Lang.Shop.ExtendEquipTitle));
	}

	/// <summary>
	/// The callback is cleared after it runs, so a second Close cannot run it again.
	/// </summary>
	public void Close()
	{
		if (m_closeCallback != null)
		{
			m_closeCallback();
			m_closeCallback = null;
		}
		Destroy(gameObject);
	}
}
