/*
 * Confirmation popup for a medal exchange. It shows the cost and the medal count before and after,
 * and on Yes passes the stored item to the shop's callback once before closing. Close plays "out"
 * and destroys the popup on the layout's "end" event.
 */
using UnityEngine;

public class UIMedalShopConfirmPopup : MonoBehaviour
{
	[SerializeField] private LWFObjectEx m_layout;

	private UIMedalShop.MedalItem m_data;
	private System.Action m_callback;

	private bool bClosed;

	public static UIMedalShopConfirmPopup Create(GameObject prefab, UIMedalShop.MedalItem data, System.Action<UIMedalShop.MedalItem> callback)
	{
		UIMedalShopConfirmPopup This = Utility.Instantiate<UIMedalShopConfirmPopup>(prefab);
		This.m_data = data;
		// The wrapper binds the stored item, so the callback needs no argument.
		This.m_callback = () => callback((This.m_data));
		return This;
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);

		m_layout.SetNumberMovie("_root.medal_exchange_popup.comitem_counter", m_data.medal);
		// Shows the counts before and after: with 120 medals and a cost of 80, the text gets 120
		// and 40.
		m_layout.SetText("txt_content", Lang.Format(Lang.Medal.Exchange, Work.userData.medal, Work.userData.medal - m_data.medal));
		m_layout.AddButtonReleaseHandler("in_hit_btn_yes", OnYes);
		m_layout.AddButtonReleaseHandler("in_hit_btn_no", Close);
	}

	public void Close()
	{
		// Guard so a second Close neither replays the animation nor adds another end handler.
		if (!bClosed)
		{
			bClosed = true;
			m_layout.GotoAndPlayMovie("_root", "out");
			m_layout.AddEventHandler("end", (LWF.Movie m, LWF.Button b) =>
			{
				Destroy(gameObject);
			});
		}
	}

	private void OnYes()
	{
		if (m_callback != null)
		{
			m_callback();
			// Cleared before Close, so repeated taps on Yes run the exchange only once.
			m_callback = null;
			Close();
		}
	}
}
