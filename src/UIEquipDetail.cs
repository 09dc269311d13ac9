/*
 * Shows a detail panel for one piece of equipment on an LWF layout and routes its buttons to
 * select, reinforce, evolve, toggle favourite and close. Create instantiates a panel that is
 * destroyed on close, while Open can also reuse an existing panel: it loads the layout on first
 * use, swaps the equipment texture and fills counters, texts and icons for a weapon or armour.
 * Favourite toggles only change the local data. Close sends a set or unset request when the flag
 * differs from its value at Open, then finishes from OnFavoriteEnded. m_lock holds the pending
 * request or the screen opened next, and while it is set Close, OnReinforce and OnEvolution return
 * early.
 */
using UnityEngine;

// 装備の詳細パネルの表示と操作.
public class UIEquipDetail : MonoBehaviour {
	private const string kBtnSetName = "detail_btn_set";
	private const string kLockName = "lock_set";

	[SerializeField] private LWFObjectEx m_layout;
	[SerializeField] private MeshRenderer m_mr;
	[SerializeField] private GameObject m_reinforcePref;
	[SerializeField] private GameObject m_evolutionPref;

	// メンバ変数.
	private Material m_material;
	/// <summary>
	/// Texture loaded through Work for the shown equipID; it is released through Work before a new
	/// one is loaded and again in OnDestroy, so at most one is held at a time.
	/// </summary>
	private Texture2D m_texture;
	/// <summary>
	/// Favourite flag as it was at Open or after the last finished server update; Close compares it
	/// with the current flag to decide whether a request is needed.
	/// </summary>
	private bool  m_favoriteDef;
	/// <summary>
	/// Set only by Create; panels opened directly are just deactivated by Close so they can be
	/// opened again.
	/// </summary>
	private bool  m_destroyOnClose;
	private EquipData m_equipData;
	/// <summary>
	/// Tested as a Unity Object, so it reads false when null and also once the held object has been
	/// destroyed.
	/// </summary>
	private Object m_lock;
	/// <summary>
	/// Run at most once: every caller clears it after invoking, and OnDisable drops it when the
	/// panel is hidden.
	/// </summary>
	private System.Action m_callback;
	private System.Action m_closeCallback;
	/// <summary>
	/// True when the serial number still resolves through Work.GetEquip; it gates the favourite
	/// lock and the reinforce and evolution buttons.
	/// </summary>
	private bool m_bHave;

	// 表示種類.
	public enum Type {
		ShowOnly,	// 見るのだけ.強化/保管コマンド無し
		Selectable,	// 選択可能.保管は可能だがパーティ上のものは保護は不可
		Equippable,	// 保護/使用可能.保管していないと操作はできない.
	}

	// 生成して即オープン.
	public static UIEquipDetail Create(GameObject prefab, Type type, int equipID, 
		System.Action callback = null, System.Action close = null)
	{
		return Create(prefab, type, Work.GetEquip(equipID), callback, close);
	}
	public static UIEquipDetail Create(GameObject prefab, Type type, EquipData equipData, 
		System.Action callback = null, System.Action close = null)
	{
		UIEquipDetail detail = Utility.Instantiate<UIEquipDetail>(prefab);
		detail.Open(type, equipData, callback, close);
		// Panels made here are destroyed by Close; panels placed in a scene and opened with Open
		// are only deactivated.
		detail.m_destroyOnClose = true;
		return detail;
	}

	// 初期化.
	private void Awake()
	{
		// マテリアルを複製する.
		m_material = m_mr.material;
		m_material.mainTexture = null;			// テクスチャが差し代わるのを許可する.
	}

	// 無効に.
	private void OnDisable()
	{
		// コールバックを破棄する.
		m_callback = null;
	}

	// 破棄.
	private void OnDestroy()
	{
		// Unity object tests, so an already destroyed texture or material is skipped.
		if (m_texture)
		{
			Work.ReleaseEquipTexture(m_texture);
			m_texture = null;
		}

		if (m_material)
		{
			// The copy made by reading m_mr.material in Awake belongs to this component and is
			// freed here.
			Object.Destroy(m_material);
			m_material = null;
		}
	}

