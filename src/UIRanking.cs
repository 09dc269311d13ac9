/*
 * Ranking screen that requests pages of point or damage rankings from the server, fills a scroll
 * list with row items, and can switch to a reward summary and to the rewards of one rank range.
 * ViewRanking, OnPageButtonDown and ViewReward each store the pending request in m_lock and return
 * early while one is outstanding. The response handlers rebuild a list and call Refresh, which
 * chooses the layout movie and which of the four lists is visible from m_type and m_isCurrentRank.
 * UIRankingItem draws one row; RewardData and UIRewardListItem parse and draw single rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIRanking : MonoBehaviour {
	/// <summary>
	/// Point and Damage are ranking lists; Reward is the reward summary; RewardDetail shows the
	/// rewards of one rank range.
	/// </summary>
	public enum Type {
		Point,
		Damage,
		Reward,
		RewardDetail,
	}

	#region SERIALIZE
	
	[Header("取得件数")]
	[SerializeField] int kRecordNum;
	
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] UIControl m_control;
	
	
	[SerializeField] UIScrollList m_scrollList;
	[SerializeField] UIScrollList m_damageList;
	[SerializeField] GameObject m_rankerPrefab;

	[SerializeField] UIScrollList m_rewardList;
	[SerializeField] UIScrollList m_rewardDetailList;
	[SerializeField] GameObject m_rewardPrefab;
	[SerializeField] GameObject m_rewardDetailPrefab;

	[SerializeField] GameObject m_equipDetailPrefab;
	[SerializeField] GameObject m_itemDetailPrefab;
	
	#endregion
	#region SERIALIZE_PROPERTY

	List<UIRankingItem> m_itemList;
	/// <summary>
	/// The list that ranking responses are written into. ViewRanking chooses it: the point list for
	/// current point rankings, otherwise the damage list.
	/// </summary>
	UIScrollList m_activeList;

	[SerializeField] Type m_type = Type.Point;
	/// <summary>
	/// The mode of the pending ranking request. It is copied to m_type only when the response
	/// arrives, so comparing the two shows whether the mode changed.
	/// </summary>
	Type m_nextType;
	/// <summary>
	/// The mode that Back restores when it leaves the reward summary.
	/// </summary>
	Type m_prevType;

	/// <summary>現在のページ数（シリアライズ値）</summary>
	[SerializeField] int m_page;
	[SerializeField] int m_pageStart;
	[SerializeField] int m_pageMax;
	/// <summary>ランキングの種類(API Value)</summary>
	int m_rankingKind;
	/// <summary>ランキングの期間(API Value)</summary>
	int m_rankingTime;
	/// <summary>自分中心に見るか</summary>
	bool m_isSelf;
	/// <summary>現在のランキングを見るか</summary>
	bool m_isCurrentRank;
	/// <summary>初めての通信か</summary>
	bool m_bFirstRequest;
	/// <summary>UI制御用のロック</summary>
	UnityEngine.Object m_lock;
	/// <summary>表示中のランキングの上位</summary>
	int m_viewRankTop;
	/// <summary>表示中のランキングの下位（記録終了時のページストップに使用。注意して利用）</summary>
	int m_viewRankEnd;
	/// <summary>ランキングの表示可能数</summary>
	int m_rankingRecordMax;
	/// <summary>ランキングから見た自分が含まれるか</summary>
	bool m_isExistMe;
	/// <summary>ランキング内の自分</summary>
	int m_myRecordRank;
	/// <summary>自分のランキングポイント</summary>
	int m_myRecordPoint;
	/// <summary>期間別</summary>
	RankingList m_rankList;
	
	#endregion

	/// <summary>生成</summary>
	public static UIRanking Create(GameObject prefab, Type type) {
		var instance = Utility.Instantiate<UIRanking>(prefab);
		// Set right after instantiation and before Start, so the first request uses this mode.
		instance.m_type = type;
		return instance;
	}
	
	/// <summary>生成</summary>
	public static UIRanking Create(Type type) {
		return Create(PrefabCache.Load( "UI/Prefabs/Ranking" ), type);
	}
	
	/// <summary>開始前</summary>
	void Awake() {
		m_rankList = new RankingList();
		m_itemList = new List<UIRankingItem>();
		// Each list is moved down by the screen's vertical difference, and its viewable height
		// grows by twice that amount. For example, a difference of 40 moves the list down 40 and
		// adds 80 to its height.
		m_scrollList.transform.Translate(0f, -UIScreen.difference.y, 0f);
		m_scrollList.viewableArea = new Vector2(
			m_scrollList.viewableArea.x,
			m_scrollList.viewableArea.y + UIScreen.difference.y * 2f);
		m_damageList.transform.Translate(0f, -UIScreen.difference.y, 0f);
		m_damageList.viewableArea = new Vector2(
			m_damageList.viewableArea.x,
			m_damageList.viewableArea.y + UIScreen.difference.y * 2f);
		m_rewardList.transform.Translate(0f, -UIScreen.difference.y, 0f);
		m_rewardList.viewableArea = new Vector2(
			m_rewardList.viewableArea.x,
			m_rewardList.viewableArea.y + UIScreen.difference.y * 2f);
		m_rewardDetailList.transform.Translate(0f, -UIScreen.difference.y, 0f);
		m_rewardDetailList.viewableArea = new Vector2(
			m_rewardDetailList.viewableArea.x,
			m_rewardDetailList.viewableArea.y + UIScreen.difference.y * 2f);
		m_isCurrentRank = true;
		m_activeList = m_scrollList;
	}

	/// <summary>開始</summary>
	void Start() {
		m_isSelf = true;
		m_layout.Load(m_layout.lwfName);
		// The left button asks for the page that ends just above the top rank shown. For example,
		// a top rank of 21 with 20 rows per page asks from rank 1; OnPageButtonDown clamps any
		// lower start to 1.
		m_layout.AddButtonReleaseHandler("_root.flip_btn_set.btn_flip_left_dir.in_hit_btn_flip_dir",
			()=> OnPageButtonDown(m_viewRankTop - kRecordNum));
		// The right button asks for the page that starts one rank after the lowest rank shown.
		m_layout.AddButtonReleaseHandler("_root.flip_btn_set.btn_flip_right_dir.in_hit_btn_flip_dir",
			()=> OnPageButtonDown(m_viewRankEnd + 1));
		m_layout.AddButtonReleaseHandler("in_hit_btn_nearby_dir", ()=> ViewRanking(m_type, true, m_isCurrentRank));
		m_layout.AddButtonReleaseHandler("in_hit_btn_upper_dir", ()=> ViewRanking(m_type, false, m_isCurrentRank));
		m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);
		m_layout.AddButtonReleaseHandler("in_hit_btn_final_btl", ()=> ViewRanking(Type.Damage, m_isSelf, m_isCurrentRank));
		m_layout.AddButtonReleaseHandler("in_hit_btn_btl", ()=> ViewRanking(Type.Point, m_isSelf, m_isCurrentRank));
		m_layout.AddButtonReleaseHandler("in_hit_btn_reward_summary", ViewReward);
		m_layout.AddButtonReleaseHandler("in_hit_btn_oldrank", ()=> ViewRanking(m_type, m_isSelf, false));
		// Refresh runs before any data arrives. m_bFirstRequest is set so that rows created for
		// the first response keep their transitions.
		Refresh();
		m_bFirstRequest = true;
		ViewRanking(m_type, m_isSelf, m_isCurrentRank);
	}

	void OnEnable() {
		// Only the point and damage modes show a marquee.
		switch( m_type ) {
		case Type.Point:
			MenuDock.ShowMarquee( Lang.Get( Lang.Marquee.Ranking ) );
			break;
		case Type.Damage:
			MenuDock.ShowMarquee( Lang.Get( Lang.Marquee.DamageRanking ) );
			break;
		}
	}
	
	/// <summary>再描画を命じる</summary>
	void Refresh() {
		// Does nothing until Start has loaded the layout.
		if( ! m_layout.isLoaded ) return;

		switch (m_type) {
		case Type.Point:
			m_layout.lwf.Init();
			// In point mode, the current period shows the point list and a past period shows the
			// damage list, matching the list that ViewRanking chose.
			m_layout.lwf.rootMovie.GotoAndPlay(m_isCurrentRank ? "merit_ranking" : "merit_ranking_old");
			m_layout.SetNumberMovie("_root.qualify_rank", m_rankList.finalWarEntryNum);
			
			m_scrollList.gameObject.SetActive(m_isCurrentRank);
			m_rewardList.gameObject.SetActive(false);
			m_damageList.gameObject.SetActive(! m_isCurrentRank);
			m_rewardDetailList.gameObject.SetActive(false);
			break;
		case Type.Damage:
			m_layout.lwf.Init();
			m_layout.lwf.rootMovie.GotoAndPlay(m_isCurrentRank ? "damage_ranking" : "damage_ranking_old");
			
			m_scrollList.gameObject.SetActive(false);
			m_damageList.gameObject.SetActive(true);
			m_rewardList.gameObject.SetActive(false);
			m_rewardDetailList.gameObject.SetActive(false);
			break;
		case Type.Reward:
			m_layout.lwf.Init();
			m_layout.lwf.rootMovie.GotoAndPlay("reward_summary");
			
			m_scrollList.gameObject.SetActive(false);
			m_damageList.gameObject.SetActive(false);
			m_rewardList.gameObject.SetActive(true);
			m_rewardDetailList.gameObject.SetActive(false);
			break;
		// RewardDetail only swaps the two reward lists and leaves the current movie as it is.
		case Type.RewardDetail:
			m_rewardList.gameObject.SetActive(false);
			m_rewardDetailList.gameObject.SetActive(true);
			break;
		default:
			break;
		}
		
		m_layout.SetText("txt_date", string.Format(Lang.Get(Lang.Ranking.Period), m_rankList.rankingBegin.ToString(Lang.Get(Lang.Ranking.DateTimeFormat)), m_rankList.rankingEnd.ToString(Lang.Get(Lang.Ranking.DateTimeFormat))));
		m_layout.SetText("txt_war_name", m_rankList.rankingName);
		m_layout.SetNumberMovie("_root.battle_round_counter", m_rankList.rankingID);

		if (m_type != Type.Reward) {
			// Zero is the value left when no own row has been found, so a placeholder movie is
			// played instead of a number.
			if( m_myRecordRank == 0 ) {
				m_layout.GotoAndPlayMovie("_root.current_rank", "digit_yoko");
			} else {
				m_layout.SetNumberMovie("_root.current_rank", m_myRecordRank);
			}
			if( m_myRecordPoint == 0 ) {
				m_layout.GotoAndPlayMovie("_root.get_total_pt", "digit_yoko");
			} else {
				m_layout.SetNumberMovie("_root.get_total_pt", m_myRecordPoint);
			}
		}
		
		// The left arrow follows hasNextPage and the right arrow follows hasPrevPage, matching the
		// page each button requests.
		m_layout.GotoAndPlayMovie("btn_flip_left_dir",	hasNextPage ? "active" : "inactive");
		m_layout.GotoAndPlayMovie("btn_flip_right_dir",	hasPrevPage ? "active" : "inactive");
		m_layout.GotoAndPlayMovie("btn_nearby_dir",		m_isSelf ? "active" : "inactive");
		m_layout.GotoAndPlayMovie("btn_upper_dir",		m_isSelf ? "inactive" : "active");
		// The past-ranking button is enabled only when the ranking ID is above 1.
		m_layout.GotoAndPlayMovie("btn_oldrank_base",	m_rankList.rankingID > 1 ? "normal" : "off");
	}

	/// <summary>
	/// Both are false until a response has set m_rankingRecordMax. hasPrevPage holds while the
	/// lowest rank shown is below that maximum; hasNextPage holds while the top rank shown is above
	/// 1.
	/// </summary>
	bool  hasPrevPage{ get { return m_rankingRecordMax != 0 && m_viewRankEnd < m_rankingRecordMax; } }
	bool  hasNextPage{ get { return m_rankingRecordMax != 0 && m_viewRankTop > 1; } }

	/// <summary>ページを変更する</summary>
	void ViewRanking(Type type, bool isSelf, bool isCurrentRank) {
		// Ignored while m_lock holds a live object; the Unity object test is false once that
		// object is gone.
		if( m_lock ) return;
	    // Other types keep the previous kind and active list.
	    switch (type) {
	    case Type.Point:
	        m_rankingKind = 2;
			m_activeList = isCurrentRank ? m_scrollList : m_damageList;
	        break;
	    case Type.Damage:
	        m_rankingKind = 3;
	        m_activeList = m_damageList;
	        break;
	    default:
	        break;
	    }
	    m_rankingTime = isCurrentRank ? 1 : 2;
	
		m_nextType = type;
		m_isSelf = isSelf;
		m_isCurrentRank = isCurrentRank;
	
		// Every mode change requests from position 1 with the given self-centred flag. Paging
		// passes false instead.
		m_lock = ApiCommand.GetRanking(gameObject, m_rankingKind, m_rankingTime, 1, kRecordNum, m_isSelf, OnReceiveData);
		LoadingIcon.Add(m_lock);
	}

	void ViewReward() {
		if( m_lock ) return;

		// Reuses the kind and period of the last ranking request, so the rewards shown belong to
		// that ranking.
		m_lock = ApiCommand.GetRankingReward(gameObject, m_rankingKind, m_rankingTime, OnReceiveReward);
		LoadingIcon.Add(m_lock);
	}

	/// <summary>
	/// Fills the detail list with one row per reward of the tapped rank range. Tapping a row opens
	/// the equipment or item detail through the other overload.
	/// </summary>
	void Description(UIRankRewardListItem data) {
		m_rewardDetailList.ClearList(true);
		m_rewardDetailList.ScrollTo(0f);
		foreach( RewardData reward in data.dataList ) {
			var item = Utility.Instantiate<UIRewardListItem>(m_rewardDetailPrefab);
			item.Init(m_control);
			item.SetData( reward, Description );
			m_rewardDetailList.AddItem(item);
		}
		
		m_type = Type.RewardDetail;
		Refresh();
	}
	
	void Description(UIRewardListItem data) {
		// The detail popup becomes the lock, so taps and requests are ignored until it is
		// destroyed.
		if( ! m_lock ) {
			if( data.data.equip != null ) {
				m_lock = UIEquipDetail.Create(m_equipDetailPrefab, UIEquipDetail.Type.ShowOnly, data.data.equip, null, null);
			} else {
				m_lock = UIItemDetail.Create(m_itemDetailPrefab, data.data.itemID, null);
			}
		}
	}
	
	void OnReceiveReward( CommandResult result, CommandError error ) {
		// On failure the mode and the lists stay as they were.
		if( error != null || result == null ) return;

		m_rewardList.ClearList(true);
		m_rewardList.ScrollTo(0f);

		var dataList = new List<RewardData>();
		foreach( CommandResult child in result.GetChildren("ranking_reward_list") ) {
			var item = new RewardData();
			item.Import(child);
			dataList.Add(item);
		}

		// Groups rewards by identical min and max order. Each pass takes the first remaining
		// reward's range, builds one row from every match, and removes those matches. For example,
		// rewards for ranges 1-1, 1-1 and 2-10 give two rows.
		while( dataList.Count > 0 ) {
			List<RewardData> sameList = dataList.FindAll(i=> i.minOrder == dataList[0].minOrder && i.maxOrder == dataList[0].maxOrder);
			
			var item = Utility.Instantiate<UIRankRewardListItem>(m_rewardPrefab);
			item.Init(m_control);
			item.SetData(sameList, Description);
			m_rewardList.AddItem(item );
			
			foreach( var reward in sameList ) {
				dataList.Remove(reward);
			}
		}
		
		// The mode before the summary is saved so that Back can return to it.
		m_prevType = m_type;
		m_type = Type.Reward;
		Refresh();
	}
	
	/// <summary>
	/// Clears the active list and moves every cached row back under this object, deactivated.
	/// </summary>
	private void ClearItem() {
		m_activeList.ClearList();
		var myTransform = transform;
		foreach (var item in m_itemList) {
			item.transform.parent = myTransform;
			item.gameObject.SetActive(false);
		}
	}

	void OnReceiveData( CommandResult result, CommandError error ) {
		if( error != null || result == null ) return;

		m_activeList.ClearList(true);
		m_activeList.ScrollTo(0f);
		m_itemList.Clear();

		// 取得値
		m_viewRankTop = Int32.MaxValue;
		// Top starts at the largest int and bottom at the smallest, so Min and Max over the
		// received ranks yield the range shown. With no rows, both keep these start values.
		m_viewRankEnd = Int32.MinValue;
		// A mode change drops the stored own rank and score. Within the same mode they are kept,
		// so a page without the player still shows the last known values.
		if (m_nextType != m_type) {
			m_isExistMe = false;
			m_myRecordRank = 0;
			m_myRecordPoint = 0;
		} else {
			ClearItem();
		}
		
		int index = 0;
		m_rankList.Import( result );
		
		foreach( RankingData item in m_rankList ) {
			// Each row is tagged with the requested mode, and UIRankingItem uses it to pick the
			// point or damage display.
			item.type = m_nextType;
			UIRankingItem listItem = null;
			if( index < m_itemList.Count ) {
				listItem = m_itemList[index++];
				listItem.gameObject.SetActive(true);
			} else {
				listItem = Utility.Instantiate<UIRankingItem>(m_rankerPrefab);
				// Only rows created for the first response keep their transitions; rows created
				// later have every transition set to skip.
				if( ! m_bFirstRequest ) {
					foreach( UITransition trn in listItem.transitionList ) {
						trn.skip = true;
					}
				}
				listItem.Init(m_control);
				m_itemList.Add(listItem);
				index++;
			}
			listItem.SetData(item);
			m_activeList.AddItem(listItem);

			if( item.memberData.isMe ) {
				m_isExistMe = true;
				m_myRecordRank = item.rank;
				m_myRecordPoint = item.score;
			}
			
			m_viewRankTop = Mathf.Min(m_viewRankTop, item.rank);
			m_viewRankEnd = Mathf.Max(m_viewRankEnd, item.rank);
		}
		// The server's count, plus one when the player is not on this page, to allow for the
		// appended own row. For example, 100 ranked players and no own row gives 101.
		m_rankingRecordMax = m_rankList.rankingMax + (m_isExistMe ? 0 : 1);    // 自分がいない場合は１行表示
		
		// ポイントで自分がいないとき(自分はチャレンジしていない)
		if( m_nextType == Type.Point && ! m_isExistMe && m_activeList.Count < kRecordNum ) {
			RankingData item = new RankingData();
			item.memberData = Work.userData;
			item.rank = m_rankingRecordMax;
			item.score = m_myRecordPoint;
			item.type = m_nextType;
			UIRankingItem listItem = null;
			if( index < m_itemList.Count ) {
				listItem = m_itemList[index++];
				listItem.gameObject.SetActive(true);
			} else {
				listItem = Utility.Instantiate<UIRankingItem>(m_rankerPrefab);
				if( ! m_bFirstRequest ) {
					foreach( UITransition trn in listItem.transitionList ) {
						trn.skip = true;
					}
				}
				listItem.Init(m_control);
				m_itemList.Add(listItem);
				index++;
			}
			listItem.SetData(item);
			m_activeList.AddItem(listItem);
			m_viewRankEnd = Mathf.Max(m_viewRankEnd, item.rank);
		}

		// m_type changes only here, after the rows are built, so a failed request leaves the
		// previous mode in place.
		m_type = m_nextType;
		Refresh();
		m_bFirstRequest = false;
	}
	
	/// <summary>戻る</summary>
	public void Back() {
		if( m_lock ) return;
		// From the detail list, Back returns to the summary; from the summary, it returns to the
		// saved mode. In a ranking mode, a past period reloads the current one, and only the
		// current period closes the screen.
		switch (m_type) {
		case Type.RewardDetail:
			TransitionManager.Inst.InitLeaveTransition(m_rewardList.gameObject);
			m_type = Type.Reward;
			Refresh();
			break;
		case Type.Reward:
			TransitionManager.Inst.InitLeaveTransition(m_rewardList.gameObject);
			m_type = m_prevType;
			Refresh();
			break;
		default:
			if (m_isCurrentRank) {
				// Setting m_lock to this blocks further input while the screen is being destroyed.
				m_lock = this;
				TransitionManager.Inst.InitLeaveTransition(gameObject);
				Destroy(gameObject);
			} else {
				ViewRanking(m_type, m_isSelf, true);
			}
			break;
		}
	}
	
	/// <summary>ページボタンを押したとき</summary>
	void OnPageButtonDown(int index) {
		index = Mathf.Max(1, index);	// 昇格戦安全策
		// The start is first clamped to rank 1. After that, a pending request, the page already
		// shown, or a start past the last rank makes the press do nothing.
		if( m_lock || index == m_viewRankTop || index > m_rankingRecordMax ) return;
		// Paging always requests with the self-centred flag off, starting at the given rank.
		m_lock = ApiCommand.GetRanking(gameObject, m_rankingKind, m_rankingTime, index, kRecordNum, false, OnReceiveData);
		LoadingIcon.Add(m_lock);
	}
}

public class UIRankingItem : UIListItem {
	#region SERIALIZE

	[SerializeField] LWFObjectEx m_layout;
    [SerializeField] AvatarThumbnail m_avatarThumb;

	#endregion
	#region VARIABLE
	
	RankingData m_data;

	#endregion
	#region MONOBEHAVIOUR

	public void Init(UIControl control) {
		m_layout.Load(m_layout.lwfName);
		// Width and height come from the loaded layout, so the row has its size before it is added
		// to a list.
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;
		m_layout.interactiveInView = true;

		m_layout.AddButtonReleaseHandler("in_hit_btn_avt_img", Profile);
	}

	#endregion

	#region METHOD
	
	public void Clear() {
		m_layout.SetText("txt_pc_name", string.Empty);
		m_layout.GotoAndPlayMovie("friend_foiiow_tag1", "invisible");
		m_layout.GotoAndPlayMovie("friend_foiiow_tag2", "invisible");
	}
	
	public void SetData( RankingData data ) {
		if( data == null || data.memberData == null ) return;
		Clear();
		m_data = data;

		// 個別データ設定
		if( data.rank < 4 && data.score > 0 ) {
			// Ranks 1 to 3 with a positive score use the rank1 to rank3 movies, and lower ranks
			// under the database threshold use digits. Everything else, including any score of 0,
			// shows ranking_out; for example, rank 2 with score 0 falls through to ranking_out.
			m_layout.GotoAndPlayMovie("_root.result_ranking_item.ranking_counter", 
				string.Format("rank{0}", data.rank));
		} else if(data.rank < Work.db.RankingOverThreshold && data.score > 0 ) {
			m_layout.SetNumberMovie("_root.result_ranking_item.ranking_counter", data.rank);
		} else {
			m_layout.GotoAndPlayMovie("_root.result_ranking_item.ranking_counter", "ranking_out");
		}
		m_layout.SetText("txt_pc_name", data.memberData.name, false);
		m_layout.GotoAndPlayMovie("icn_blow_up", "invisible");
		switch(m_data.type) {
		case UIRanking.Type.Point:
			m_layout.GotoAndPlayMovie("result_ranking_item", data.memberData.isMe ? "my_pc" : "pc");
			m_layout.SetNumberMovie("_root.result_ranking_item.rank_total_pt", data.score);
			break;
		case UIRanking.Type.Damage:
			m_layout.GotoAndPlayMovie("result_ranking_item", data.memberData.isMe ? "my_pc_damage" : "pc_damage");
			m_layout.SetNumberMovie("_root.result_ranking_item.rank_damage", data.score);
			break;
		default:
			break;
		}
		
        m_avatarThumb.SetContext(data.memberData.style);

		// Flag
		if( ! data.memberData.isMe ) {
			// Up to two tags are shown in order: friend first, then one follow tag, where a mutual
			// follow gives w_follow instead of follow or follower. The player's own row keeps both
			// tags hidden by Clear.
			var queue = new Queue<string>();
			if( data.memberData.isFriend ) queue.Enqueue("friend");
			if( data.memberData.isFollow ) queue.Enqueue( data.memberData.isFollower ? "w_follow" : "follow");
			else if( data.memberData.isFollower ) queue.Enqueue("follower");
			if( queue.Count > 0 ) m_layout.GotoAndPlayMovie("friend_foiiow_tag1", queue.Dequeue());
			if( queue.Count > 0 ) m_layout.GotoAndPlayMovie("friend_foiiow_tag2", queue.Dequeue());
		}
	}

	#endregion

	#region HANDLER

	/// <summary>詳細を開く</summary>
	private void Profile() {
		// Opens the profile only after SetData has stored a row that has member data.
		if( m_data != null && m_data.memberData != null ) {
			UserProfile.Create( m_data.memberData, null );
		}
	}
	
	#endregion
}

#region REWARD_DATA

/// <summary>アイテムの報酬や称号でテキストの入れ替え用</summary>
public class RewardData {
	#region VARIABLE
	public int itemKind;
	public int itemID;	// EquipIDもある
	public int num;
	public int maxOrder;
	public int minOrder;
	
	public EquipData equip;
	public TitleData title;
	
	string m_itemName;
	string m_message;
	#endregion
	
	public string message {
		get {
			// Built once and cached. Equipment and titles always report a count of 1, while items
			// use num. When none of the three is set, the text stays empty and is recomputed on
			// every read.
			if( ! string.IsNullOrEmpty(m_message) ) return m_message;
			if( equip != null )
				m_message = Lang.Format(Lang.Ranking.Reward, equip.name, 1);
			else if( title != null )
				m_message = Lang.Format(Lang.Ranking.Reward, title.name, 1);
			else if( itemID != 0 )
				m_message = Lang.Format(Lang.Ranking.Reward, itemName, num);
			return m_message;
		}
	}
	
	public string itemName {
		get {
			// Cached like message. An item ID that is missing from the master table gives a fixed
			// placeholder name.
			if( ! string.IsNullOrEmpty(m_itemName) ) return m_itemName;
			if( equip != null ) {
				m_itemName = equip.name;
			} else if( title != null ) {
				m_itemName = title.name;
			} else if( itemID != 0 ) {
				MasterItem i;
				if( Work.db_master.item.TryGetValue(itemID, out i) ) {
					m_itemName = i.name;
				} else {
					m_itemName = "?????";
				}
			}
			return m_itemName;
		}
	}

	/// <summary>リセット</summary>
	public void Clear() {
		itemID = 0;
		num = 0;
		m_message = m_itemName = string.Empty;
	}
	
	/// <summary>データ取得</summary>
	public void Import( CommandResult param ) {
		Clear();
		foreach( var i in param ) {
			switch( i.Key ) {
			case "min_order"	:	minOrder	= i.GetInt();		break;
			case "max_order"	:	maxOrder	= i.GetInt();		break;
			case "reward_kind":		itemKind	= i.GetInt();		break;
			case "in_kind_id"	:	itemID		= i.GetInt();		break;
			case "value"		:	num			= i.GetInt();		break;
			}
		}
		// Other kinds create neither object and are handled as plain items by itemID.
		switch (itemKind) {
		case 3:	// 称号
			title = new TitleData();
			Work.db_master.title[itemID].CopyTo(title);
			break;
		case 2:	// 装備
			equip = new EquipData();
			Work.db_master.equip[itemID].CopyTo(equip);
			break;
		}
	}
}

public class UIRewardListItem : UIListItem {
	[SerializeField] LWFObjectEx m_layout;
    [SerializeField] EquipThumb m_equipThumb;
    [SerializeField] ItemThumbnail m_itemThumb;

	RewardData m_data;
	Action<UIRewardListItem> m_callback;
	
	public RewardData data { get { return m_data; } }

	/// <summary>初期化</summary>
	public void Init(UIControl control) {
		m_layout.Load(m_layout.lwfName);
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;
		m_layout.AddButtonReleaseHandler("in_hit_present_image", OnDetail );
	}
	
	/// <summary>クリア</summary>
	public void Clear() {
		m_data = null;
		m_callback = null;
	}

	/// <summary>データセット</summary>
	public void SetData(RewardData data, Action<UIRewardListItem> callback) {
		m_data = data;
		m_callback = callback;
		
		m_layout.SetText("_root.reward_item.txt_item_name", m_data.message );
		
        // At most one thumbnail is shown: the equipment thumbnail if there is equipment, otherwise
        // the item thumbnail with the title's or item's ID, or neither when the reward has no ID.
        if (m_data.equip != null) {
            m_equipThumb.gameObject.SetActive(true);
            m_equipThumb.SetEquip(m_data.equip);
            m_itemThumb.Clear();
            m_itemThumb.gameObject.SetActive(false);
        } else if (m_data.title != null) {
            m_equipThumb.Clear();
            m_equipThumb.gameObject.SetActive(false);
            m_itemThumb.gameObject.SetActive(true);
            m_itemThumb.SetItem(m_data.title.titleID, ItemThumbnail.Type.Item);
        } else if (m_data.itemID != 0) {
            m_equipThumb.Clear();
            m_equipThumb.gameObject.SetActive(false);
            m_itemThumb.gameObject.SetActive(true);
            m_itemThumb.SetItem(m_data.itemID, ItemThumbnail.Type.Item);
        } else {
            m_equipThumb.Clear();
            m_equipThumb.gameObject.SetActive(false);
            m_itemThumb.Clear();
            m_itemThumb.gameObject.SetActive(false);
        }
	}
	
	/// <summary>詳細表示</summary>
	private void OnDetail() {
		// The tap is reported only if SetData supplied a callback; Clear removes it.
		if( m_callback != null ) {
			m_callback(this);
		}
	}
}

#endregion
