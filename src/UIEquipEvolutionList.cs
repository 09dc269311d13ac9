/*
 * Shows the equipment list for picking an evolution base; a selection opens the evolution screen,
 * and back returns to the sub menu. m_lock blocks input while the tutorial or an evolution screen
 * is active. An instance built by Create (m_fixed true) destroys itself on disable or back; any
 * other instance stays.
 */
using UnityEngine;

public class UIEquipEvolutionList : MonoBehaviour
{
	[SerializeField]
	private UIEquipList m_itemList;						//!<アイテムリスト.
	
	/// <summary>進化プレハブ.</summary>
	[SerializeField]
	private GameObject m_evolutionPrefab = null;
	
	/// <summary>サブメニュープレハブ.</summary>
	[SerializeField]
	private GameObject m_subMenuPref = null;

	/// <summary>ロック.</summary>
	private Object m_lock;
	
	/// <summary>前に戻る時に自分を破棄するかを決めるフラグ.</summary>
	private bool m_fixed = false;

	/// <summary>
	/// 一覧画面初期化.
	/// </summary>
	/// <param name="prefab">プレハブ.</param>
	public static UIEquipEvolutionList Create( GameObject prefab )
	{
		UIEquipEvolutionList ui = Utility.Instantiate<UIEquipEvolutionList>( prefab );
		ui.m_fixed = true;
		return ui;
	}

	/// <summary>
	/// 開始時.
	/// </summary>
	void Start()
	{
		if( !Work.tutorial.CheckEndFlag(4)){
			MenuDock.SetActiveAllBtn( false );
			MenuDock.SetActiveBack( false );
			
			// Repeats the tutorial start used by the evolution screen, so whichever screen opens
			// first runs tutorial 4.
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
	}

	/// <summary>
	/// 画面有効プロセス.
	/// </summary>
	void OnEnable()
	{
		// Handlers are added on enable and removed on disable, so a re-enabled list never gets
		// them twice.
		m_itemList.backed += Back;
		m_itemList.selectedOne += OnSelectEquip;

		m_itemList.Open( EquipListType.EvolutionBase );
		
		MenuDock.ShowMarquee( Lang.Get(Lang.Marquee.Evolution) );	//!<テキスト表示
	}

	/// <summary>
	/// 画面無効プロセス.
	/// </summary>
	void OnDisable()
	{
		m_itemList.backed -= Back;
		m_itemList.selectedOne -= OnSelectEquip;
		
		m_itemList.Close();
		if(m_fixed) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// ベース装備選択時.
	/// </summary>
	/// <param name="baseEquip">ベース装備.</param>
	private void OnSelectEquip(EquipData baseEquip )
	{
		if( m_lock ) {
			return;
		}

		// The evolution screen is kept as the lock. It destroys itself when left, and the
		// destroyed object then tests false, so selection works again.
		m_lock = UIEquipEvolution.Create( m_evolutionPrefab, baseEquip, null, this );
	}
	
	/// <summary>
	/// 前に戻る.
	/// </summary>
	public void Back()
	{
		if(m_lock) {
			return;
		}
				
		TransitionManager.Inst.InitLeaveTransition(gameObject,true);
		// The sub menu is created before this list is destroyed.
		Utility.Instantiate<UIMypageSubMenu>( m_subMenuPref );
		if(m_fixed) {
			Destroy(gameObject);
		}
	}
}
