/*
 * Holds the shared state of one battle: battle state, phase, round counters, attack timing, reward
 * counts, sync flags, NPC data and user turns. The setters for state, phase, deck state and
 * auto-play raise their events only when the value really changes, and SetRewardNum raises
 * getReward when a count changes. ImportStatus merges server status under a lock on
 * Work.battleData, ignores older rounds and calls the registered round callback when the round
 * moves on. Clear resets values through those same setters, so it can fire stateChanged and
 * autoPlayChanged.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Battleのデータ全般クラス
/// </summary>
public class BtMainData
{
    //-----------------------------------------------------------
	// 現在の状態
	BATTLE_STATE m_battleState;
	public delegate void StateChanged(BATTLE_STATE state);
	public event StateChanged	stateChanged;
	
    // 更新Flag
	public int JoinNum;							// Join可能人数
    public float BattleTurnTime;				// ターン終了時刻
	Dictionary<int,int>	m_rewardData;			// 報酬情報
	public int vd_state;						// 戦闘終了時の次の戦闘の受付ステータス
	
	public int roundNumber;						// 現在のRound数
	public int roundNumberMax;					// 総Round数
	BATTLE_PHASE m_phase;						// 現在行われているPhase
	
	public int StageID;							// 戦闘背景StageID
	
	public float AttackIntervalTime;			// 攻撃間隔終了時刻
	public int AttackIntervalMaxTime;			// 攻撃間隔時刻
	
	public List<BossActionData> BossActionData;
	
	public bool ChangeBossFlag;					// Boss交代を確認するフラグ
	
	public bool LoadSyncFlag;					// ロード処理同期Flag
	public bool TurnSyncFlag;					// ターン処理同期Flag
	
	CommandResult[] m_npcListData;				// NPCListData
	
	DeckState m_deckState;						// DeckState
	public event System.Action<DeckState> deckStateChanged;
	
	public bool LastAttackFlag;					// 討伐の瞬間のフラグ
	public List<BtBreakReward> bossBreakReward;	// 部位破壊の報酬
	
	bool m_autoPlayFlag;
	public event Action<bool> autoPlayChanged;
	private bool m_retireFlag;
	private bool m_tutorialFlag;
    private bool m_reconnectFlag;

	public delegate void GetReward(int rewardID);
	public event GetReward	getReward;

	/* -- Function -- */
	public BtMainData()
	{
		BossActionData = new List<BossActionData>();
		m_rewardData = new Dictionary<int, int>();
		bossBreakReward = new List<BtBreakReward>();
	}
	
	//総報酬数を取得する
	public int rewardNum {
		get {
			// Sums the counts over every rarity key; 0 when nothing is recorded.
			return m_rewardData.Values.Sum ();
		}
	}

	public CommandResult[] npcListData { get { return m_npcListData; } }

	public bool autoPlayFlag
	{
		get { return m_autoPlayFlag; }
		set
		{
			if(m_autoPlayFlag != value)
			{
				m_autoPlayFlag = value;
				if(autoPlayChanged!=null)
				{
					autoPlayChanged(value);
				}
			}
		}
	}
	public bool battleRetireFlag
	{
		get{ return m_retireFlag; }
		set{ m_retireFlag = value; }
	}

	public bool battleTutorialFlag
	{
		get{ return m_tutorialFlag; }
		set{ m_tutorialFlag = value; }
	}

	public bool battleReconnectFlag
	{
		get{ return m_reconnectFlag; }
		set{ m_reconnectFlag = value; }
	}

	// ユーザーターンリスト
	private List<BtUserTurnData> user_turn_list = new List<BtUserTurnData>();
	
	public void ImportUserTurnList ( CommandResult[] list_data )
	{
		// A null list keeps the previous turn list; otherwise the list is rebuilt, and repeated
		// user IDs within one batch merge into a single entry through GetUserTurnData.
		if ( list_data == null )
			return;
		
		// リスト全消去
		user_turn_list.Clear();
		
		foreach(CommandResult i in list_data){
			
			// すでにUseridが登録されているか？
			int user_id = i.GetInt ("user_id" , 0 );
			BtUserTurnData data = GetUserTurnData ( user_id );
			if(data == null)
			{
				data = new BtUserTurnData();
				user_turn_list.Add(data);
			}
			data.Import( i );
			
		}
	}
	public BtUserTurnData GetUserTurnData( int userID )
	{
		// Returns the first entry with that user ID, or null when none exists.
		return user_turn_list.Find(k => k.user_id == userID );
	}
	public List<BtUserTurnData> userTurnList{ get{ return user_turn_list;} }

	//-----------------------------------------------------
	/// <summary>
	/// バトル状態
    /// </summary>
	public BATTLE_STATE BattleState
	{
		get{ return m_battleState; }
		set
		{
			if(m_battleState != value)
			{
				m_battleState = value;
				if(stateChanged != null)
				{
					stateChanged(m_battleState);
				}
			}
		}
	}
	
	//--------------------------------------------------
	/// <summary>
	/// 現在実行されているフェイズ
	/// </summary>
	public BATTLE_PHASE phase
	{
		get{ return m_phase; }
		set
		{
			if(m_phase != value)
			{
				m_phase = value;
				if(phaseChanged != null)
				{
					phaseChanged(m_phase);
				}
			}
		}
	}

	public delegate void PhaseChanged(BATTLE_PHASE phase);
	public event PhaseChanged	phaseChanged;


	public delegate void ChangeRoundFunc();

	protected ChangeRoundFunc _changeroundfunc;
	/// <summary>
	/// ラウンド進んだ時にコールするものを指定する
	/// </summary>
	/// <param name="funcName">Func name.</param>
	public void SetChangeRoundFunc ( ChangeRoundFunc funcName )
	{
		_changeroundfunc = funcName;
	}
	/// <summary>
	/// ラウンド進んだ時にコールされるものをクリアする
	/// </summary>
	public void ResetChangeRoundFunc ()
	{
		_changeroundfunc = null;
	}

	/// <summary>
	/// Leaves phase, deck state, NPC data, user turns and the round callback as they are; vd_state
	/// goes back to 1, not 0.
	/// </summary>
	public void Clear ()
	{
		this.BattleState = BATTLE_STATE.IDLE;
		JoinNum = 0;
		BattleTurnTime = 0f;
		
		m_rewardData.Clear();
		roundNumber = 0;
		roundNumberMax = 0;
		ChangeBossFlag = false;
		StageID = 0;
		autoPlayFlag = false;
		vd_state = 1;
		LoadSyncFlag = false;
		TurnSyncFlag = false;
		bossBreakReward.Clear();
	}

	//----------------------------------------------------
	/* -- Reconnect -- */
	public void ImportStatus (CommandResult result)
	{
		// Without an explicit flag the round callback is allowed to run.
		ImportStatus( result, true );
	}
	public void ImportStatus ( CommandResult result, bool callbackFlag )
	{
		if (result == null)
		{
			return;
		}
		
		// The lock keeps merges that lock the same object from interleaving; a missing round reads
		// as 0, and a round below the stored one returns before any field changes.
		lock ( Work.battleData ) {
			// ラウンドの更新
			int round = result.GetInt ("round", 0);
			
			//-----------------------------------------------------
			// すでに進んでたら何もしない
			if ( roundNumber > round ) {
				return;
			}
			
			
			// battle_status is taken even when the round is unchanged, but never from an older
			// round.
			vd_state = result.GetInt ("battle_status", 0);
			// Example: stored round 2 and incoming 3 set ChangeBossFlag and call the round
			// callback; from a stored 0 the first round is taken without flagging a boss change,
			// and ChangeBossFlag is not reset here.
			if (roundNumber != round) {
				// Raound数が違っていたら、Boss交代有りにする
				if (roundNumber != 0) {
					ChangeBossFlag = true;
				}
				
				roundNumber = round;
				
				if ( _changeroundfunc != null && callbackFlag) {
					_changeroundfunc ( );
				}
				
			}
			
			roundNumberMax  = result.GetInt ("round_max", 0);
			
			// In tutorial mode the server's next attack time is not taken, so AttackIntervalTime
			// keeps its current value.
			if ( ! m_tutorialFlag){
				
				AttackIntervalTime = result.GetFloat ("next_attack_float_time", 0f);
				
			}
			
			AttackIntervalMaxTime = result.GetInt ("attack_interval", 0);
			StageID = result.GetInt ("stage_id", 0);
		}     
	}
	public void ImportReward (CommandResult[] results)
	{
		if(results == null)
		{
			return;
		}
		
		foreach(CommandResult r in results)
		{
			BtBreakReward data = new BtBreakReward();
			data.partsID = r.GetInt("parts_id", 0);
			data.Rarity = r.GetInt("rarity", 0);
			// Entries are appended to Work.battleData.bossBreakReward and pile up across calls.
			Work.battleData.bossBreakReward.Add(data);
		}
	}
	
	public int GetRewardNum(int reality)
	{
		int num = 0;
		// An unknown rarity key gives 0.
		if(m_rewardData.TryGetValue( reality, out num ))
		{
			return num;
		}
		
		return 0;
	}
	public void SetRewardNum(int reality, int itemNum)
	{
		// num stays 0 for a new key, so adding a count of 0 raises no event; e.g. stored 3, then 5
		// stores 5 and raises getReward with that key, and 5 again raises nothing.
		int num = 0;
		if(m_rewardData.TryGetValue( reality, out num ))
		{
			m_rewardData[reality] = itemNum;
		}
		else
		{
			m_rewardData.Add(reality,itemNum);
		}
		
		//報酬数が変わったイベントを呼び出す
		if( num != itemNum )
		{
			if(getReward != null)
			{
				getReward(reality);
			}	
		}
	}
	
	//-----------------------------------------------
	// プレイヤーとNPCの情報を保持する
	public void ImportNPCList (CommandResult[] results)
	{     
		if(results == null)
		{
			return;
		}
		
		// The raw array is kept as given for npcListData, including entries without an NPC ID.
		m_npcListData = results;
		
		foreach(CommandResult result in results)
		{
			CommandResult user = result.GetChild("user");
			
			// NPCのみ
			int npc_id = 0;
			// Only entries whose user child carries npc_id are imported, into whatever player
			// Work.GetBtPlayer returns for 0 and that ID; a null player is skipped.
			if( user != null && user.TryGetInt("npc_id", ref npc_id) )
			{
				// NPC BtData
				BtPlayerData data = Work.GetBtPlayer( 0, npc_id );
				// importを行う
				if(data != null)
				{
					data.Import( user );
				}
			}
		}
	}
	
	public void ImportLoadSyncFlag ( CommandResult result )
	{
		// The OR latches the flag: once true it stays true until Clear, even if later results send
		// false or omit the key.
		this.LoadSyncFlag |= result.GetBool ("sync_flag", false);
	}

	public void ImportTurnSyncFlag ( CommandResult result )
	{
		this.TurnSyncFlag |= result.GetBool ("sync_flag", false);
	}
	
	public void DebugImport(CommandResult result)
	{
		vd_state = result.GetInt("battle_status",0);
	}

	/////////////////////////////////////////////////////////////

	public string stageBundleName { get { return string.Format("Stage{0:D2}", StageID); } }
	/// <summary>
	/// Example: StageID 5 gives Stage05; the bundle and scene names are identical.
	/// </summary>
	public string stageSceneName { get { return string.Format("Stage{0:D2}", StageID); } }
	public string weaponBundleName { get { return string.Format("Weapon/Weapon_01"); } }

	public DeckState deckState
	{
		get { return m_deckState; }
		set
		{
			if(m_deckState != value)
			{
				m_deckState = value;
				if(deckStateChanged != null)
				{
					deckStateChanged(m_deckState);
				}
			}
		}
	}
}
