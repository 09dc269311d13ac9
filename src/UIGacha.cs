/*
 * Draws from the gacha list. Start requests the list, fills one numbered slot per gacha and wires
 * each slot's button to Confirm. Confirm checks stones locally, asks for confirmation, runs the
 * draw, imports the result and shows the drop staging for any new equipment. m_lock holds the open
 * request, popup or staging, and every handler returns while it is alive.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャ画面. gacha.GetGachaList の一覧から選んで gacha.Exec で引き、手に入った装備を演出で見せる.
/// </summary>
public class UIGacha : MonoBehaviour
{
	/// <summary>
	/// gacha_list の1件 {gacha_id, name, kind (CSDEF.GACHA.GACHA_KIND_*), price, num}
	/// </summary>
	class GachaInfo
	{
		public int gachaID;
		public string name;
		public int kind;
		public int price;
		public int num;

		public GachaInfo(CommandResult param)
		{
			gachaID = param.GetInt("gacha_id");
			name = param.GetString("name", string.Empty);
			kind = param.GetInt("kind");
			price = param.GetInt("price");
			num = param.GetInt("num", 1);
		}

		/// <summary>
		/// Only the two STONE kinds count, so every other kind skips the stone check in Confirm.
		/// </summary>
		public bool useStone { get { return kind == CSDEF.GACHA.GACHA_KIND_STONE || kind == CSDEF.GACHA.GACHA_KIND_STONE_11CHAIN; } }
	}

	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] GameObject m_stagingPrefab;

	List<GachaInfo> m_gachaList = new List<GachaInfo>();
	Object m_lock;

	/// <summary>
	/// 結果に新しい装備 (receve_equip_list) があれば演出を出して返す. 無ければ null.
	/// </summary>
	public static Object GachaResultToGachaStaging(GameObject prefab, CommandResult result, int kitai)
	{
		// Returns null rather than a staging when no equipment was added, so a caller that stores
		// the return as its lock stays unlocked.
		CommandResult[] equips = result.GetChildren(ResultKey.EquipAdditive);
		if (equips == null || equips.Length == 0)
		{
			return null;
		}

		var equipList = new List<EquipData>();
		foreach (var param in equips)
		{
			var equip = new EquipData();
			equip.Import(param);
			equipList.Add(equip);
		}
		return UIGachaStaging.Create(prefab, equipList, kitai);
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

		m_lock = ApiCommand.GetGachaList(gameObject, (result, error) =>
		{
			m_lock = null;
			if (result == null || error != null) return;

			Work.Import(result);
			// ガチャは "gacha{番号}" の欄に並ぶ
			foreach (var param in result.GetChildren("gacha_list"))
			{
				var gacha = new GachaInfo(param);
				m_gachaList.Add(gacha);
				// The count after adding is the slot number, so the first gacha fills gacha01.
				int no = m_gachaList.Count;
				m_layout.GotoAndPlayMovie(string.Format("gacha{0:D2}", no), gacha.useStone ? "stone" : "normal");
				m_layout.SetText(string.Format("txt_gacha_name{0:D2}", no), gacha.name);
				m_layout.SetNumberMovie(string.Format("_root.gacha{0:D2}.price_counter", no), gacha.price);
				// The gacha variable is declared inside the loop body, so each button confirms its
				// own entry.
				m_layout.AddButtonReleaseHandler(string.Format("in_hit_btn_gacha{0:D2}", no), () => Confirm(gacha));
			}
			Refresh();
		});
		LoadingIcon.Add(m_lock);
	}

	void OnEnable()
	{
		MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Gacha));
	}

	void Refresh()
	{
		m_layout.SetNumberMovie("_root.have_stone_counter", Work.userData.ruby);
	}

	void Confirm(GachaInfo gacha)
	{
		if (m_lock) return;

		// Stone gachas need at least their price in stones, and ticket gachas need as many tickets
		// as the price.
		if (gacha.useStone && Work.userData.ruby < gacha.price)
		{
			NotEnough();
			return;
		}
		// A ticket draw is not sent without its tickets (the game's texts tell a stone shortage only).
		if (gacha.kind == CSDEF.GACHA.GACHA_KIND_TICKET && Work.userData.GetItemNum(CSDEF.ITEM.KIND_GACHATICKET) < gacha.price)
		{
			return;
		}

		m_lock = MessagePopup.YesNo(Lang.Get(Lang.Gacha.Confirm), () =>
		{
			m_lock = ApiCommand.GachaExec(gameObject, gacha.gachaID, gacha.num, (result, error) =>
			{
				m_lock = null;
				if (result == null || error != null) return;

				// error 1 (CSDEF.USER.ERROR_USE_STONE_NONE): the stones ran short on the server.
				int code = 0;
				// A nonzero error field is handled as a stone shortage even when the call itself
				// succeeded.
				if (result.TryGetInt("error", ref code) && code != 0)
				{
					NotEnough();
					return;
				}

				Work.Import(result);
				// The staging is the lock until its drop animation is over.
				m_lock = GachaResultToGachaStaging(m_stagingPrefab, result, gacha.kind);
				// Refreshes after the import so that the stone counter shows the new balance.
				Refresh();
			});
			LoadingIcon.Add(m_lock);
		});
	}

	void NotEnough()
	{
		m_lock = MessagePopup.YesNo(Lang.Get(Lang.Gacha.NotEnough) + "\n" + Lang.Get(Lang.Gacha.ToShopMsg), () =>
		{
			SceneManager.Load("Shop");
		});
	}

	public void Back()
	{
		if (m_lock) return;

		TransitionManager.Inst.InitLeaveTransition(gameObject, true);
		SceneManager.Load("MainMenu");
	}
}
