/// <summary>
/// メダルショップ
/// </summary>

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Medal shop screen. It fetches the lineup, shows one tab at a time (gear, materials, avatar
/// parts), keeps the medal counter in step with user data, and runs exchanges through a confirm
/// popup and a server request. m_lock blocks exchange, detail and Back while a request or popup
/// lives.
/// </summary>
public class UIMedalShop : MonoBehaviour {
	[SerializeField] private UIControl m_control;

	[SerializeField] private LWFObjectEx m_layout;

	[SerializeField] private UIScrollList m_scrollList;
	[SerializeField] private GameObject m_itemPrefab;
	[SerializeField] private GameObject m_equipDetailPrefab;
	[SerializeField] private GameObject m_itemDetailPrefab;
	[SerializeField] private GameObject m_confirmPrefab;

	/// <summary>
	/// Holds every received entry across all kinds; Refresh picks the ones whose kind equals
	/// m_filter.
	/// </summary>
	private List<MedalItem> m_lineup;
	private int m_filter;

	/// <summary>
	/// The medal count last shown, also used for the affordability check in OnExchangeBtn.
	/// </summary>
	private int m_dispMedal;

	private Object m_lock;
	private static UIMedalShop s_instance;
	/// <summary>
	/// Stored by OnExchange because OnExchangeEnd receives only the server reply.
	/// </summary>
	private MedalItem m_currentItem;

	/// <summary>
	/// Only the first fill plays row transitions; later refreshes skip them.
	/// </summary>
	private bool m_isFirst = true;

	void Start()
	{
		if (s_instance)
		{
			Destroy(gameObject);
			return;
		}

		s_instance = this;

		m_filter = (int)ItemKind.GEAR;
		m_lineup = new List<MedalItem>();

		m_scrollList.transform.Translate(0f, -UIScreen.difference.y, 0f);
		m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y*2f);

		// The subscription lasts for the screen's lifetime and is removed in OnDestroy. The direct
		// call brings m_dispMedal in step with the current count.
		Work.userData.updateCallbacks += OnUserDataChanged;
		OnUserDataChanged(Work.userData);

		m_layout.Load(m_layout.lwfName);

		m_layout.AddButtonReleaseHandler("_root.btn_back.in_hit_btn_back", Back);
		m_layout.AddButtonReleaseHandler("in_hit_tab_gears", () => SetMask((int)ItemKind.GEAR));
		m_layout.AddButtonReleaseHandler("in_hit_tab_material", () => SetMask((int)ItemKind.ITEM));
		m_layout.AddButtonReleaseHandler("in_hit_tab_avatar_parts", () => SetMask((int)ItemKind.AVATAR));

		m_lock = ApiCommand.GetLineup(gameObject, OnReceiveLineup);
		LoadingIcon.Add(m_lock);
	}

	void OnEnable()
	{
		MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.MedalShop));
	}

	void OnDestroy()
	{
		Work.userData.updateCallbacks -= OnUserDataChanged;
	}

	/// <summary>
	/// メダルショップ商品一覧を受け取ったとき
	/// </summary>
	void OnReceiveLineup(CommandResult result, CommandError err)
	{
		// On failure, the lineup stays empty and no rows are built.
		if (result == null || err != null)
		{
			return;
		}

		m_lineup = new List<MedalItem>();

		foreach (var medalParam in result.GetChildren("medal_shop_list"))
		{
			int itemKind = medalParam.GetInt("kind");

			var medalItems = medalParam.GetChildren("shop_list");
			foreach (var item in medalItems)
			{
				MedalItem medalItem = new MedalItem();
				medalItem.Import(item, itemKind);
				// Avatar entries get a fresh AvaterItem for the master ID with 1 as the second
				// argument, replacing the one Import built.
				if (itemKind == (int)ItemKind.AVATAR)
				{
					medalItem.equip = new AvaterItem(medalItem.masterID, 1);
				}
				m_lineup.Add(medalItem);
			}
		}

		Refresh();
	}

	void SetMask(int mask)
	{
		// Tapping the active tab does nothing; only a change plays the sound and rebuilds the
		// list.
		if (m_filter != mask)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_ui_tabchange");

			m_filter = mask;
			Refresh();
		}
	}

	/// <summary>
	/// 表示を更新
	/// </summary>
	void Refresh()
	{
		// Filter values outside the three kinds fall back to the first tab.
		string tabId = "tab_a";
		switch (m_filter)
		{
			case (int)ItemKind.GEAR: tabId = "tab_a"; break;
			case (int)ItemKind.ITEM: tabId = "tab_b"; break;
			case (int)ItemKind.AVATAR: tabId = "tab_c"; break;
		}
		m_layout.GotoAndPlayMovie("_root", tabId);

		// Rows are rebuilt from scratch on every refresh, starting from the top.
		m_scrollList.ScrollTo(0f);
		m_scrollList.ClearList(true);
		foreach (MedalItem item in m_lineup)
		{
			if (item.kind == m_filter)
			{
				UIMedalShopItem newItem = UIMedalShopItem.Create(m_itemPrefab,
					item,
					m_control,
					OnExchangeBtn,
					OnDescription);
				if (!m_isFirst) newItem.GetComponent<UITransition>().skip = true;
				m_scrollList.AddItem(newItem);
			}
		}
		m_isFirst = false;
	}

	private void OnUserDataChanged(UserData userData)
	{
		// Redraws the counter only when the count changes.
		if (m_dispMedal != userData.medal)
		{
			m_dispMedal = userData.medal;
			m_layout.SetNumberMovie("_root.medal_counter", m_dispMedal);
		}
	}

	/// <summary>
	/// 交換ボタンを押したコールバック
	/// </summary>
	private void OnExchangeBtn(MedalItem item)
	{
		if (m_lock) return;
		// Shows the shortfall: with 50 medals and a cost of 80, the message gets 30.
		if (m_dispMedal < item.medal)
		{
			string msg = Lang.Format(Lang.Medal.MedalNotEnough, item.medal - m_dispMedal);
			m_lock = MessagePopup.Check(msg, null, Lang.Get(Lang.Medal.Title));
		}
		else
		{
			// The confirm popup becomes the lock; confirming calls OnExchange with the item.
			m_lock = UIMedalShopConfirmPopup.Create(m_confirmPrefab, item, OnExchange);
		}
	}
	
	/// <summary>
	/// 交換する
	/// </summary>
	private void OnExchange(MedalItem item)
	{
		m_currentItem = item;
		m_lock = ApiCommand.ExchangeMedal(gameObject, item.shopID, OnExchangeEnd);
		LoadingIcon.Add(m_lock);
	}

	/// <summary>
	/// ↑交換した
	/// </summary>
	private void OnExchangeEnd(CommandResult result, CommandError error)
	{
		if (result == null || error != null) return;

		// User data is imported from the reply. Then the stored item's exchange count drops by
		// one, and every row redraws its button state.
		Work.Import(result);

		m_currentItem.Exchange();
		foreach (UIMedalShopItem item in m_scrollList)
		{
			item.Refresh();
		}

		string msgBody = Lang.Get(Lang.Medal.ExchangeSuccess);
		m_lock = MessagePopup.Check(msgBody, null, Lang.Get(Lang.Medal.Title));
	}

	/// <summary>
	/// 説明画面を開くコールバック
	/// </summary>
	private void OnDescription(MedalItem data)
	{
		// Avatar entries open nothing. Gear opens a detail only when its equip is an EquipData.
		if (m_lock == null)
		{
			switch( (ItemKind)data.kind )
			{
				case ItemKind.ITEM:
					m_lock = UIItemDetail.Create(m_itemDetailPrefab, data.masterID);
					break;
				case ItemKind.GEAR:
					EquipData equip = data.equip as EquipData;
					if (equip != null) m_lock = UIEquipDetail.Create(m_equipDetailPrefab, UIEquipDetail.Type.ShowOnly, equip);
					break;
			}
		}
	}

	public void Back()
	{
		// Back is refused while any request or popup holds the lock.
		if (m_lock) return;

		TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);
		Destroy(gameObject);
	}

	public class MedalItem
	{
		/// <summary>
		/// Keys not listed are ignored. After the loop, gear and avatar entries copy the master
		/// record for masterID, read from in_kind_id, into a new equip object.
		/// </summary>
		public void Import(CommandResult param, int itemKind)
		{
			kind = itemKind;
			foreach (ComValue value in param)
			{
				switch (value.Key)
				{
					case "medal_shop_id":		shopID				= value.GetInt(); break;
					case "name":				name				= value.GetString(); break;
					case "description":			description			= value.GetString(); break;
					case "in_kind_id":			masterID			= value.GetInt(); break;
					case "in_kind_value":		itemNum				= value.GetInt(); break;
					case "use_medal":			medal				= value.GetInt(); break;
					case "exchange_num":		exchangeNum			= value.GetInt(); break;
					case "exchange_open":		isExchangeable		= value.GetBool(); break;
					case "start_time":			startTime			= value.GetDate(); break;
					case "end_time":			endTime				= value.GetDate(); break;
				}
			}
			switch ((ItemKind)kind)
			{
				case ItemKind.GEAR:
					equip = new EquipData();
					Work.db_master.equip[masterID].CopyTo(equip);
					break;
				case ItemKind.AVATAR:
					equip = new AvaterItem();
					Work.db_master.avatar[masterID].CopyTo(equip);
					break;
			}
		}

		public void Exchange()
		{
			// A count of 0 or below is left alone. At 1, the exchange drops it to 0 and closes the
			// item for exchange.
			if (exchangeNum > 0)
			{
				exchangeNum--;
				if (exchangeNum <= 0) isExchangeable = false;
			}
		}

		public int			kind				{ get; private set; }
		public int			shopID				{ get; private set; }
		public string		name				{ get; private set; }
		public string		description			{ get; private set; }
		public int 			masterID			{ get; private set; }
		public int 			itemNum				{ get; private set; }
		public int 			medal				{ get; private set; }
		public bool			isExchangeable		{ get; private set; }
		public int			exchangeNum			{ get; private set; }
		public System.DateTime	startTime		{ get; private set; }
		public System.DateTime endTime			{ get; private set; }

		public ItemData item					{ get; private set; }
		public EquipMaster	equip				{ get; set; }
		public AvatarContext style				{ get; private set; }
	}
}
