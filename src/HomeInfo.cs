/*
 * Keeps the home screen's state built from server command results: record counters, the daily
 * mission, a recommended user, presents, information notices, missions grouped by category and
 * effect IDs. Import methods walk each CommandResult's key/value entries into the nested data
 * classes, and list imports merge entries by ID, so a repeated import updates existing objects
 * instead of adding duplicates. After presents, notices or missions are merged, the matching
 * RecordCounter field is recomputed locally. Import, ImportDailyMission and ImportEffectList
 * notify subscribers through updateCallbacks, and a mission import also reports achievement
 * progress when the platform user is signed in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HomeInfo
{
	/// <summary>
	/// Subscribers get this instance after Import, ImportDailyMission or ImportEffectList; the
	/// present, notice, mission and recommend-user imports do not raise it.
	/// </summary>
	public delegate void UpdateCallback( HomeInfo data );
	public event UpdateCallback updateCallbacks;

	/// <summary>
	/// デイリーミッションデータ.
	/// </summary>
	DailyMission m_dailyMission;

	/// <summary>
	/// おすすめユーザーデータ.
	/// </summary>
	RecommendUser m_recommendUser;
	/// <summary>
	/// Snapshot of the recommended user; while non-null, recommendUser returns it, so later imports
	/// into m_recommendUser do not change what callers see until ClearRecommendUserCache runs.
	/// </summary>
	RecommendUser m_recommendUserCache;

	RecordCounter m_recordCounter;
	List<PresentData> m_presentList;
	List<InformationData> m_infoList;
	/// <summary>
	/// Missions keyed by category number; each category's list is merged by selectID.
	/// </summary>
	Dictionary<int, List<MissionData>> m_missionList;
	List<int> m_effectList;

	public HomeInfo()
	{
		m_presentList = new List<PresentData>();
		m_infoList = new List<InformationData>();
		m_missionList = new Dictionary<int, List<MissionData>>();
		m_effectList = new List<int>();
		m_recommendUser = new RecommendUser();
		m_recordCounter = new RecordCounter();
		m_dailyMission = new DailyMission();

		// Clear has an empty body, so the constructor's allocations above are the only
		// initialisation.
		Clear();
	}

	public void Clear()
	{
	}

	public void Import( CommandResult param )
	{
		// Counter values come from the result's "count" child; see RecordCounter.Import.
		m_recordCounter.Import( param );

		if( updateCallbacks != null ) {
			updateCallbacks( this );
		}
	}

	public void ImportRecommendUser( CommandResult param )
	{
		m_recommendUser.Import( param );

		// チュートリアルフラグを見てなくて、フォロワーがいて、キャッシュが無くて、認識外ユーザーのみ
		if( !Work.tutorial.CheckEndFlag( Tutorial.AVATAR_CUSTOMIZE_0 ) && Work.userData.maxFollowerCount > 0 && m_recommendUserCache == null && m_recommendUser.type == RecommendUser.Type.Unrecognized ) {
			// The snapshot is taken at most once while the cache is empty, and is filled by CopyTo
			// into a new object so that later imports into m_recommendUser leave it unchanged.
			m_recommendUserCache = new RecommendUser();
			m_recommendUser.CopyTo( m_recommendUserCache );
		}
	}

	public void ClearRecommendUserCache()
	{
		// After this, recommendUser falls back to the live data and the next qualifying
		// ImportRecommendUser may take a fresh snapshot.
		m_recommendUserCache = null;
	}

	public void ImportDailyMission( CommandResult param )
	{
		m_dailyMission.Import( param );

		if( updateCallbacks != null ) {
			updateCallbacks( this );
		}
	}

	public void ImportPresentList( CommandResult[] param )
	{
		// Entries with presentID 0 are gathered first and removed in a second loop, because
		// removing from m_presentList inside its own foreach would throw
		// InvalidOperationException.
		if( m_presentList.Count > 0 ) {

			List<PresentData> eraseList = new List<PresentData>();
			foreach( PresentData data in m_presentList ) {
				if( data.presentID == 0 ) {
					eraseList.Add( data );
				}
			}

			foreach( PresentData data in eraseList ) {
				m_presentList.Remove( data );
			}
		}

		foreach( CommandResult result in param ) {

			// A result without the ID key yields 0; it is kept for now and dropped at the start of
			// the next import. Example: stored IDs 5 and 0, import IDs 5 and 7; 0 is removed, 5 is
			// updated in place, 7 is added, and the sort leaves 7, 5.
			int presentID = result.GetInt( PresentData.presentIDKey, 0 );

			// 更新
			PresentData target = m_presentList.Find( i => i.presentID == presentID );
			if( target == null ) {
				target = new PresentData();
				m_presentList.Add( target );
			}
			target.Import( result );
		}

		// ソート
		m_presentList.Sort( PresentData.Compare );

		// Replaces the server-sent present count with the local number of entries whose ID is not
		// 0.
		UpdatePresentCount();
	}

	public void ImportInformationList( CommandResult param )
	{
		CommandResult[] categoryList = null;

		// Only the "info_list" child is used; if it is absent, the method returns with neither the
		// list nor the count changed.
		foreach( ComValue value in param ) {
			switch( value.Key ) {
			case InformationData.listKey:
				categoryList = value.GetChildren();
				break;
			}
		}

		if( categoryList == null ) {
			return;
		}

		// Notices are merged by informationID and never removed, so stale entries stay until this
		// object is discarded.
		foreach( CommandResult result in categoryList ) {

			int informationID = result.GetInt( InformationData.informationIDKey, 0 );
			// 更新
			InformationData target = m_infoList.Find( i => i.informationID == informationID );
			if( target == null ) {
				target = new InformationData();
				m_infoList.Add(target);
			}
			target.Import( result );
		}

		// ソート
		m_infoList.Sort( InformationData.Compare );

		// Sets the unread notice counter to 0 whatever the list holds.
		UpdateInfoCount();
	}

	public void ImportMissionList( CommandResult[] categoryList )
	{
		foreach( CommandResult categoryResult in categoryList ) {

			// A category entry without a "category" key is filed under category 1.
			int category = 1;
			CommandResult[] missionList = null;

			foreach( ComValue value in categoryResult ) {
				switch( value.Key ) {
				case "category":
					category = value.GetInt();
					break;
				case "mission_select_list":
					missionList = value.GetChildren();
					break;
				}
			}

			// A category without "mission_select_list" is skipped, so its stored missions are left
			// as they were.
			if( missionList != null ) {

				List<MissionData> list;
				if( !m_missionList.TryGetValue( category, out list ) ) {
					list = new List<MissionData>();
					m_missionList.Add( category, list );
				}

				foreach( CommandResult result in missionList ) {

					int missionID = result.GetInt( "mission_select_id", 0 );

					// 更新
					MissionData target = list.Find( i => i.selectID == missionID );
					if( target == null ) {
						target = new MissionData();
						list.Add( target );
					}
					target.Import( result );
				}
			}
		}

		// The count is rebuilt from the merged missions before progress is reported.
		UpdateMissionCount();

		// GooglePlayアチーブメント用
		MissionSocialReportProgress();
	}

	public int infoCount { get { return m_recordCounter.info; } }
	public void UpdateInfoCount()
	{
		m_recordCounter.info = 0;
	}

	public int presentCount { get { return m_recordCounter.present; } }
	public void UpdatePresentCount()
	{
		// Example: stored IDs 9, 4 and 0 give a present count of 2.
		m_recordCounter.present = m_presentList.FindAll( i => ( i.presentID != 0 ) ).Count;
	}

	public int missionCount { get { return m_recordCounter.mission; } }
	public void UpdateMissionCount()
	{
		// Counts missions across all categories that are cleared but not yet received.
		m_recordCounter.mission = missionListList.FindAll( i => ( i.isClear && !i.isReceived ) ).Count;
	}

	/// <summary>
	/// Unlike the other counts, alert has a setter and nothing in this class recomputes it.
	/// </summary>
	public int alertCount { get { return m_recordCounter.alert; } set { m_recordCounter.alert = value; } }

	public DailyMission dailyMission { get { return m_dailyMission; } }
	public RecommendUser recommendUser {
		get {
			if( m_recommendUserCache != null ) {
				return m_recommendUserCache;
			}
			return m_recommendUser;
		}
	}
	public bool hasRecommendUser {
		get {
			// m_recommendUser is set in the constructor and never reassigned, so this is decided
			// by userID, with 0 meaning no recommended user.
			return recommendUser != null && recommendUser.userID != 0;
		}
	}
	public RecordCounter recordCounter { get { return m_recordCounter; } }
	public List<PresentData> presentList { get { return m_presentList; } }
	public List<InformationData> informationList { get { return m_infoList; } }
	/// <summary>
	/// Builds a new flattened list on each access, in dictionary order; changing that list leaves
	/// the stored lists alone, but the MissionData objects are shared.
	/// </summary>
	public List<MissionData> missionListList { get {
			List<MissionData> rval = new List<MissionData>();
			foreach( KeyValuePair<int, List<MissionData>> pair in m_missionList ) {
				rval.AddRange( pair.Value );
			}
			return rval;
		}
	}
	/// <summary>
	/// Returns the stored list itself, so changes to it are seen by HomeInfo; an unknown category
	/// gives null.
	/// </summary>
	public List<MissionData> GetMissionList( int category )
	{
		List<MissionData> list;
		if( m_missionList.TryGetValue( category, out list ) ) {
			return list;
		}
		return null;
	}

	public class DailyMission
	{
		public string name;			//	名前
		public int status;			//	クリアステータス(0:未クリア、1:クリア済み）
		public int count;			//	現在値
		public int norma;			//	目標数値
		public bool isNew;          // 新着ミッションか

		public DailyMission()
		{
			Clear();
		}

		public float progressRatio {
			get {
				// Example: count 7 and norma 5 give 1.4, clamped to 1; norma 0 returns 0 instead
				// of dividing by zero.
				return norma == 0 ? 0f : Mathf.Clamp01( ( 1f * count ) / norma );
			}
		}

		public bool HasNorma {
			get {
				return ( norma != 0 );
			}
		}

		public bool IsComplete {
			get {
				return ( status != 0 );
			}
		}

		public void Clear()
		{
			name = string.Empty;
			status = 0;
			norma = count = 0;
		}

		public void Import( CommandResult param )
		{
			// Clearing first makes fields missing from this result revert to defaults. After
			// parsing, isNew is ORed into Work.homeInfo's hasNewEventMission, which this method
			// can set but never clear.
			Clear();

			foreach( ComValue value in param ) {
				switch( value.Key ) {
				case "name":
					name = value.GetString();
					break;
				case "status":
					status = value.GetInt();
					break;
				case "norma":
					norma = value.GetInt();
					break;
				case "count":
					count = value.GetInt();
					break;
				case "is_new":
					isNew = value.GetBool();
					break;
				}
			}

			// 新着
			Work.homeInfo.hasNewEventMission |= isNew;
		}
	}

	public class RecordCounter
	{
		public int follower;
		public int comment;
		public int title;
		public int friend;
		public int request;
		public int present;
		public int mission;
		public int info;
		public int alert;
		public int gacha;
		
		public DateTime lastUpdateTime;

		public RecordCounter()
		{
			lastUpdateTime = System.DateTime.MinValue;
		}

		public void Import( CommandResult param )
		{
			// Keys missing from "count" keep their previous values, because nothing here resets
			// them; lastUpdateTime is stamped after every import.
			foreach( ComValue value in param.GetChild( "count" ) ) {
				switch( value.Key ) {
				case "follower":
					follower = value.GetInt();
					break;
				case "comment":
					comment = value.GetInt();
					break;
				case "title":
					title = value.GetInt();
					break;
				case "friend":
					friend = value.GetInt();
					break;
				case "request":
					request = value.GetInt();
					break;
				case "present":
					present = value.GetInt();
					break;
				case "mission":
					mission = value.GetInt();
					break;
				case "info":
					info = value.GetInt();
					break;
				case "alert":
					alert = value.GetInt();
					break;
				case "gacha":
					gacha = value.GetInt();
					break;
				}
			}

			lastUpdateTime = Work.currentTime;
		}

		/// <summary>
		/// Example: follower 2, comment 1, friend 0 and request 3 give 6.
		/// </summary>
		public int community { get { return follower + comment + friend + request; } }
		public int menu { get { return title; } }
	}

	// エフェクトミッション
	public void ImportEffectList( int[] arrayList )
	{
		// The incoming IDs replace the whole previous list.
		m_effectList.Clear();
		m_effectList.AddRange( arrayList );

		if( updateCallbacks != null ) {
			updateCallbacks( this );
		}
	}

	public bool hasEffect { get { return m_effectList.Count != 0; } }
	public List<int> effectList { get { return m_effectList; } }

	public void MissionSocialReportProgress()
	{
		if( !UnityEngine.Social.localUser.authenticated ) {
			return;
		}

		// 項目ID、データのディクショナリ生成
		Dictionary<int, MissionData> missionDic = new Dictionary<int, MissionData>();
		foreach( List<MissionData> list in m_missionList.Values ) {
			foreach( MissionData data in list ) {
				// Dictionary.Add throws ArgumentException if one selectID appears in two
				// categories.
				missionDic.Add( data.selectID, data );
			}
		}

		// アチーブメント登録
		foreach( PlatformAchievement achievement in Work.db_master.achievement.Values ) {
			if( missionDic.ContainsKey( achievement.missionSelectID ) ) {
				MissionData missionData = missionDic[achievement.missionSelectID];
				// The ID is copied to a local so the asynchronous callback can log it.
				string aid = achievement.achievementID;
				// ReportProgress takes a 0–100 value. Example: a cleared mission reports 100;
				// count 3 of norma 4 gives 0.75, reported as 75.
				float progress = missionData.isClear ? 1f : ( missionData.norma == 0 ? 0f : Mathf.Clamp01( (float)missionData.count / missionData.norma ) );
				UnityEngine.Social.ReportProgress( achievement.achievementID, ( progress * 100f ), ( bool result ) => {
					Debug.LogWarning( "result = " + result + ", " + aid );
				} );
			}
		}
	}

	public bool hasNewEventMission{ get; set; }
}

public class PresentData
{
	/// <summary>
	/// Shared with HomeInfo.ImportPresentList, so the merge lookup and this parser read the same
	/// key.
	/// </summary>
	public const string presentIDKey = "act_present_id";

	public int presentID;
	public PresentType type;
	public int ID;
	public int num;
	public string title;
	public string message;
	public DateTime limit;

	/// <summary>
	/// 装備ステータス.
	/// </summary>
	public EquipMaster equip;

	public PresentData()
	{
		message = string.Empty;
		limit = DateTime.MinValue;
	}

	public void Import( CommandResult param )
	{
		foreach( ComValue value in param ) {
			switch( value.Key ) {
			case presentIDKey:
				presentID = value.GetInt();
				break;
			case "type":
				// Only codes 1, 2 and 5 are mapped; any other code leaves type at its previous
				// value.
				switch( value.GetInt() ) {
				case 1: type = PresentType.Item; break;
				case 2: type = PresentType.Equip; break;
				case 5: type = PresentType.Avatar; break;
				}
				break;
			case "value":
				ID = value.GetInt();
				break;
			case "num":
				num = value.GetInt();
				break;
			case "title":
				title = value.GetString();
				break;
			case "body":
				message = value.GetString();
				break;
			case "end_date":
				limit = value.GetDate();
				break;
			}
		}

		// 装備
		if( type == PresentType.Equip ) {
			// Equip and avatar presents get their own object, filled by CopyTo from the master
			// entry for ID.
			equip = new EquipData();
			Work.db_master.equip[ID].CopyTo( equip );

		} else if( type == PresentType.Avatar ) {
			equip = new AvaterItem();
			Work.db_master.avatar[ID].CopyTo( equip );
		}
	}

	/// <summary>
	/// These return 0 unless the present has the matching type.
	/// </summary>
	public int itemID { get { return ( type == PresentType.Item ) ? ID : 0; } }
	public int equipID { get { return ( type == PresentType.Equip ) ? ID : 0; } }
	public string itemName {
		get {
			// Used as the name when an item ID is not found in the item master.
			string name = "?????";
			if( ( type == PresentType.Equip ) || ( type == PresentType.Avatar ) ) {
				name = equip.name;
			} else {
				MasterItem itemMaster;
				if( Work.db_master.item.TryGetValue( itemID, out itemMaster ) ) {
					name = itemMaster.name;
				}
			}
			return name;
		}
	}

	/// <summary>
	/// Arguments are swapped so sorting is by descending ID, newest first; for IDs 3 and 8, 8 comes
	/// first.
	/// </summary>
	public static int Compare( PresentData x, PresentData y )
	{
		return y.presentID.CompareTo( x.presentID );
	}
}

public class InformationData
{
	public const string informationIDKey = "id";
	public const string listKey = "info_list";

	public int informationID;
	public int type;
	public string title;
	public string message;
	public string url;
	public string banner;
	public int priority;
	public int target;
	public int platform;
	public string label;

	public DateTime beginDate;
	public DateTime endDate;

	public InformationData()
	{
		title = string.Empty;
		message = string.Empty;
		beginDate = DateTime.MinValue;
		endDate = DateTime.MinValue;
	}

	public void Import( CommandResult param )
	{
		foreach( ComValue value in param ) {
			switch( value.Key ) {
			case informationIDKey:
				informationID = value.GetInt();
				break;
			case "type":
				type = value.GetInt();
				break;
			case "title":
				title = value.GetString();
				break;
			case "message":
				message = value.GetString();
				break;
			case "url":
				url = value.GetString();
				break;
			case "banner":
				banner = value.GetString();
				break;
			case "priority":
				priority = value.GetInt();
				break;
			case "target":
				target = value.GetInt();
				break;
			case "platform":
				platform = value.GetInt();
				break;
			case "label":
				label = value.GetString();
				break;
			case "begin_date":
				beginDate = value.GetDate();
				break;
			case "end_date":
				endDate = value.GetDate();
				break;
			}
		}
	}

	/// <summary>
	/// Descending by informationID, as in PresentData.Compare.
	/// </summary>
	public static int Compare( InformationData x, InformationData y )
	{
		return y.informationID.CompareTo( x.informationID );
	}

}