	// LWF初期化.
	private void Init()
	{
		string layoutName = m_layout.lwfName;

		// Runs only from Open while the layout is not loaded, so the handlers below are registered
		// once and kept across reopenings.
		m_layout.Load(layoutName);
		m_layout.lwf.rootMovie.GotoAndPlay("summary_detail");
		m_layout.AddButtonReleaseHandler("in_hit_btn_back",		Close);
		m_layout.AddButtonReleaseHandler("in_hit_btn_equip",	OnSelected);
		m_layout.AddButtonReleaseHandler("in_hit_btn_select",	OnSelected);
		m_layout.AddButtonReleaseHandler("in_hit_btn_build_up",	OnReinforce);
		m_layout.AddButtonReleaseHandler("in_hit_btn_evo",		OnEvolution);
		m_layout.AddButtonReleaseHandler("in_hit_btn_choice",	OnSelected);
		m_layout.AddButtonReleaseHandler("in_hit_lock",			OnChangeFavolite);
			
		// Each time the arms_expansion movie updates, the mesh renderer follows that movie's
		// global position, with the LWF y value negated for the transform.
		m_layout.AddMovieEventHandler("arms_expansion", null, null, null, null, (m) =>
		{
			LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
			Utility.SetLocalXY(m_mr.gameObject.transform, pos.x, -pos.y);
		}, null, null);
	}

	// お気に入りボタンを操作.
	private void OnChangeFavolite()
	{
		if (m_equipData != null)
		{
			// Only the local data changes here; the server is told in Close.
			m_equipData.favorite = !m_equipData.favorite;
			m_layout.GotoAndPlayMovie(kLockName, m_equipData.favorite ? "lock" : "unlock");
		}
	}

