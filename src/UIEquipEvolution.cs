/*
 * Runs the equipment evolution screen. It shows the base equipment, the candidate result and the
 * material slots, then plays a staged animation once the server accepts the evolution. Start loads
 * the LWF layouts and registers the button and movie handlers. SetEquipBefore fills the base side
 * and, unless the base is at its evolution cap, requests materials; the reply fills the slots and
 * the result side. ConfirmEvolution checks level and materials, ExecEvolution calls the server,
 * and SetStep then chains Portal, MovingEvoMaterial, Flash, LvUp and Result through effect
 * callbacks and LWF "end" events. While m_lock holds a popup, request or child screen, most input
 * is ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 進化UI.
/// </summary>
public class UIEquipEvolution : MonoBehaviour
{
	/// <summary>進化の素体側パス.</summary>
	private const string kBeforePath = "_root.evo_befor_item";
	
	/// <summary>進化先装備側パス.</summary>
	private const string kAfterPath = "_root.evo_after_item";
	
	//======================================================================

	/// <summary>メインレイアウト.</summary>
	[SerializeField]
	private LWFObjectEx m_layout = null;
	
	/// <summary>ボタンレイアウト.</summary>
	[SerializeField]
	private LWFObjectEx m_layoutBtnSet = null;

	/// <summary>発射エフェクトレイアウト.</summary>
	[SerializeField]
	private LWFObjectEx m_layoutLight = null;

	/// <summary>エフェクトレイアウト.</summary>
	[SerializeField]
	private LWFObjectEx m_layoutFlash = null;

	/// <summary>レベルアップレイアウト.</summary>
	[SerializeField]
	private LWFObjectEx m_layoutLvUp = null;

	/// <summary>UIコントロール.</summary>
	[SerializeField]
	private UIControl m_control = null;

	/// <summary>装備サムネイル（進化素体）.</summary>
	[SerializeField]
	private EquipThumb m_beforeThumb = null;
	
	/// <summary>装備サムネイル（進化先）.</summary>
	[SerializeField]
	private EquipThumb m_afterThumb = null;

	/// <summary>装備サムネイル（進化素材）.</summary>
	[SerializeField]
	private EvolutionItem[] m_itemThumbs = null;

	/// <summary>2つめ以降の進化素材移動ディレイ秒数.</summary>
	[SerializeField]
	private float m_effectDelaySpan = 0.15f;

	/// <summary>進化発射点補正.</summary>
	[SerializeField]
	private Vector2 m_lightOffset = new Vector2(0.0f,0.0f);

	/// <summary>強化側UIプレハブ.</summary>
	[SerializeField]
	private GameObject m_reinforcePref = null;

	/// <summary>前UIプレハブ.</summary>
	[SerializeField]
	private GameObject m_listPrefab = null;

	/// <summary>進化先の候補装備.</summary>
	private EquipData m_after = null;
	
	/// <summary>装備詳細プレファブ.</summary>
	[SerializeField]
	private GameObject m_detailPrefab = null;

	/// <summary>サブメニュープレハブ.</summary>
	[SerializeField]
	private GameObject m_SubMenuPref = null;

	/// <summary>ドックレイアウト.</summary>
	[SerializeField]
	private LWFObjectEx m_layoutDock = null;

	/// <summary>戻るレイアウト.</summary>
	[SerializeField]
	private LWFObjectEx m_layoutBack = null;

	/// <summary>進化素体.</summary>
	private EquipData m_equipBase;

	/// <summary>素材がたりているか.</summary>
	private bool m_bEnoughEvoMaterial = false;

	/// <summary>前画面オブジェクト.</summary>
	private UIEquipEvolutionList m_itemList;
	
	/// <summary>進化ステップ.</summary>
	private Step m_step;
	
	/// <summary>ロック.</summary>
	private Object m_lock;
	
	/// <summary>前画面復帰コールバック.</summary>
	private System.Action m_closeCallback;

	/// <summary>移動中の進化素材数.</summary>
	private int m_effectCount;

	/// <summary>
	/// 進化ステップ.
	/// </summary>
	private enum Step
	{
		/// <summary>
		/// The declared order matters: the two img_base_tgt handlers in Start compare m_step with
		/// LvUp to decide whether the light effect sits over the base thumbnail (before LvUp) or
		/// the result thumbnail (LvUp and later).
		/// </summary>
		Portal,				//!< ポータル
		MovingEvoMaterial,	//!< 進化素材→進化ベース
		Flash,				//!< 閃光エフェクト
		LvUp,				//!< 経験値光エフェクト
		Result,				//!< 結果：リザルト
	}

	/// <summary>
	/// 進化素材データ.
	/// </summary>
	private class EvoMaterial
	{
		/// <summary>所持数（進化前）.</summary>
		public int num;
		/// <summary>所持数（進化後）.</summary>
		public int have;
		/// <summary>未発見フラグ.</summary>
		public bool discovery;
		
		// Import from user_equip
		public int itemID;
		
		//!< Import from mst_item
		public string name;
		public int attribute;

		/// <summary>
		/// コンストラクタ：パラメータ指定
		/// </summary>
		/// <param name="param">パラメータ.</param>
		public EvoMaterial( CommandResult param )
		{
			// Keys missing from the server entry keep these defaults, and num and have stay at
			// their field default of 0.
			discovery = false;
			itemID = 0;
			name = string.Empty;
			attribute = 0;
			
			foreach( ComValue value in param ) {
				switch( value.Key ) {
				case "item_id":
					itemID = value.GetInt();
					break;
				case "name":
					name = value.GetString();
					break;
				case "num":
					num = value.GetInt();
					break;
				case "user_num":
					have = value.GetInt();
					break;
				case "find_flg":
					discovery = value.GetBool();
					break;
				}
			}

			MasterItem item;	//!< 汎用アイテムデータ(マスターデータ)
			// The attribute comes from the master item table, not the server entry; an unknown
			// itemID leaves it 0. It later picks the colour of the flying effect.
			if( Work.db_master.item.TryGetValue( itemID, out item ) ) {
				attribute = item.attribute;
			}		
		}

		/// <summary>
		/// コンストラクタ：パラメータなし.
		/// </summary>
		public EvoMaterial()
		{
			num = have = 0;
			discovery = false;
			itemID = 0;
			name = string.Empty;
			attribute = 0;
		}
	}

	/// <summary>
	/// 進化素材クラス.
	/// </summary>
	[System.Serializable]
	private class EvolutionItem
	{
		/// <summary>
		/// itemThumb stays in its slot while movingThumb is the copy that flies to the base
		/// thumbnail during MovingEvoMaterial.
		/// </summary>
		public ItemThumbnail itemThumb = null;		//!< アイテムサムネイル
		public ItemThumbnail movingThumb = null;	//!< 移動するアイテムサムネイル
		public string mcPath = string.Empty;		//!< ムービークリップパス	
		public string thumbPath = string.Empty;		//!< サムネイルのパス
		public LWFObjectEx layoutCounter = null;	//!< 決定後の枚数

		/// <summary>
		/// material and effect are filled at runtime by the server reply or the evolution-cap path,
		/// and by SetStep.
		/// </summary>
		[HideInInspector]
		public EvoMaterial material = null;			//!<アイテム情報
		[HideInInspector]
		public ReinforceEffect effect = null;		//!<移動エフェクト

		/// <summary>
		/// サムネイルのローカル座標プロパティ.
		/// </summary>
		public Vector3 thumbLocalPos {
			get { return itemThumb.transform.localPosition; }
			// The setter changes only x and y, so the thumbnail keeps its z.
			set { Utility.SetLocalXY(itemThumb.transform, (Vector2)value); }
		}
		
		/// <summary>
		/// サムネイルのローカル座標を初期化.
		/// </summary>
		/// <param name="layout">レイアウト.</param>
		public void InitThumb( LWFObjectEx layout )
		{
			layout.AddMovieEventHandler( mcPath + thumbPath
			                            , null, null, null, null
			                            , delegate(LWF.Movie m) {
														// Converts the slot movie's position to global LWF
														// coordinates and negates y, the same conversion the
														// thumbnail handlers in Start use, so the Unity
														// thumbnail follows the layout.
														LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x,m.y));
														thumbLocalPos = new Vector2(pos.x,-pos.y);
			                            }
			                            , null, null );
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="prefab">プレハブ.</param>
	/// <param name="equipBase">基礎装備.</param>
	/// <param name="closeCallback">終了コールバック.</param>
	/// <param name="list">リスト.</param>
	public static UIEquipEvolution Create( GameObject prefab, EquipData equipBase, System.Action closeCallback=null, UIEquipEvolutionList list =null )
	{
		// Instantiate already runs Awake and OnEnable before these fields are set, so the first
		// OnEnable sees a null m_equipBase; Start does the first SetEquipBefore.
		UIEquipEvolution ui = Utility.Instantiate< UIEquipEvolution >( prefab );
		ui.m_closeCallback = closeCallback;
		ui.m_equipBase = equipBase;
		return ui;
	}

	/// <summary>
	/// 進化画面初期化.
	/// </summary>
	IEnumerator Start()
	{
		// Until tutorial flag 4 is finished, dock buttons are disabled and the tutorial starts.
		// Its callback plays the skit and adds header locks keyed by the skit object. When the
		// skit ends, those locks are removed, the dock comes back and the flag is ended. m_lock
		// holds each stage in turn, so screen input stays blocked throughout.
		if( !Work.tutorial.CheckEndFlag(4)){
			MenuDock.SetActiveAllBtn( false );
			MenuDock.SetActiveBack( false );
			
			m_lock = Work.tutorial.StartFlag( 4, gameObject, ()=>{
				m_lock = SkitPlayer.Create( "evolution01", ()=>{
					MenuDock.SetActiveAllBtn( true );
					MenuDock.SetActiveBack( true );
					
					HomeHeader.RemoveAlertLock( m_lock );
					HomeHeader.RemoveProfileLock( m_lock );
					HomeHeader.RemoveShopLock( m_lock );
					
					m_lock = Work.tutorial.EndFlag(4,gameObject);
					LoadingIcon.Add( m_lock );
				});
				
				HomeHeader.AddAlertLock( m_lock );
				HomeHeader.AddProfileLock( m_lock );
				HomeHeader.AddShopLock( m_lock );

				
			});
			LoadingIcon.Add( m_lock );	
		}
				// レイアウト読み込み
		m_layout.Load( m_layout.lwfName, false );
		m_layout.SetNumberMovie( "_root.evo_cost_counter", 0, false );

		// ボタンイベント登録(TouchRelase)
		m_layout.AddButtonReleaseHandler( "_root.btn_back.in_hit_btn_back", Back );
		m_layout.AddButtonReleaseHandler( kBeforePath + ".btn_change_base.in_hit_btn_basechange", OnBaseSelect );
		m_layout.AddButtonReleaseHandler( "in_hit_btn_build_up", OnReinforce );

		// 装備サムネイル初期化
		m_beforeThumb.Clear();
		m_afterThumb.Clear();
		
		// Keeps the base thumbnail on the img_base_tgt movie. Before LvUp the light effect also
		// tracks this point, shifted by m_lightOffset.
		m_layout.AddMovieEventHandler(  kBeforePath + ".img_base_tgt", null, null, null, null
		                              , (LWF.Movie m)=>{
												LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x,m.y));
												Utility.SetLocalXY(m_beforeThumb.transform, pos.x, -pos.y);
												if(m_step<Step.LvUp){
													Utility.SetLocalXY(m_layoutLight.transform, pos.x, -pos.y);	
													m_layoutLight.transform.Translate(m_lightOffset);
												}
		                                }
		                              , null, null );

		
		m_layout.AddMovieEventHandler(  kAfterPath + ".img_base_tgt", null, null, null, null
		                              , (LWF.Movie m)=>{
												LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x,m.y));
												Utility.SetLocalXY(m_afterThumb.transform, pos.x, -pos.y);
												// From LvUp onward the light effect moves to the
												// result side, so the level-up glow plays over the
												// evolved equipment.
												if(m_step>=Step.LvUp ){
													Utility.SetLocalXY(m_layoutLight.transform, pos.x, -pos.y);	
													m_layoutLight.transform.Translate(m_lightOffset);
												}
		                                }
		                              , null, null );

		
		// 発射エフェクト初期化
		m_layoutLight.Load( m_layoutLight.lwfName, false );

		// フラッシュエフェクト情報
		m_layoutFlash.Load( m_layoutFlash.lwfName, false );
		m_layoutFlash.GotoAndPlayMovie( "_root", "invisible", false );
		// The flash and level-up movies end by raising "end", which advances the sequence: Flash
		// leads to LvUp, and LvUp leads to Result.
		m_layoutFlash.AddEventHandler("end", (LWF.Movie movie, LWF.Button button)=>{ SetStep(Step.LvUp); });

		// レベルアップエフェクト情報		
		m_layoutLvUp.Load( m_layoutLvUp.lwfName, false );
		m_layoutLvUp.AddEventHandler("end", (LWF.Movie movie, LWF.Button button)=>{ SetStep(Step.Result); });
				
		// 進化素材関連
		foreach( EvolutionItem item in m_itemThumbs ) {
			item.InitThumb( m_layout );
			item.layoutCounter.Load( item.layoutCounter.lwfName, false );	//!<まとわりついている枚数テキスト
			
			// Each slot first shows the reward frame for rarity 0; SetEvoMaterialList later
			// replaces it with the material's own rarity. The "rarity_" prefix is stripped so the
			// label maps onto an "item_reward_" frame name.
			string rarity = Work.db.GetRarity( 0 ).label;
			m_layout.GotoAndPlayMovie( ( item.mcPath + ".evo_material_tgt"), "item_reward_" + rarity.Replace( "rarity_", string.Empty ),false );
		}

		// 進化素材
		string hitPath = "_root.evo_material{0}.in_hit_btn_evo_material";
		// Hit areas 1 to 5 map to m_itemThumbs[0] to [4], so the serialized array needs at least
		// five entries for these taps.
		m_layout.AddButtonReleaseHandler( string.Format(hitPath,1), ()=>{ OpenEvoMaterialInfo( m_itemThumbs[0] ); } );
		m_layout.AddButtonReleaseHandler( string.Format(hitPath,2), ()=>{ OpenEvoMaterialInfo( m_itemThumbs[1] ); } );
		m_layout.AddButtonReleaseHandler( string.Format(hitPath,3), ()=>{ OpenEvoMaterialInfo( m_itemThumbs[2] ); } );
		m_layout.AddButtonReleaseHandler( string.Format(hitPath,4), ()=>{ OpenEvoMaterialInfo( m_itemThumbs[3] ); } );
		m_layout.AddButtonReleaseHandler( string.Format(hitPath,5), ()=>{ OpenEvoMaterialInfo( m_itemThumbs[4] ); } );

		// 進化ボタン構築
		m_layoutBtnSet.Load( m_layoutBtnSet.lwfName, false );
		m_layoutBtnSet.AddButtonReleaseHandler( "in_hit_btn_evo", ConfirmEvolution );

		// 進化先
		SetEquipAfter( null );

		// 初期状態
		if( m_equipBase != null ) {
			// Without a base equipment the screen cannot work, so it opens the base list instead
			// and removes itself.
			SetEquipBefore( m_equipBase );
		}else{
			UIEquipEvolutionList.Create(m_listPrefab);
			Destroy(gameObject);
		}
		yield break;
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		// While materials fly, each moving thumbnail is placed on its effect's current centre
		// every frame. Empty slots and slots without an effect are skipped.
		if ( m_step == Step.MovingEvoMaterial ) {
			foreach ( EvolutionItem item in m_itemThumbs ) {
				if ( item.material.itemID == 0 || item.effect == null )
					continue;
				Utility.SetXY(item.movingThumb.gameObject.transform,item.effect.GetCenterPos());
			}
		}
	}

	/// <summary>
	/// デストラクタ代替.
	/// </summary>
	void OnDestroy()
	{
		// The callback is cleared after its call so it runs only once.
		if( m_closeCallback != null ) {
			m_closeCallback();
			m_closeCallback = null;
		}
	}

	/// <summary>
	/// 画面有効プロセス.
	/// </summary>
	void OnEnable()
	{
		// Re-enabling redraws the base and, below the evolution cap, requests the material list
		// again.
		if( m_equipBase != null ) {
			SetEquipBefore( m_equipBase );
		}

		InputEvent.hold += OnTapHold;

		MenuDock.ShowMarquee( Lang.Get(Lang.Marquee.Evolution) );
	}

	/// <summary>
	/// 画面無効プロセス.
	/// </summary>
	void OnDisable()
	{
		InputEvent.hold -= OnTapHold;

		// Disabling ends the screen: the object is destroyed rather than kept for reuse.
		Destroy( gameObject );
	}

	/// <summary>
	/// ステップ切り替え.
	/// </summary>
	/// <param name="step">ステップ.</param>
	private void SetStep( Step step )
	{
		// Every branch except Portal sets up what raises the next step: an effect callback, an LWF
		// "end" event, or a direct call.
		m_step = step;
		
		switch( m_step ) {
		case Step.Portal:					// ポータル画面
			// 発射エフェクト非表示
			m_layoutLight.gameObject.SetActive( false );
			
			// メインレイアウト表示
			m_layout.gameObject.SetActive( true );
			m_layoutBtnSet.gameObject.SetActive( true );
			break;
		case Step.MovingEvoMaterial:		// 進化素材飛行開始
			
			// Touch stays off from here until the Result step calls Validate.
			InputEvent.Invalidate(); //!<タッチさせない
			m_effectCount = 0;	
			// Launches are staggered. With a span of 0.15, the first material waits 0.15 s, the
			// second 0.30 s, the third 0.45 s.
			float delay = m_effectDelaySpan;

			// Launch points are the main layout's world position plus each slot's local thumbnail
			// position; every effect targets the base thumbnail.
			Vector3 basePos = m_layout.transform.position;
			
			m_layoutLight.GotoAndPlayMovie( "_root", "begin", false );
			m_layoutLight.gameObject.SetActive( true );

			foreach( EvolutionItem item in m_itemThumbs ) {	//!<初期化
				if( item.material.itemID == 0 )
					continue;
				
				// m_effectCount counts live effects; OnMovingEvoMaterialEnd decrements it to tell
				// when the last one lands.
				m_effectCount++;
				item.movingThumb.gameObject.SetActive(true);
				Utility.SetLocalXY( item.movingThumb.transform, (Vector2)item.thumbLocalPos );
				
				item.effect = ReinforceEffect.Create(	// ドットを作成
				    basePos +item.thumbLocalPos					// 発射位置
				  , m_beforeThumb.transform.position			// ターゲット位置	
				  , item.material.attribute						// 表示色	
				  , delay										// 待ち時間
				  , 0.5f										// アニメ時間
				  , OnMovingEvoMaterialEnd						// コールバック	
				);

				delay += m_effectDelaySpan;
			}
			// With no materials no callback would ever arrive, so the sequence jumps straight to
			// Flash.
			if( m_effectCount == 0 ) {
				SetStep( Step.Flash );
			}
			break;
		case Step.Flash:	//!<飛び切った直後			// 進化素材飛行終了
			foreach( EvolutionItem item in m_itemThumbs ) {
				if( item.material.itemID == 0 )
					continue;
				// The flying copies are hidden once all have arrived, just before the flash movie
				// plays.
				item.movingThumb.gameObject.SetActive(false);
			}
			m_layoutFlash.GotoAndPlayMovie( "_root", "flash_start", false );
			break;
		case Step.LvUp:			// レベルアップ演出開始
			// The light replays now that the handler places it over the result thumbnail.
			m_layoutLight.GotoAndPlayMovie( "_root", "begin", false );
			m_layoutLvUp.GotoAndPlayMovie( "_root.build_up_pop_base", "evo_start", false );
			break;
		case Step.Result:			// 結果表示
			// Input comes back on. SetEquipBefore redraws with the data ExecEvolution imported
			// into m_equipBase, resets the step to Portal, and fetches materials for the next
			// evolution or shows the cap popup.
			InputEvent.Validate(); //!<タッチ有効
			SetEquipBefore( m_equipBase );
			m_control.SetInvalid( false );
			break;
		}
	}
	
	/// <summary>
	/// 進化元の設定.
	/// </summary>
	/// <param name="equip">装備.</param>
	private void SetEquipBefore( EquipData equip )
	{
		m_equipBase = equip;
			
		// Calling this with a null equip throws here, so callers pass a non-null base.
		m_layout.SetText( kBeforePath + ".txt_name", equip.name );

		m_layout.GotoAndPlayMovie( kBeforePath + ".rarity_icn_set", Work.db.GetRarity(equip.rarity).label, false );
		m_layout.GotoAndPlayMovie( kBeforePath + ".attribute_icn_set", Work.db.GetAttribute(equip.attribute).label, false );
		m_layout.SetNumberMovie( kBeforePath + ".lv_counter", equip.level, false );
		m_layout.SetNumberMovie( kBeforePath + ".lv_max_counter", equip.levelMax, false );

		// Shows the evolution count as icons. For example, 2 of a 3 maximum plays "evo_step02"
		// with evo_icn01 and evo_icn02 silver; at 3 of 3 all three turn gold.
		if( equip.evoCount > 0 ) {
			string basePath = kBeforePath + ".evo_icn_set";
			m_layout.GotoAndPlayMovie( basePath, string.Format( "evo_step{0:00}", equip.evoCount ), false );
			bool gold = (equip.evoCount == equip.evoCountMax);
			for( int i=0; i<equip.evoCount; i++ ) {
				m_layout.GotoAndPlayMovie( basePath + string.Format(".evo_icn{0:00}",i+1), gold ? "gold":"silver", false );
			}
		}else{
			 m_layout.GotoAndPlayMovie( kBeforePath + ".evo_icn_set", "invisible", false ); //進化回数＝０なら表示しない
		}

		if(equip.evoCount > 0){
			m_layout.GotoAndPlayMovie(kBeforePath + ".equip_material_set", string.Format("equip_material{0:00}",equip.evoCount),false);
		}else{
			m_layout.GotoAndPlayMovie(kBeforePath + ".equip_material_set", "invisible",false);
		}

		// Resetting to Portal here also hides the light effect and reshows the evolve button
		// layout.
		SetStep(Step.Portal);

		m_beforeThumb.SetEquip( equip );

		// 未最終進化なら、APIを叩く
		if( m_equipBase.evoCount < m_equipBase.evoCountMax ) {
			m_lock = ApiCommand.GetAwakeMaterial( gameObject, m_equipBase.serialNo, OnReceiveEvolutionEvoMaterial );
			LoadingIcon.Add( m_lock );
		}else{
			for(int j=0;j < m_itemThumbs.Length;j ++){
				m_itemThumbs[j].material = new EvoMaterial( );
			}
			
			SetEvoMaterialList();
			
			SetEquipAfter( m_equipBase );

			m_lock = MessagePopup.Check( Lang.Get( Lang.Equip.EvolutionLimit ), ()=>{
				// m_lock is cleared first because OnBaseSelect returns early while a lock is held.
				m_lock = null;
				OnBaseSelect();
			}, Lang.Get( Lang.Equip.EvolutionTitle ), false, true );
		}
	}
	
	/// <summary>
	/// 進化先の設定.
	/// </summary>
	/// <param name="equip">装備.</param>
	private void SetEquipAfter( EquipData equip )
	{
		// A null equip blanks the result side; Start and an empty server reply use this.
		if( equip == null ) {
			m_layout.SetText( "txt_name2", string.Empty );
			m_layout.SetText( kAfterPath + ".txt_skill_name", string.Empty );
			m_layout.GotoAndPlayMovie( kAfterPath, "arms", false );
			m_layout.SetNumberMovie( kAfterPath + ".arms_critical_counter", 0, false );
			m_layout.SetNumberMovie( kAfterPath + ".lv_counter", 0, false );
			m_layout.SetNumberMovie( kAfterPath + ".arms_armor_counter", 0, false );
			m_layout.GotoAndPlayMovie( kAfterPath + ".evo_icn_set","invisible", false );
			m_layout.GotoAndPlayMovie( kAfterPath + ".equip_material_set", "invisible", false);

			m_afterThumb.Clear();
		}else{
			m_layout.SetText( "txt_name2",equip.name );
			m_layout.GotoAndPlayMovie( kAfterPath, equip.GetLabel(), false );
			m_layout.GotoAndPlayMovie( kAfterPath + ".rarity_icn_set", Work.db.GetRarity(equip.rarity).label, false );
			m_layout.GotoAndPlayMovie( kAfterPath + ".attribute_icn_set", Work.db.GetAttribute(equip.attribute).label, false );
			// The result side pairs the base's current level and maximum with the evolved
			// equipment's level and maximum.
			m_layout.SetNumberMovie( kAfterPath + ".lv_counter",m_equipBase.level, false );
			m_layout.SetNumberMovie( kAfterPath + ".lv_max_counter",m_equipBase.levelMax, false );
			m_layout.SetNumberMovie( kAfterPath + ".lv_after_counter",equip.level, false );
			m_layout.SetNumberMovie( kAfterPath + ".lv_after_max_counter",equip.levelMax, false );
			
			if( equip.evoCount > 0 ) {
				string basePath = kAfterPath + ".evo_icn_set";
				m_layout.GotoAndPlayMovie( basePath, string.Format( "evo_step{0:00}", equip.evoCount ), false );
				bool gold = (equip.evoCount == equip.evoCountMax);
				for( int i=0; i<equip.evoCount; i++ ) {
					m_layout.GotoAndPlayMovie( basePath + string.Format(".evo_icn{0:00}",i+1), gold ? "gold":"silver", false );
				}
			}else{
				m_layout.GotoAndPlayMovie( kAfterPath + ".evo_icn_set", "invisible", false );//進化回数 0 なら表示しない
			}

			if(equip.evoCount > 0){
				m_layout.GotoAndPlayMovie(kAfterPath + ".material_set", string.Format("equip_material{0:00}",equip.evoCount),false);
			}else{
				m_layout.GotoAndPlayMovie(kAfterPath + ".material_set", "invisible",false);
			}

			m_afterThumb.SetEquip( equip );
		}

		// 進化ボタン切り替え
		bool enable = (m_equipBase != null && equip != null 
		               && m_equipBase.evoCount != m_equipBase.evoCountMax		
		               && m_equipBase.level == m_equipBase.levelMax 			//!<レベルがマックス
		               && m_bEnoughEvoMaterial );								//!<素材がある
		m_layoutBtnSet.GotoAndPlayMovie( "btn_evo", enable ? "normal" : "off", false );
	}
	
	/// <summary>
	/// 進化素材リスト更新.
	/// </summary>
	private void SetEvoMaterialList()
	{
		// Assumes enough material until some slot proves short; an all-empty list therefore counts
		// as enough.
		m_bEnoughEvoMaterial = true;	// まず素材は足りている前提に

		foreach( EvolutionItem item in m_itemThumbs ) {
			if( item.material.itemID != 0 ) {
				
				#region 素材がそろっているかチェック
				// miss is owned minus required. For example, owning 3 of a required 5 gives -2, so
				// the slot is grayed and evolution is blocked. The after counter shows this
				// difference.
				int miss = item.material.have - item.material.num;
				if( miss < 0 ) {
					// 進化素材足りない
					m_layout.GotoAndPlayMovie( item.mcPath, "material_find", false );
					item.itemThumb.SetColor( Color.gray );

					m_bEnoughEvoMaterial = false;	// 素材が足りていない
				}else{
					// 足りている
					m_layout.GotoAndPlayMovie( item.mcPath, "material_have", false );
					item.itemThumb.SetColor( Color.white );
				}
				#endregion
				
				// 汎用アイテムレアリティを取得
				string rarity = Work.db.GetRarity( Work.db_master.item[item.material.itemID].rarity ).label;
				
				m_layout.GotoAndPlayMovie( ( item.mcPath + ".evo_material_tgt"), "item_reward_" + rarity.Replace( "rarity_", string.Empty ),false );
				
				item.layoutCounter.gameObject.SetActive( true );	//現在の枚数(whiteの塊)
				item.layoutCounter.SetNumberMovie( "_root.material_have_counter", item.material.num , false );
				m_layout.SetNumberMovie( ( item.mcPath + ".evo_mats_before_counter"), item.material.have, false );
				m_layout.SetNumberMovie( ( item.mcPath + ".evo_mats_after_counter"), miss, false );

				// 素材サムネイルの設定
				item.itemThumb.gameObject.SetActive( true );
				// Both the static and the flying thumbnail show the same item so the animation
				// matches the slot.
				item.itemThumb.SetItem( item.material.itemID, ItemThumbnail.Type.Item );
				item.movingThumb.SetItem ( item.material.itemID, ItemThumbnail.Type.Item );
			}else{
				// 素材なし
				item.layoutCounter.gameObject.SetActive( false );	//現在の枚数(whiteの塊)
				m_layout.GotoAndPlayMovie( item.mcPath, "item_none", false );
				m_layout.SetNumberMovie( ( item.mcPath + ".evo_mats_before_counter" ), 0 , false );
				m_layout.SetNumberMovie( ( item.mcPath + ".evo_mats_after_counter" ), 0, false );
				item.itemThumb.Clear();
				item.itemThumb.gameObject.SetActive( false );
				item.movingThumb.Clear();
			}
		}
	}
	
	/// <summary>
	/// 進化素材レシーブ時.
	/// </summary>
	/// <param name="result">結果.</param>
	/// <param name="error">エラー.</param>
	private void OnReceiveEvolutionEvoMaterial( CommandResult result, CommandError error )
	{
		// On error nothing changes: the slots and result side keep their previous content.
		if( error != null ) {
			return;	//ステップ変わらず
		}
		
		m_after = null;
		foreach( ComValue param in result ) {
			switch( param.Key ) {
					
			case "material_list":					// 進化素材リスト[List]
				// Entries fill slots in server order, so the list must not be longer than
				// m_itemThumbs; remaining slots get empty materials.
				int cnt = 0;
				foreach( CommandResult mate in param.GetChildren() ) {
					m_itemThumbs[cnt].material = new EvoMaterial( mate );
					cnt++;
				}
				
				// 足りないところは空の素材で補完しておく
				for(; cnt<m_itemThumbs.Length; cnt++ ) {
					m_itemThumbs[cnt].material = new EvoMaterial();
				}
				break;
			case "equip":							// 装備データ[DATA]
				m_after = EquipData.Create( param.GetChild() );
				break;
			}
		}
		
		// Materials go first because SetEquipAfter reads m_bEnoughEvoMaterial to enable the
		// button.
		SetEvoMaterialList();	//ここで各パーツ毎に素材の説明が入る
		SetEquipAfter( m_after );	//!<ここで初めに検索した進化先を入れる
	}
	
	/// <summary>
	/// 進化確認.
	/// </summary>
	private void ConfirmEvolution()
	{
		// Only the idle Portal step accepts a request, so taps during the animation cannot start a
		// second evolution.
		if( m_step != Step.Portal )
			return;	//(複数掛ける不都合回避)
		
		if( m_lock == null ) {
			if( m_equipBase.evoCount == m_equipBase.evoCountMax ) {
				m_lock = MessagePopup.Check( Lang.Get(Lang.Equip.ErrorCantEvolute3), null, Lang.Get(Lang.Equip.EvolutionTitle), false, true );
			}else{
				// Both failures can show together. Below max level with too few materials gives
				// the level message, a newline, then the material message.
				string text = string.Empty;
				if( m_equipBase.level < m_equipBase.levelMax ) {
					text += Lang.Get(Lang.Equip.ErrorCantEvolute2) + "\n";
				}
				if( !m_bEnoughEvoMaterial ) {
					text += Lang.Get(Lang.Equip.ErrorCantEvolute1);
				}
				
				// レベルと素材の少なくとも一方がNG
				if( !string.IsNullOrEmpty( text ) ) {
					m_lock = MessagePopup.Check( text, null, Lang.Get(Lang.Equip.EvolutionTitle), false, true );
					return;
				}
				
				// 進化したい
				m_lock = MessagePopup.YesNo( Lang.Get(Lang.Equip.EvolutionConfirm), (()=>{
					ExecEvolution();
				}), null, Lang.Get(Lang.Equip.EvolutionTitle), false, true );
			}
		}
	}

	
	/// <summary>
	/// 進化させる.
	/// </summary>
	private void ExecEvolution()
	{
		// Screen control is blocked for the request and stays blocked through the animation until
		// Result, or until an error arrives.
		m_control.SetInvalid( true );

		m_lock = ApiCommand.AwakeEquip( gameObject, m_equipBase.serialNo, (CommandResult result, CommandError error)=>{

			if (error != null) {
				//!<エラー.
				m_control.SetInvalid( false );//!<タッチを解除
				return;
			}

			if( result != null ) {
				
				foreach( ComValue param in result ) {
					switch( param.Key ) {
					case "equip":
						// The new equipment data is imported into m_equipBase itself, so the
						// Result step's SetEquipBefore shows the evolved equipment.
						param.Export( m_equipBase.Import );
						break;
					case "user":
						param.Export( Work.userData.Import );
						break;
					}
				}
				SetStep( Step.MovingEvoMaterial );	//!<次のステップへ
			}
		} );
		LoadingIcon.Add( m_lock );
	}
	
	/// <summary>
	/// 素材移動完了時.
	/// </summary>
	private void OnMovingEvoMaterialEnd()
	{
		// Each landing effect calls this once; "vib" plays per arrival, and the last one moves on
		// to Flash.
		m_effectCount --;
		m_layoutLight.GotoAndPlayMovie( "_root", "vib", false );
		if ( m_effectCount == 0 ) {	//!<終了
			SetStep(Step.Flash);	//!<次のステップへ
		}
	}
	
	/// <summary>
	/// 素材詳細表示.
	/// </summary>
	/// <param name="item">アイテム.</param>
	private void OpenEvoMaterialInfo( EvolutionItem item )
	{
		// Empty slots, and any tap while a popup or request holds the lock, open nothing.
		if( m_lock != null || item.material == null || item.material.itemID == 0 )
			return;
		
		// The detail screen becomes the lock until it is gone.
		m_lock = UIItemDetail.Create( item.material.itemID );
	}

	/// <summary>
	/// 強化ボタンクリック時.
	/// </summary>
	private void OnReinforce()
	{
		TransitionManager.Inst.InitLeaveTransition(gameObject,true);
		// The reinforce screen receives the same base equipment.
		UIEquipReinforce.Create( m_reinforcePref, m_equipBase );
	}

	/// <summary>
	/// 装備長押し時.
	/// </summary>
	private void OnTapHold( InputEventData e )
	{
		// Long-press opens details only when nothing holds the lock, the touch missed UI elements,
		// and m_control reports control.
		if(m_lock == null && !e.touchUI && m_control.hasControl ) {
			EquipThumb thumb = GetThumb( e.pos );
			if(thumb) {
				EquipData equip = Work.GetEquip(thumb.equipID);
				if(equip != null) {
					m_lock = UIEquipDetail.Create(m_detailPrefab,UIEquipDetail.Type.Equippable, equip);
				}
				
			}
		}
	}

	/// <summary>
	/// 装備サムネイル取得.
	/// </summary>
	/// <returns>The thumb.</returns>
	/// <param name="pos">Position.</param>
	private EquipThumb GetThumb( Vector2 pos )
	{
		// Both hits require a base equipment to be set; the result thumbnail is reachable only
		// then.
		if(m_beforeThumb.equipID != 0 && m_beforeThumb.Contains( pos ) ) {
			return m_beforeThumb;	//現状の装備
		}
		
		if(m_beforeThumb.equipID != 0 && m_afterThumb.Contains( pos ) ) {
			return m_afterThumb;	//進化先の装備	
		}
		return null;
	}

	/// <summary>
	/// ベース選択時.
	/// </summary>
	private void OnBaseSelect()
	{
		// m_lock is a UnityEngine.Object, so this test is false once the locking object has been
		// destroyed, not only when it is null.
		if( m_lock ) {
			return;
		}
		
		TransitionManager.Inst.InitLeaveTransition(gameObject,true);

		// The list is created only if this screen holds no reference to one; either way this
		// screen then removes itself.
		if( m_itemList == null ) {
			m_itemList = UIEquipEvolutionList.Create( m_listPrefab );
			m_lock = m_itemList;
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// 戻る.
	/// </summary>
	public void Back()
	{
		if( m_lock ) {
			return;
		}
		TransitionManager.Inst.InitLeaveTransition(gameObject,true);
		// Destroying the screen runs OnDestroy, which fires the close callback.
		Destroy(gameObject);
	}
}
