/*
 * One row of the medal shop list. Create stores the item, the shop's exchange and detail callbacks
 * and the UI control. Start then loads the layout, picks an item or equip thumbnail by kind, lays
 * the thumbnail over the layout's placeholder, and sets the texts and button state. Refresh
 * updates only the exchange button after the shop changes the item's state.
 */
using UnityEngine;

public class UIMedalShopItem : UIListItem
{
	[SerializeField] private LWFObjectEx m_layout;
	[SerializeField] private ItemThumbnail m_itemThumb;
	[SerializeField] private EquipThumb m_equipThumb;

	private UIMedalShop.MedalItem m_data;
	private Transform m_thumbTransform;
	private System.Action m_callback;
	private System.Action<UIMedalShop.MedalItem> m_detailCallback;
	private UIControl m_control;

	private Object m_lock;

	public static UIMedalShopItem Create(GameObject prefab, UIMedalShop.MedalItem data, UIControl control, System.Action<UIMedalShop.MedalItem> func, System.Action<UIMedalShop.MedalItem> detaile)
	{
		UIMedalShopItem This = Utility.Instantiate<UIMedalShopItem>(prefab);
		This.m_data = data;
		// The exchange callback is wrapped with this row's item, so the button handler needs no
		// argument.
		This.m_callback = () => func(This.m_data);
		This.m_detailCallback = detaile;
		This.m_control = control;
		return This;
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.control = m_control;

		// The row's size comes from the loaded layout.
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;

		switch ((ItemKind)m_data.kind)
		{
			case ItemKind.ITEM:
				m_itemThumb.gameObject.SetActive(true);
				m_equipThumb.gameObject.SetActive(false);

				m_itemThumb.SetItem(m_data.masterID, ItemThumbnail.Type.Item);
				m_thumbTransform = m_itemThumb.transform;
				break;

			case ItemKind.GEAR:
			case ItemKind.AVATAR:
				// Gear or avatar entries without equip data show no thumbnail and keep
				// m_thumbTransform null, so no placeholder handler is added.
				if (m_data.equip == null)
				{
					break;
				}

				m_itemThumb.gameObject.SetActive(false);
				m_equipThumb.gameObject.SetActive(true);

				m_equipThumb.SetEquip(m_data.equip);
				m_thumbTransform = m_equipThumb.transform;
				break;

			default:
				break;
		}

		string baseMovie = "_root.medal_exchange_item";
		if (m_thumbTransform != null)
		{
			// The placeholder movie is hidden, and its position, converted to global layout
			// coordinates, is given to the thumbnail with y negated.
			m_layout.AddMovieEventHandler(baseMovie + ".item_image", null, null, null, null, m =>
			{
				m.alpha = 0;
				
				LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));

				Utility.SetLocalXY(m_thumbTransform, pos.x, -pos.y);
			});
		}

		string description = m_data.description;
		// The limit text is added when the item is closed for exchange or still has a positive
		// count.
		if (!m_data.isExchangeable || m_data.exchangeNum > 0)
		{
			description += Lang.Format(Lang.Medal.ExchangeLimit, m_data.exchangeNum);
		}
		m_layout.SetText(baseMovie + ".txt_content", description);

		m_layout.SetText(baseMovie + ".txt_item_name", m_data.name + "  " + Lang.Format(Lang.Medal.UseMedal, m_data.medal));

		m_layout.AddButtonReleaseHandler(baseMovie + ".btn_exchange.in_hit_btn_exchange", m_callback);

		// Closed items show the button in its "off" frame.
		m_layout.GotoAndPlayMovie(baseMovie + ".btn_exchange", m_data.isExchangeable ? "normal" : "off");

		// 詳細
		m_layout.AddButtonReleaseHandler("in_hit_present_image", () => m_detailCallback(m_data));
	}

	public void Refresh()
	{ 
		string baseMovie = "_root.medal_exchange_item";
		// Reads isExchangeable again, since Exchange may have cleared it.
		m_layout.GotoAndPlayMovie(baseMovie + ".btn_exchange", m_data.isExchangeable ? "normal" : "off");
	}
}