	// アクティブにする.
	public void Open(Type type, EquipData equipData, 
		System.Action callback = null, System.Action close = null)
	{
		if (equipData == null)
		{
			Close();
			return;
		}

		// 所持品かどうか
		m_bHave = !(Work.GetEquip(equipData.serialNo) == null);

		gameObject.SetActive(true);

		// LWFが未ロードなら初期化する.
		if (!m_layout.isLoaded)
		{
			Init();
		}

		// テクスチャの差し替え.
		if (m_texture)
		{
			Work.ReleaseEquipTexture(m_texture);
		}
		m_texture = Work.LoadEquipTexture(equipData.equipID);
		m_material.mainTexture = m_texture;

		// 全体的なワクを表示し切り替える.
		RarityData rarityData = Work.db.GetRarity(equipData.rarity);
		m_layout.lwf.rootMovie.GotoAndPlay(rarityData.label);

		m_equipData = equipData;
		m_favoriteDef = m_equipData.favorite;
		m_callback = callback;
		m_closeCallback = close;
		int level;
		int levelMax;
		int param;
		level    = m_equipData.level;
		levelMax = m_equipData.levelMax;
		param    = m_equipData.param;

		// レベル1：最大値を取得.
		if (level == 0 || param == 0)
		{
			// Missing level or parameter is shown as level 1. The maximum is chosen by comparing
			// the rarity with the first four rarity ids in order, e.g. a match with rarities[1]
			// gives LEVEL_MAX_R. A rarity matching none keeps the stored levelMax, and the
			// parameter comes from GetAfterParam(1).
			level = 1;

			// ランク毎の最大レベルを得る.
			if (m_equipData.rarity == Work.db.rarities[0].id)
			{
				levelMax = Work.csdef.equip[CSDefine.Equip.LEVEL_MAX_N];
			}
			else if (m_equipData.rarity == Work.db.rarities[1].id)
			{
				levelMax = Work.csdef.equip[CSDefine.Equip.LEVEL_MAX_R];
			}
			else if (m_equipData.rarity == Work.db.rarities[2].id)
			{
				levelMax = Work.csdef.equip[CSDefine.Equip.LEVEL_MAX_SR];
			}
			else if (m_equipData.rarity == Work.db.rarities[3].id)
			{
				levelMax = Work.csdef.equip[CSDefine.Equip.LEVEL_MAX_SSR];
			}

			// レベル1の威力・防御力を取得.
			param = m_equipData.GetAfterParam(level);
		}

		// 武器防具の切り替え.
		switch ((EquipType)equipData.equipType)
		{
		// 武器の場合.
		case EquipType.Arms:
			// Weapons switch the root to the arms frame and show attack and critical, while armour
			// below shows defence. Any other equipType sets no counters.
			m_layout.lwf.rootMovie.GotoAndPlay("summary_detail_arms");

			m_layout.SetNumberMovie("_root.arms_lv_counter",		level);
			m_layout.SetNumberMovie("_root.arms_lv_max_counter",	levelMax);
			m_layout.SetNumberMovie("_root.arms_attack_counter",	param);
			m_layout.SetNumberMovie("_root.arms_cost_counter",		equipData.cost);
			m_layout.SetNumberMovie("_root.arms_critical_counter",	equipData.critical);
			m_layout.GotoAndPlayMovie("type_icn_set", Work.db.GetArmsType(equipData.armsType).label);
			break;

		// 防具の場合.
		case EquipType.Protector:
			m_layout.lwf.rootMovie.GotoAndPlay("summary_detail_armor");

			m_layout.SetNumberMovie("_root.armor_lv_counter",		level);
			m_layout.SetNumberMovie("_root.armor_lv_max_counter",	levelMax);
			m_layout.SetNumberMovie("_root.armor_defense_counter",	param);
			m_layout.SetNumberMovie("_root.armor_cost_counter",		equipData.cost);
			m_layout.GotoAndPlayMovie("type_icn_set", Work.db.GetKind(equipData.kind).label);
			break;
		}

		// Both the arms and armour text fields are always filled; the frame chosen above decides
		// which of them the layout uses.
		m_layout.SetText("txt_arms_name",			equipData.name);
		m_layout.SetText("txt_arms_descript",		equipData.skillDesc);
		m_layout.SetText("txt_armor_name",			equipData.name);
		m_layout.SetText("txt_armor_descript",		equipData.skillDesc);
		m_layout.SetText("txt_skill_name",			equipData.skillName);
		m_layout.SetText("txt_skill_detail",		equipData.skillDesc);
		m_layout.SetText("txt_armor_skill_name",	equipData.skillName);

		// 追加スキルのカテゴリ表示.
		if (equipData.skillCate != null)
		{
			// カテゴリ.
			m_layout.SetText("txt_skill_type", equipData.skillCate.name);
			LWF.ColorTransform colorTransform;
			// The first four values come from the category colour and the last four are zero; with
			// no category all eight are zero.
			colorTransform = new LWF.ColorTransform(
				equipData.skillCate.color.r, equipData.skillCate.color.g,
				equipData.skillCate.color.b, equipData.skillCate.color.a,
				0f, 0f, 0f, 0f);
			m_layout.SetColorTransformMovie("skill_type_edge",	colorTransform);
		}
		else
		{
			// カテゴリ.
			m_layout.SetText("txt_skill_type", string.Empty);
			LWF.ColorTransform colorTransform;
			colorTransform = new LWF.ColorTransform(
				0f, 0f, 0f, 0f,
				0f, 0f, 0f, 0f);
			m_layout.SetColorTransformMovie("skill_type_edge",	colorTransform);
		}

		m_layout.GotoAndPlayMovie("rarity_icn_set",		Work.db.GetRarity(equipData.rarity).label);
		m_layout.GotoAndPlayMovie("attribute_icn_set",	Work.db.GetAttribute(equipData.attribute).label);

		// 進化段階の表示.
		if (m_equipData.evoCount > 0)
		{
			// アイコン背景を設定.
			m_layout.GotoAndPlayMovie(
				"evo_icn_set",
				string.Format("evo_step{0:00}", 
				m_equipData.evoCount));

			// 最終進化かどうかを見て、星色を切り替える.
			bool isFinal = (m_equipData.evoCount == m_equipData.evoCountMax);
			// Example: evoCount 3 shows evo_step03, stars evo_icn01 to evo_icn03 and
			// equip_material03. The stars turn gold only when evoCount equals evoCountMax.
			for (int i = 0; i < m_equipData.evoCount; ++i)
			{
				m_layout.GotoAndPlayMovie(
					string.Format("evo_icn{0:00}", (i + 1)),
					isFinal ? "gold" : "silver");
			}

			// 進化素材アイテムの表示.
			m_layout.GotoAndPlayMovie("equip_material_set", string.Format("equip_material{0:00}", m_equipData.evoCount));
		}
		else
		{
			// 進化していない.
			m_layout.GotoAndPlayMovie("evo_icn_set",		"invisible");
			m_layout.GotoAndPlayMovie("equip_material_set",	"invisible");
		}

		// 強化
		if (m_bHave)
		{
			m_layout.GotoAndPlayMovie(kLockName, equipData.favorite ? "lock" : "unlock");
			string btn3set		= "reset";
			// These read the stored level values, not the level 1 values substituted above, and
			// switch a button off once its maximum is reached.
			string btnBuiledUp	= ((m_equipData.level == m_equipData.levelMax) ? "off" : "reset");
			string btnEvo		= ((m_equipData.evoCount == m_equipData.evoCountMax) ? "off" : "reset");
			m_layout.GotoAndPlayMovie("btn_3set",		btn3set);
			m_layout.GotoAndPlayMovie("btn_build_up",	btnBuiledUp);
			m_layout.GotoAndPlayMovie("btn_evo",		btnEvo);
		}
		else
		{
			// For equipment not owned, the lock and buttons are hidden; OnReinforce and
			// OnEvolution also return early through m_bHave.
			m_layout.GotoAndPlayMovie(kLockName,	"invisible");
			m_layout.GotoAndPlayMovie("btn_set",	"invisible");
		}

		// Applies all the frame and text changes with zero elapsed time.
		m_layout.UpdateLWF(0);	// 表示更新.
	}

