/*
 * Shows the equipment list in reinforce-base mode and opens the reinforce screen for the picked
 * item. On enable it hooks the list's events and opens the list; on disable it unhooks them and
 * closes the list. m_lock holds the reinforce screen, so further picks and Back are ignored while
 * that screen is open.
 */
using UnityEngine;

/// <summary>
/// 強化のベース装備を選ぶ一覧.
/// </summary>
public class UIEquipReinforceList : MonoBehaviour
{
	[SerializeField]
	private UIEquipList m_itemList;						//!<アイテムリスト.

	/// <summary>強化プレハブ.</summary>
	[SerializeField]
	private GameObject m_reinforcePrefab = null;

	/// <summary>サブメニュープレハブ.</summary>
	[SerializeField]
	private GameObject m_subMenuPref = null;

	/// <summary>ロック.</summary>
	private Object m_lock;

	/// <summary>前に戻る時に自分を破棄するかを決めるフラグ.</summary>
	private bool m_fixed = false;

	/// <summary>
	/// 一覧画面生成.
	/// </summary>
	public static UIEquipReinforceList Create( GameObject prefab, bool destroyOnBack )
	{
		UIEquipReinforceList ui = Utility.Instantiate<UIEquipReinforceList>( prefab );
		// m_fixed makes both disabling and Back destroy this object.
		ui.m_fixed = destroyOnBack;
		return ui;
	}

	void OnEnable()
	{
		m_itemList.backed += Back;
		m_itemList.selectedOne += OnSelectEquip;

		m_itemList.Open( EquipListType.ReinforceBase );

		MenuDock.ShowMarquee( Lang.Get(Lang.Marquee.Reinforce) );
	}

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
	private void OnSelectEquip( EquipData baseEquip )
	{
		if( m_lock ) {
			return;
		}

		// The reinforce screen is the lock until it is closed.
		m_lock = UIEquipReinforce.Create( m_reinforcePrefab, baseEquip, null, this );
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
		// Back leaves through a transition and brings up the my-page sub menu in place of this
		// screen.
		Utility.Instantiate<UIMypageSubMenu>( m_subMenuPref );
		if(m_fixed) {
			Destroy(gameObject);
		}
	}
}
