/*
 * Keeps the client-side state of one battle boss from the battle server. Import merges a keyed
 * result field by field, skips results older than the last update_id, turns certain value
 * transitions into flags such as knockbackFlag and guardBreakFlag, and raises stateChanged once,
 * after all fields, when the mode changes. ActionImport loads a boss attack separately, and the
 * string properties build bundle and texture names from CategoryID, ManagementID and texturePath.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
/// <summary>
/// BtBossData.
/// バトルサーバから取得したBoss情報
/// </summary>
public class BtBossData
{ 
	public string name;
	public int hpMax;
	public int hp;
	public int state;
	
	public int BossAttackType;
	public DeckState BossAttackDeckState;
	public int BossAttackBuffID;
	
	public int Attribute;
	public int CategoryID;
	public int ManagementID;
	
	public int kind;

	
	public string dataPath = string.Empty;
	public string texturePath = string.Empty;

	public Transform Instance;
	
	public List<CommandResult> BossAttackData = new List<CommandResult>();
	
	public string		actionAnnounce;
	
	public int idleType;
	public int indexID;
	public int statusID;
	public bool deathFlag;

	public int buff_id;
	public int update_buff_id;
	public int buff_user_id;
	
	public int postureStatus;
	public int partsID;
	public int partsHP;
	public int partsMaxHP;
	public bool knockDownSoonFlag;
	private bool m_HellfireKnockbackFlag;
	
	public readonly	int	knockDownGuageMax	= 100;
	
	public bool	knockbackFlag;
	public bool guardBreakFlag;
	
	public int updateID;

	public int buffDamage;
	
	public int downNum;
	
	// KNOCK DOWN ゲージ : continuously damage the boss and if it reaches this number, boss will be weak
	public int knockDownGuage;
	
	public delegate void StateChanged();
	public event StateChanged	stateChanged;

	public BtBossData()
	{

	}
	
	// データクリア
	public void Clear ()
	{
		// specify in general default number
		this.hp = this.hpMax;
		this.state = 1;
		this.BossAttackType = 1;
		this.BossAttackBuffID = 0;
		
		this.BossAttackData.Clear();
		
		this.actionAnnounce = string.Empty;
		
		this.ManagementID = 0;
		BossAttackDeckState = DeckState.Normal;
		
		this.idleType = 0;
		
		this.buff_id =update_buff_id =0;
		this.kind = 1;
		this.indexID = 0;
		this.statusID = 0;
		this.deathFlag = false;
		this.postureStatus = 0;
		this.partsID = 0;
		this.partsHP = 0;
		this.partsMaxHP = 0;
		// The transition flags set by Import are reset only here, so they stay true until Clear
		// runs.
		this.knockDownSoonFlag = false;
		this.m_HellfireKnockbackFlag = false;
		this.knockbackFlag = false;
		this.guardBreakFlag = false;
		
		this.texturePath = string.Empty;
		
		this.updateID = 0;
		this.buffDamage = 0;
		
		this.downNum = 0;
		this.knockDownGuage = 0 ;
	}
	
	private int GetAttribute ()
	{
		// Range(0,100) yields 0 to 99, so 76 to 99 gives 4, 51 to 75 gives 1, 26 to 50 gives 2 and
		// 0 to 25 gives 3, that is 24, 25, 25 and 26 chances in 100.
		int rnd = UnityEngine.Random.Range(0,100);
		
		if (rnd > 75) {
			return 4;
		} else if (rnd > 50) {
			return 1;
		} else if (rnd > 25) {
			return 2;
		} else {
			return 3;
		}
	}
   
	public void Import (CommandResult comData)
	{
		
		if (comData == null) {
			return;
		}
		
		// A missing update_id reads as 0; a result below the stored ID is dropped whole, while an
		// equal or higher one is merged, e.g. stored 5 drops 4 and accepts 5.
		if(comData.GetInt ("update_id", 0) < updateID)
		{
			Debug.Log ("RecieveOldBossData");
			return;
		}
		
		// Mode is buffered so stateChanged fires once, after every other field is merged.
		int new_state = state;
		foreach (ComValue i in comData) {
			switch (i.Key) {
				
        case "name"         :       name					= i.GetString();				break;
        case "hp"           :       hp						= i.GetInt();					break;
        case "max_hp"       :       hpMax					= i.GetInt();					break;
        case "attribute"    :       Attribute				= i.GetInt();					break;
        case "category"     :       CategoryID				= i.GetInt();					break;
        case "mode"         :       new_state 				= i.GetInt();					break;
        case "announce_message"  :  actionAnnounce			= i.GetString();				break;
        case "management_id":       ManagementID			= i.GetInt();					break;
        
        case "idle_type"   	:
        	// Only rising edges count: idle type 1 to 0 sets guardBreakFlag, and below, posture 0
        	// to 1 and the knock-down-soon flag going from false to true set knockbackFlag; each
        	// check runs before its field is overwritten.
        	if(idleType == 1 && i.GetInt() == 0)
        	{
        		guardBreakFlag = true;
        	}
        	idleType			= i.GetInt();					break;
        case "boss_status_id":      statusID				= i.GetInt();					break;
        // Any change of buff ID, including a change back to 0, sets knockbackFlag.
        case "buff_id"  	:       if(update_buff_id != i.GetInt())
        {
        	knockbackFlag = true;   
        }
        update_buff_id					= i.GetInt();					break;
        case "kind"         :       kind					= i.GetInt();					break;
        case "posture_status"  : 
        	if(postureStatus == 0 && i.GetInt() == 1)
        	{
        		knockbackFlag = true;
        	}
        	postureStatus		= i.GetInt();					break;
        case "parts_id"   		:       partsID             	= i.GetInt();					break;
        case "parts_hp"   		:       partsHP					= i.GetInt();					break;
        case "parts_max_hp"   	:       partsMaxHP				= i.GetInt();					break;
        case "knock_down_gauge"   :       knockDownGuage				= i.GetInt();					break;
        case "knock_down_just_before_flag":
        	if(knockDownSoonFlag != true && i.GetBool())
        	{
        		knockbackFlag = true;
        	}
        	knockDownSoonFlag		= i.GetBool();						break;
        case "texture"			:		texturePath					= i.GetString();					break;
        case "update_id"		:		updateID					= i.GetInt();					break;
        case "knock_down_num"	:		downNum					= i.GetInt();					break;
				
			}
		}
		// The data path is rebuilt on every accepted result from the current CategoryID and
		// ManagementID, even if neither key was present.
		dataPath = Work.MakeKyoshinDataPath (CategoryID, ManagementID);
		if (state != new_state)
		{
			state = new_state;
			if(stateChanged != null)
			{
				stateChanged();
			}
		}
	}
    
	public void ActionImport(CommandResult comData)
	{
		/* declare and load the first phase data when attacking a boss */
		BossAttackType = comData.GetInt("action_type", 0);
		// Absent keys give defaults, so a missing message becomes null and the numbers become 0,
		// not the old values.
		actionAnnounce = comData.GetString("announce_message", null);
		BossAttackBuffID = comData.GetInt("buff_id", 0);
		buffDamage = comData.GetInt("damage", 0);
	}
	public void HellFireFlagImport(bool hellfireFlag)
	{
		m_HellfireKnockbackFlag = hellfireFlag;
	}
	public bool hellfireKnockbackFlag
	{
		get
		{
			return m_HellfireKnockbackFlag;
		}
	}
	
	/// <summary>
	/// Example: CategoryID 3 and ManagementID 12 give kyoshin_03_012; D2 and D3 pad with zeros, and
	/// wider numbers are written in full.
	/// </summary>
	public string kyoshinBundleName	{ get { return string.Format("kyoshin_{0:D2}_{1:D3}", CategoryID, ManagementID); } }
	public string kyoshinTexBundleName{ get { return string.Format("kyoshin_tex_{0}", texturePath); } }
	/// <summary>
	/// With CategoryID 3 and texturePath a this gives kyoshin/Textures/03/a/kyoshin_tex_a, using
	/// texturePath for both the folder and the file name.
	/// </summary>
	public string kyoshinTextureFileName{ get { return string.Format("kyoshin/Textures/{0:D2}/{1}/kyoshin_tex_{1}", CategoryID, texturePath); } } 
}
