/*
 * Battle revive dialog. Create instantiates the prefab and stores the revive and retire callbacks.
 * Start loads the layout, turns m_digitMax into a limit, and draws with Init. No switches between
 * the revive offer and a last confirmation. Yes runs the revive callback from the offer, or the
 * retire callback from the confirmation, then closes.
 */
using System;
using UnityEngine;

public class UIRevivePopup : MonoBehaviour
{
	[SerializeField]
	private LWFObjectEx m_layout;
	[SerializeField]
	private int m_digitMax;
	
	private Action m_reviveCallback;
	private Action m_retireCallback;
	
	private bool m_lastConfirm;

	private string m_itemName;
	
	public static UIRevivePopup Create( Action revive = null, Action retire = null )
	{
		var pref = PrefabCache.Load( "Battle/RevivePopup" );
		return Create( pref, revive, retire );
	}
	
	public static UIRevivePopup Create( GameObject pref, Action revive = null, Action retire = null )
	{
		UIRevivePopup myObj = Utility.Instantiate<UIRevivePopup>(pref);
		
		myObj.m_reviveCallback = revive;
		myObj.m_retireCallback = retire;

		return myObj;
	}
	
	private void Start()
	{
		m_layout.Load( m_layout.lwfName );

		m_layout.AddButtonReleaseHandler( "in_hit_btn_no", OnNo );
		m_layout.AddButtonReleaseHandler( "in_hit_btn_yes", OnYes );

		m_itemName = Work.db_master.item[1].name;
	
		// NOTE: m_digitMax（桁数）を表示できる最大値に変換.
		int n = 1;
		// For example, 3 digits gives 999; 0 digits gives 0.
		for( var i = 0; i < m_digitMax; ++i )
			n *= 10;
		m_digitMax = n - 1;
	
		Init();
	}
	
	private void Init()
	{
		var root = "_root.limit_popup";

		var mov = "battle_continue";
		var ttl = string.Empty;
		var txt = string.Empty;
		
		if( m_lastConfirm )
		{
			ttl = Lang.Get(Lang.Battle.ReviveConfirmTitle);
			txt = Lang.Get(Lang.Battle.ReviveConfirm);
		}
		else
		{
			ttl = Lang.Get(Lang.Battle.ReviveTitle);
			// The item name comes from entry 1 of the master item table, with 100 as the second
			// format argument.
			txt = Lang.Format(Lang.Battle.Revive,m_itemName,100);
		}

		m_layout.Init();
		m_layout.GotoAndPlayMovie( root, mov );
		m_layout.SetText( root + ".txt_ttl", ttl );
		m_layout.SetText( "txt_content", txt );
		// Clamped so the value fits the counter; a balance of 12345 with 3 digits shows 999.
		m_layout.SetNumberMovie( root + ".comitem_counter", Mathf.Clamp(Work.userData.ruby,0,m_digitMax) );
		
		m_layout.UpdateLWF( 0.0f, int.MinValue, int.MinValue );
	}
		
	/// <summary>
	/// Ignored until the layout has loaded.
	/// </summary>
	public void SetCountdown(int sec)
	{
		if( m_layout.isLoaded )
		{
			m_layout.SetNumberMovie( "_root.limit_popup.revival_counter", sec );
		}
	}

	private void OnYes()
	{
		if( m_lastConfirm )
		{
			if( m_retireCallback != null )
				m_retireCallback();
		}
		else
		{
			if( m_reviveCallback != null )
				m_reviveCallback();
		}

		Close();
	}

	private void OnNo()
	{
		// Flips between the two texts, so No on the confirmation returns to the offer.
		m_lastConfirm = !m_lastConfirm;
		Init();
	}

	public void Close()
	{
		// Clearing the callbacks means no later Yes can run them.
		m_reviveCallback = null;
		m_retireCallback = null;
		
		if(this.gameObject != null)
			Destroy( this.gameObject );
	}
}