	// 旧仕様のオープン.
	public void Open(Type type, int equipID, System.Action callback = null)
	{
		// Passes no close callback, so Open replaces any earlier close callback with null.
		Open(type, Work.GetEquip(equipID), callback);
	}

	// 選択が行われたので、装備を変更する.
	private void OnSelected()
	{
		// イベントを呼び出す.
		if (m_callback != null)
		{
			m_callback();
			// Cleared before Close, because Close may wait for the favourite request and be called
			// again from OnFavoriteEnded.
			m_callback = null;
		}

		// オブジェクトを閉じる.
		Close();
	}

	// 強化へ.
	public void OnReinforce()
	{
		if (m_lock || !m_bHave)	return;

		// 強化画面を表示中.
		if (SceneManager.currentSceneName == "EquipReinforce")
		{
			// イベントを呼び出す.
			if (m_callback != null)
			{
				m_callback();
				m_callback = null;
			}

			Close();
		}
		// 表示中では無さそう.
		else
		{
			// Close saves a changed favourite first. The new screen's object is then held in
			// m_lock so the lock guards in this method and in Close return early until then.
			Object screen = UIEquipReinforce.Create(m_reinforcePref, m_equipData);
			Close();
			m_lock = screen;
		}
	}

	// 進化へ.
	public void OnEvolution()
	{
		// Same flow as OnReinforce, for the evolution scene and screen.
		if (m_lock || !m_bHave)	return;

		// 進化画面を表示中.
		if (SceneManager.currentSceneName == "EquipEvolution")
		{
			// イベントを呼び出す.
			if (m_callback != null)
			{
				m_callback();
				m_callback = null;
			}

			Close();
		}
		// 表示中では無さそう.
		else
		{
			Object screen = UIEquipEvolution.Create(m_evolutionPref, m_equipData);
			Close();
			m_lock = screen;
		}
	}

	// 閉じる.
	public void Close()
	{
		// While a request or a newly opened screen is held, back presses and repeat closes are
		// ignored.
		if (m_lock)	return;

		// お気に入りが変更されていた場合通信を行う.
		if (m_equipData != null && m_favoriteDef != m_equipData.favorite)
		{
			// お気に入り登録.
			if (m_equipData.favorite)
			{
				// The returned command object is kept in m_lock and shown by LoadingIcon. The
				// early return keeps the panel open until OnFavoriteEnded.
				m_lock = ApiCommand.SetFavorite(gameObject, m_equipData.serialNo, OnFavoriteEnded);
			}
			// お気に入り解除.
			else
			{
				m_lock = ApiCommand.UnsetFavorite(gameObject, m_equipData.serialNo, OnFavoriteEnded);
			}
			LoadingIcon.Add(m_lock);

			return;
		}

		// 紐付き解除.
		m_equipData = null;

		// ダイアログを閉じるイベントを呼び出す.
		if (m_closeCallback != null)
		{
			// Called once; cleared so a later Close on a reused panel does not run it again.
			m_closeCallback();
			m_closeCallback = null;
		}

		// オブジェクトを破棄するか、非アクティブ状態にする.
		if (m_destroyOnClose)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	// お気にいり変更通信完了.
	private void OnFavoriteEnded(CommandResult result, CommandError error)
	{
		// The baseline is updated and the lock cleared first, so the following Close sees no
		// pending change and completes.
		m_favoriteDef = m_equipData.favorite;
		m_lock = null;
		Close();
	}
}
