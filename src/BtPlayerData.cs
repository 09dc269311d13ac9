/*
 * Holds one battle participant, player or NPC, on top of UserBase: life, slot, weapon, turn, phase
 * status, equipment lists and buffs. Server results arrive through Import, which also names NPC
 * avatars and fills offense and defense from equipment when they are 0. Buffs live in two sets: a
 * pending set changed by ImportBuff, AddEnchantStatus, RemoveEnchantStatus and SetEnchantStatus,
 * and an applied set that only UpdateEnchantStatus replaces with the pending one. The differences
 * between the two sets tell what a pending update adds and removes, and events report state
 * changes, player actions, UI refreshes and buff updates.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Battleで使用するプレイヤーデータ
/// なのでユーザー名は実際はゲーム内キャラ名になる
/// </summary>
public class BtPlayerData : UserBase
{
	public const string npcIDKey = "npc_id";
	
	public Transform instance;	// 武器インスタンス
	
	private int m_npcID;
	private int m_slotID;
	private int m_viewIndex;
	private int m_life;
	private int m_weaponId;
	private int m_turn;
	private int m_phaseStatus;
	
	public int scorePoint;
	public int scoreRank;
	public int beforeRank;
	
	private HashSet<BtBuffData> m_enchant_status;
	private HashSet<BtBuffData> m_enchant_update;
	
	private List<EquipData> m_arms;
	private List<EquipData> m_protector;
	
	public Color color;
	
	public BtPlayerData()
	{
		m_style.BackSide = true;
		m_style.MotionId = AvatarDefine.MotionId.battle_idle;
		
		m_enchant_status = new HashSet<BtBuffData>();
		m_enchant_update = new HashSet<BtBuffData>();
		m_weaponId = 0;
		m_arms = new List<EquipData>();
		m_protector = new List<EquipData>();
		m_viewIndex = 0;
		m_turn = 0;
		m_phaseStatus = 0;
	}
	
	// 状態
	BATTLE_PLAYER_STATE m_state;
	public BATTLE_PLAYER_STATE state
	{
		get{ return m_state; }
		set
		{
			if(m_state != value)
			{
				m_state = value;
				if(stateChanged != null)
				{
					stateChanged(m_state);
				}
			}
		}
	}
	public delegate void StateChanged(BATTLE_PLAYER_STATE state);
	public event StateChanged	stateChanged;
	
	public delegate void CallPlayerAction(string ev, int value);
	public event CallPlayerAction	callPlayerAction;
	
	public void OnCallPlayerAction(string ev, int value = 0)
	{
		if(callPlayerAction != null)
		{
			callPlayerAction(ev, value);
		}
	}
	
	//--------------------------------------------------------------		
	// NPCは見た目が変わるので名前を書き換える
	public void NpcImport(CommandResult param)
	{
		if ( param == null )
			return;
		
		// NPC (とりあえずUserIDを=0をにして)
		m_userID = 0;
		
		// With the user ID set to 0 first, isUser reads false for this player after the import.
		Import( param );
	}
	
	//-------------------------------------------------------------------
	// とりあえず旧DBから情報を取ってくる
	public void Import( MemberData userData )
	{	
		userData.CopyTo( this );
		m_life = m_lifeMax;//初期値入れないと、描画時にタイムラグで元データが表示されてしまう
	}
	
	// データクリア
	public override void Clear ()
	{
		base.Clear ();
		
		m_enchant_status.Clear();
		m_enchant_update.Clear();
		m_weaponId = 0;
		m_arms.Clear();
		m_protector.Clear();
		m_viewIndex = 0;
		m_turn = 0;
		m_phaseStatus = 0;
		
		scorePoint = scoreRank = beforeRank = 0;
	}
	
	public override void Import(CommandResult param)
	{
		if (param == null)
		{
			return;
		}
		
		int npcID = m_npcID;
		// When npc_id is present it renames the avatar style, e.g. npc_id 7 gives npc7; this runs
		// before base.Import and the field loop.
		if (param.TryGetInt(npcIDKey, ref m_npcID))
		{
			if (npcID != 0 && m_npcID != npcID)
			{
				npcID = m_npcID;
				m_npcID = npcID;
			}
			
			m_style.Name = string.Format("npc{0}", m_npcID);
		}
		
		base.Import(param);
		
		foreach (ComValue i in param)
		{
			switch (i.Key)
			{
			case "hp":					m_life = i.GetInt();				break;
			case "slot_id":				m_slotID = i.GetInt();				break;
			// The buff list only replaces the pending set; HasBuff and enchant_status see it after
			// UpdateEnchantStatus.
			case "buff_id_list":		i.Export(ImportBuff);				break;
			case "modify_hp":		/* not use */ 						    break;
			case "setting_weapon_id":   m_weaponId = i.GetInt();  			break;
			case "equip_deck_list":     i.Export(ImportEquip);   			break;
			case "turn":                m_turn = i.GetInt();            	break;
			case "status":     			m_phaseStatus = i.GetInt();       	break;
			}
		}
		
		// 装備品情報 反映
		if(m_offense == 0)
		{
			// Equipment fills in only a zero offense or defense: with arms params 10 and 15 and
			// offense 0, offense becomes 25, while a nonzero server value is kept; the lists used
			// are those left after this import.
			m_arms.ForEach(i => m_offense += i.param);
		}
		if(m_defense == 0)
		{
			m_protector.ForEach(i => m_defense += i.param);
		}
	}
	
	// 装備品情報 インポート
	public void ImportEquip(CommandResult param)
	{
		if (param == null)
		{
			return;
		}
		
		// Each list is emptied and rebuilt from its own child key, with every item added before it
		// is imported.
		m_arms.Clear();
		foreach(CommandResult equip in param.GetChildren("equip_arms"))
		{
			EquipData data = new EquipData();
			m_arms.Add( data );
			data.Import( equip );
		}
		
		m_protector.Clear();
		foreach(CommandResult equip in param.GetChildren("equip_protector"))
		{
			EquipData data = new EquipData();
			m_protector.Add( data );
			data.Import( equip );
		}
	}
	
	
	// impor buff
	private void ImportBuff( CommandResult[] result )
	{
		// 現在のBuffを更新情報でクリア
		m_enchant_update.Clear();
		
		// 更新ステータスをインポート
		
		foreach(CommandResult obj in result)
		{
			// Pairs with equal ID and value collapse into one entry because BtBuffData compares by
			// both fields.
			BtBuffData buff = new BtBuffData();
			
			buff.Import( obj );
			
			m_enchant_update.Add(buff);
		}
	}

	// Clear the status of engraved
	public void ClearEnchantStatus( )
	{
		m_enchant_status.Clear( );
	}

	// Clear the update status of engraved
	public void ClearUpdateEnchantStatus( )
	{
		m_enchant_update.Clear( );
	}

	// If the status pair to the engraved to add , allows the update of ( Buff I hope ) 
	public void AddEnchantStatus( int buffID, int value = 0 )
	{
		// Buff ID 0 is ignored, and a pair already pending is left as it is.
		if (buffID != 0)
		{
			BtBuffData btbuff = m_enchant_update.FirstOrDefault(i => (i.id == buffID && i.value == value));
			if(btbuff == null)
			{
				m_enchant_update.Add(new BtBuffData(buffID, value));
			}
		}
	}

	// If the status pair to the engraved to remove , allows the update of ( exceptional for Buff treatment )  
	public void RemoveEnchantStatus( int buffID, int value = 0 )
	{
		// Removes only the pending entry with the same ID and value; buff ID 0 is ignored.
		if (buffID != 0)
		{
			BtBuffData btbuff = m_enchant_update.FirstOrDefault(i => (i.id == buffID && i.value == value));
			if(btbuff != null)
			{
				m_enchant_update.Remove(btbuff);
			}
		}
	}


	/// <summary>
	/// SET BUFF STATUS AFTER USE 
	/// </summary>
	/// <param name="buff_list">Buff status.</param>
	public void SetEnchantStatus( BtBuffData[] buff_list )
	{
		// The given array replaces the pending set and is applied at once.
		m_enchant_update.Clear();
		m_enchant_update.UnionWith(buff_list);

		UpdateEnchantStatus();
	}

	public void UpdateEnchantStatus( )
	{
		// abnormalityCallbacks runs before the sets are swapped, so handlers still see the old
		// applied set and can read enchant_update_add and enchant_update_remove for this change;
		// callUpdateStatusUI fires after.
		if( abnormalityCallbacks != null )
		{
			abnormalityCallbacks( );
		}
		
		m_enchant_status.Clear();
		m_enchant_status.UnionWith(m_enchant_update);

		UpdateStatusUI();
	}
	
	/// <summary>
	/// Enchant status.
	/// </summary>
	public BtBuffData[] enchant_status
	{
		get
		{
			return m_enchant_status.ToArray();
		}
	}

	/// <summary>
	/// Enchant status add 
	/// </summary>
	public BtBuffData[] enchant_update_add
	{
		get
		{
			// Example: applied {(1,0),(2,5)} and pending {(2,5),(3,0)} give add [(3,0)] here and
			// remove [(1,0)] below.
			return m_enchant_update.Except(m_enchant_status).ToArray();
		}
	}
	/// <summary>
	/// Enchant status remove 
	/// </summary>
	public BtBuffData[] enchant_update_remove
	{
		get
		{
			return m_enchant_status.Except(m_enchant_update).ToArray();
		}
	}
	
	
	public bool HasBuff( int buffID, int value = 0 )
	{
		// Checks only the applied set, so a pending buff counts only after UpdateEnchantStatus;
		// the default value 0 matches only buffs stored with value 0.
		BtBuffData buff = m_enchant_status.FirstOrDefault(i => (i.id == buffID && i.value == value));
		return (buff != null) ? true : false;
	}
	
	// ライフ設定を行う
	public void SetLife( int life)
	{
		m_life = life;
	}

	public int fortID { get { return 0; } }  
	public int life { get { return m_life; } }
	public int npcID { get { return m_npcID; } }
	/// <summary>
	/// NPCs imported through NpcImport have user ID 0, so isUser is false for them.
	/// </summary>
	public bool isUser { get { return m_userID != 0; } }
	public int slotID { get { return m_slotID; } }
	public int phaseStatus { get { return m_phaseStatus; } set { m_phaseStatus = value; } }
	public int viewIndex { get { return m_viewIndex; } set { m_viewIndex = value; } }
	public int weaponId { get { return m_weaponId; } }
	public int turn { get { return m_turn; } set { m_turn = value; } }
	
	// 武器を持っているか？
	public bool hasWeapon { get { return m_weaponId != 0; } }
	
	// 武器装備リスト
	public List<EquipData> arms { get { return m_arms; } }
	// 防具装備リスト
	public List<EquipData> protector { get { return m_protector; } }
	
	// シリアル番号から込みの武器を取得
	public EquipData GetArms(int serialNo)
	{
		// A match needs both the given key and the item's own arms or protector flag; null comes
		// back when none fits.
		return m_arms.Find(i => (i.serialNo == serialNo && i.isArms));
	}
	// 場所で武器を取得
	public EquipData GetArmsPos(int pos)
	{
		return m_arms.Find(i => (i.pos == pos && i.isArms));
	}
	// シリアル番号から込みの防具を取得
	public EquipData GetProtector(int serialNo)
	{
		return m_protector.Find(i => (i.serialNo == serialNo && i.isProtector));
	}
	// 場所で防具を取得
	public EquipData GetProtectorPos(int pos)
	{
		return m_protector.Find(i => (i.pos == pos && i.isProtector));
	}
	
	public bool isSticking
	{
		get
		{
			return (this.state == BATTLE_PLAYER_STATE.STICK);
		}
	}
	//値が変わった時にコールする
	public event System.Action callUpdateStatusUI;
	public void UpdateStatusUI( )
	{
		if(callUpdateStatusUI!=null)
		{
			callUpdateStatusUI( ); 
		}
	}
	
	public event System.Action abnormalityCallbacks;
}
