using UnityEngine;
using System;

/// <summary>
/// レアリティデータ
/// </summary>
[Serializable]
public class RarityData
{
	/// <summary>
	/// 名前
	/// </summary>
	public string name;
	/// <summary>
	/// ID
	/// </summary>
	public int id;
	/// <summary>
	/// ラベル
	/// </summary>
	public string label;
	/// <summary>
	/// アニメ有無
	/// </summary>
	public bool anim;
	/// <summary>
	/// ジングルラベル
	/// </summary>
	public string jingleLabel;
}

/// <summary>
/// チュートリアルシーン定義
/// </summary>
[Serializable]
public class TutorialScene
{
	public int step;
	// Baseとなるシーン
	public string baseSceneName;
	// チュートリアルで出すシーン
	public string tutorialSceneName;
}

/// <summary>
/// 初援助、初リベンジ、初戦争用
/// チュートリアルシーン定義
/// </summary>
[Serializable]
public class FirstViewTutorialScene
{
	/// <summary>
	/// 音入れフラグ
	/// </summary>
	public int flag;
	// Baseとなるシーン
	public string baseSceneName;
	// チュートリアルで出すシーン
	public string tutorialSceneName;

}

/// <summary>
/// トランジショングループクラス
/// </summary>
[Serializable]
public class TransitionGroup
{
	/// <summary>
	/// 遷移名前
	/// </summary>
	public string name;
	/// <summary>
	/// 遷移タイプ
	/// </summary>
	public Type type;
	/// <summary>
	/// 遷移時間（待機時間）
	/// </summary>
	public float time;
	
	/// <summary>
	/// トランジションの挙動
	/// </summary>
	public enum Type
	{
		None,
		Delay,
	}
}
/// <summary>
/// スライドトランジションパラメータクラス
/// </summary>
[Serializable]
public class SlideTransitionParam
{
	/// <summary>
	/// 遷移名前
	/// </summary>
	public string name;
	/// <summary>
	/// 出現時の位置ずらし量
	/// </summary>
	public Vector2 enterOffset;
	/// <summary>
	/// 出現に要する時間
	/// </summary>
	public float	enterTime;
	/// <summary>
	/// 出現時の加速度カーブ
	/// </summary>
	[SerializeField]
	public AnimationCurve enterCurve;
	
	/// <summary>
	/// 消失時の位置ずらし量
	/// </summary>
	public Vector2 leaveOffset;
	/// <summary>
	/// 消失に要する時間
	/// </summary>
	public float	leaveTime;
	/// <summary>
	/// 消失時の加速度カーブ
	/// </summary>
	[SerializeField]
	public AnimationCurve leaveCurve;
}


/// <summary>
/// アルファトランジションパラメータクラス
/// </summary>
[Serializable]
public class AlphaTransitionParam
{
	/// <summary>
	/// 遷移名前
	/// </summary>
	public string name;
	/// <summary>
	/// 出現時のalpha値
	/// </summary>
	public float enterAlpha;
	/// <summary>
	/// 出現に要する時間
	/// </summary>
	public float	enterTime;
	/// <summary>
	/// 出現時の加速度カーブ
	/// </summary>
	[SerializeField]
	public AnimationCurve enterCurve;
	
	/// <summary>
	/// 表示時のalpha値
	/// </summary>
	public float mainAlpha;
	
	/// <summary>
	/// 消失時のalpha
	/// </summary>
	public float leaveAlpha;
	/// <summary>
	/// 消失に要する時間
	/// </summary>
	public float	leaveTime;
	/// <summary>
	/// 消失時の加速度カーブ
	/// </summary>
	[SerializeField]
	public AnimationCurve leaveCurve;

}		

/// <summary>
/// スライドアルファトランジションパラメータクラス
/// </summary>
[Serializable]
public class SlideAlphaTransitionParam
{
	/// <summary>
	/// 遷移名前
	/// </summary>
	public string name;
	/// <summary>
	/// 出現時のalpha値
	/// </summary>
	public float enterAlpha;
	/// <summary>
	/// 出現時の位置ずらし量
	/// </summary>
	public Vector2 enterOffset;
	/// <summary>
	/// 出現に要する時間
	/// </summary>
	public float	enterTime;
	/// <summary>
	/// 出現時の加速度カーブ
	/// </summary>
	[SerializeField]
	public AnimationCurve enterCurve;
	
	
	/// <summary>
	/// 表示時のalpha値
	/// </summary>
	public float mainAlpha;
	
	/// <summary>
	/// 消失時のalpha
	/// </summary>
	public float leaveAlpha;
	/// <summary>
	/// 消失時の位置ずらし量
	/// </summary>
	public Vector2 leaveOffset;
	/// <summary>
	/// 消失に要する時間
	/// </summary>
	public float	leaveTime;
	/// <summary>
	/// 消失時の加速度カーブ
	/// </summary>
	[SerializeField]
	public AnimationCurve leaveCurve;
}

/// <summary>
/// ポップアップトランジションパラメータクラス
/// </summary>
[Serializable]
public class PopupTransitionParam
{
	/// <summary>
	/// 遷移名前
	/// </summary>
	public string name;
	/// <summary>
	/// 出現時のalpha値
	/// </summary>
	public float enterAlpha;
	/// <summary>
	/// 出現時の大きさ
	/// </summary>
	public Vector2 enterScale;
	/// <summary>
	/// 出現に要する時間
	/// </summary>
	public float	enterTime;
	/// <summary>
	/// 出現時の加速度カーブ
	/// </summary>
	[SerializeField]
	public AnimationCurve enterCurve;
	
	
	/// <summary>
	/// 表示時のalpha値
	/// </summary>
	public float mainAlpha;
	
	/// <summary>
	/// 消失時のalpha
	/// </summary>
	public float leaveAlpha;
	/// <summary>
	/// 消失時の大きさ
	/// </summary>
	public Vector2 leaveScale;
	/// <summary>
	/// 消失に要する時間
	/// </summary>
	public float	leaveTime;
	/// <summary>
	/// 消失時の加速度カーブ
	/// </summary>
	[SerializeField]
	public AnimationCurve leaveCurve;
}



/// <summary>
/// タイトル以外参照・大きめのデータ
/// </summary>
public class LocalDatabase : ScriptableObject
{
		/// <summary>
		/// タイプ
		/// </summary>
		[SerializeField]
		private EquipKindData[] m_kinds;
		/// <summary>
		/// 汎用属性データ
		/// </summary>
		[SerializeField]
		private CardAttribute m_attributeDef;
		/// <summary>
		/// 属性リスト
		/// </summary>
		[SerializeField]
		private CardAttribute[] m_attributes;
		/// <summary>
		/// 武器タイプリスト
		/// </summary>
		[SerializeField]
		private ArmsTypeData[] m_armsTypes;
		/// <summary>
		/// 状態異常データ
		/// </summary>
		[SerializeField]
		private BuffData[] m_buffs;
		/// <summary>
		/// 希少性リスト
		/// </summary>
		[SerializeField]
		private RarityData[] m_rarities;
	
		[SerializeField]
		private AvatarContext m_defaultStyle;
	
		/// <summary>
		/// タイプを取得する.
		/// </summary>
		/// <param name="kindID">タイプid</param>
		/// <return>タイプ</return>
		public EquipKindData GetKind(int kindID)
		{
				// Lookup falls back to the first entry and only logs an error, so an unknown kind
				// ID never yields null; m_kinds must hold at least one entry or the fallback
				// throws IndexOutOfRangeException.
				EquipKindData ret = System.Array.Find(m_kinds, i => i.id == kindID);
				
				if (ret == null) {
						Debug.LogError("Unknown kind. " + kindID);
						ret = m_kinds[0];				
				}
				return ret;				
		}
		/// <summary>
		/// kindID判定
		/// </summary>
		/// <param name="kindID">Kind I.</param>
		public bool CheckKindID(int kindID)
		{
			// Same search as GetKind, but it reports a miss as false instead of substituting the
			// first entry; call this before GetKind when a silent fallback would hide bad data.
			if (System.Array.Find(m_kinds, i => i.id == kindID) != null) {
						return true;
				} else {
						Debug.LogError("KindID Error." + kindID);
						return false;					
				}
		}
		/// <summary>
		/// データを取得する.
		/// </summary>
		/// <return>データ</return>
		public EquipKindData[] kinds {
				get { return m_kinds;}
		}
		/// <summary>
		/// デフォルトスタイル
		/// </summary>
		/// <value>The default style.</value>
		public AvatarContext defaultStyle {
			get { return m_defaultStyle; }
		}

		/// <summary>
		/// 属性を取得する.
		/// </summary>
		/// <param name="attributeID">属性id</param>
		/// <return>属性</return>
		public CardAttribute GetAttribute(int attributeID)
		{
				// ID 4 is answered by m_attributeDef, which lives outside m_attributes, so it must
				// be checked before the array search or it would be reported as unknown.
				if (attributeID == 4) {
						return m_attributeDef;
				}
				CardAttribute ret = System.Array.Find(m_attributes, i => i.id == attributeID);

				if (ret == null) {
						Debug.LogError("Unknown attribute. " + attributeID);
						// The fallback is the first listed attribute, not m_attributeDef, so an
						// unknown ID and ID 4 resolve to different data.
						ret = m_attributes[0];
				}
				return ret;
		}
		/// <summary>
		/// AttirbuteID判定
		/// </summary>
		/// <param name="attributeID">attributeID</param>
		public bool CheckAttributeID(int attributeID)
		{
				// Keeps the same rule as GetAttribute: ID 4 counts as valid even though it is not
				// in m_attributes.
				if (attributeID == 4 || System.Array.Find(m_attributes, i => i.id == attributeID) != null) {
						return true;
				} else {
						Debug.LogError("AttirbuteID Error." + attributeID);
						return false;						
				}
		}
		/// <summary>
		/// 汎用属性を先頭にした属性リストを取得する.
		/// </summary>
		/// <return>データ</return>
		public CardAttribute[] attributes {
				get {
						// Builds a new array on every read, one longer than m_attributes, with the
						// default attribute at index 0. For example, three configured attributes
						// give four entries. Cache the result in hot loops.
						CardAttribute[] ret = new CardAttribute[m_attributes.Length + 1];
						ret[0] = m_attributeDef;	
					
						for (int i = 0; i < m_attributes.Length; ++i) {
								ret[i + 1] = m_attributes[i];
						}
						return ret;
				}
		}
		/// <summary>
		/// 武器タイプを取得する.
		/// </summary>
		/// <param name="armsTypeID">武器タイプid</param>
		/// <return>武器タイプ</return>
		public ArmsTypeData GetArmsType(int armsTypeID)
		{
				// Unlike the other lookups, a miss here logs nothing, so a wrong arms type ID
				// quietly becomes the first entry.
				ArmsTypeData ret = System.Array.Find(m_armsTypes, i => i.id == armsTypeID);
		
				if (ret == null) {
						ret = m_armsTypes[0];
				}
				return ret;
		}
		/// <summary>
		/// 武器判定
		/// </summary>
		/// <param name="armsTypeID"></param>
		public bool CheckArmsTypeID(int armsTypeID)
		{
				if (System.Array.Find(m_armsTypes, i => i.id == armsTypeID) != null) {
						return true;
				} else {
						// The message says "Group" although this checks arms type IDs; search the
						// logs for this text.
						Debug.LogError("Group Error." + armsTypeID);
						return false;						
				}
		}
		/// <summary>
		/// データを取得する.
		/// </summary>
		/// <return>データ</return>
		public ArmsTypeData[] armsTypes {
				get { return m_armsTypes;}
		}
		/// <summary>
		/// 状態異常データを取得する.
		/// </summary>
		/// <return>データ</return>
		public BuffData[] buffs {
				get { return m_buffs;}
		}
		/// <summary>
		/// このクラスで保持している希少性から指定した希少性の情報を取得する。
		/// </summary>
		/// <param name="rarityID">希少性ID</param>
		public RarityData GetRarity(int rarityID)
		{
				RarityData ret = System.Array.Find(m_rarities, i => i.id == rarityID);
		
				if (ret == null) {
						// A miss only logs a warning, not an error; the first rarity is returned,
						// and m_rarities must not be empty.
						Debug.LogWarning("Rarity not found." + rarityID);
						ret = m_rarities[0];
				}
				return ret;
		}	
		/// <summary>
		/// rarityID判定
		/// </summary>
		/// <param name="rarityID"></param>
		public bool CheckRarity(int rarityID)
		{
				RarityData ret= System.Array.Find(m_rarities, i => i.id == rarityID);
				if (ret != null) {
						return true;
				} else {
						Debug.LogError("rarityID Error." + rarityID);
						return false;									
				}
		}				
		/// <summary>
		/// 希少性のリストを取得する。
		/// </summary>
		public RarityData[] rarities {
				get { return m_rarities; }	
		}
		/// <summary>
		/// フォロワーボーナス種別
		/// </summary>
		[SerializeField]
		private FollowerBonusKind[] m_followerBonusKinds;
		public FollowerBonusKind GetFollowerBonusKind(int kind)
		{
			// Linear scan that returns the first match, so with duplicate kind values the later
			// entries are never reachable.
			for (int i=0; i<m_followerBonusKinds.Length; i++) {
				if (m_followerBonusKinds[i].kind == kind) {
					return m_followerBonusKinds[i];		
				}
			}
			// Falls back to the first entry; an empty m_followerBonusKinds makes this throw.
			Debug.LogWarning("FollowerBonusKind not found. kind:" + kind);
			return m_followerBonusKinds[0];
		}

		/// <summary>
		/// ミッション達成カテゴリー
		/// </summary>
		[SerializeField]
		private MissionEventCategory[] m_missionEventCategorys;
		public MissionEventCategory GetMissionEventCategory(int category)
		{
			// First match wins; duplicate categories after it are shadowed.
			for (int i=0; i<m_missionEventCategorys.Length; i++) {
				if (m_missionEventCategorys[i].category == category) {
					return m_missionEventCategorys[i];		
				}
			}
			Debug.LogWarning("MissionEventCategory not found. category:" + category);
			return m_missionEventCategorys[0];
		}
		/// <summary>
		/// 招待URL
		/// </summary>
		[SerializeField]
		private string[] m_InviteUrlArr;
		
		/// <summary>
		/// チュートリアル
		/// </summary>
		[SerializeField]
		private TutorialScene[] m_TutorialScenes;

		/// <summary>
		/// 初援助、初リベンジ、初戦争用チュートリアル
		/// </summary>
		[SerializeField]
		private FirstViewTutorialScene[] m_firstViewTutorialScenes;
		public FirstViewTutorialScene[] GetFirstViewTutorialArr()
		{
			return m_firstViewTutorialScenes;
		}
		
		/// <summary>
		/// チュートリアルシーン定義取得
		/// </summary>
		/// <returns></returns>
		public TutorialScene[] GetTutorialScenes(int step)
		{
			// Returns every scene registered for the step, in inspector order; an unknown step
			// gives an empty array, not null.
			return Array.FindAll(m_TutorialScenes, i => i.step == step);
		}
	
		/// <summary>
		/// トランジショングループ
		/// </summary>
		[SerializeField]
		private TransitionGroup[] m_transitionGroups;
		
		[SerializeField]
		private SlideTransitionParam[] m_slideTransitionParams;
		
		[SerializeField]
		private AlphaTransitionParam[] m_alphaTransitionParams;
		
		[SerializeField]
		private SlideAlphaTransitionParam[] m_slideAlphaTransitionParams;
		
		[SerializeField]
		private PopupTransitionParam[] m_popupTransitionParams;
		
		public TransitionGroup GetTransitionGroup(int i)
		{
			var ary = m_transitionGroups;
			// Only the upper bound is checked, so a negative index throws instead of falling back
			// to entry 0. An index at or past the length gets entry 0.
			return i < ary.Length ? ary[i] : ary[0];
		}

		/// <summary>
		/// スライドトランジションを取得
		/// 存在しなかった場合は先頭を返す
		/// </summary>
		/// <returns>スライドトランジションのパラメータ</returns>
		/// <param name="i">取得したいトランジションの番号</param>
		public SlideTransitionParam GetSlideTrasitionParam(int i)
		{
			var ary = m_slideTransitionParams;
			// Same rule as GetTransitionGroup: negative indices are not guarded.
			return i < ary.Length ? ary[i] : ary[0];
		}
		
		/// <summary>
		/// アルファトランジションを取得
		/// 存在しなかった場合は先頭を返す
		/// </summary>
		/// <returns>アルファトランジションのパラメータ</returns>
		/// <param name="i">取得したいトランジションの番号</param>
		public AlphaTransitionParam GetAlphaTrasitionParam(int i)
		{
			var ary = m_alphaTransitionParams;
			return i < ary.Length ? ary[i] : ary[0];
		}
		
		/// <summary>
		/// スライドアルファトランジションを取得
		/// 存在しなかった場合は先頭を返す
		/// </summary>
		/// <returns>スライドアルファトランジションのパラメータ</returns>
		/// <param name="i">取得したいトランジションの番号</param>
		public SlideAlphaTransitionParam GetSlideAlphaTrasitionParam(int i)
		{
			var ary = m_slideAlphaTransitionParams;
			return i < ary.Length ? ary[i] : ary[0];
		}
		
		/// <summary>
		/// ポップアップトランジションを取得
		/// 存在しなかった場合は先頭を返す
		/// </summary>
		/// <returns>ポップアップトランジションのパラメータ</returns>
		/// <param name="i">取得したいトランジションの番号</param>
		public PopupTransitionParam GetPopupTrasitionParam(int i)
		{
			var ary = m_popupTransitionParams;
			return i < ary.Length ? ary[i] : ary[0];
		}
		public TransitionGroup[] GetTransitionGroups()
		{
			return m_transitionGroups;
		}
		
		public SlideTransitionParam[] GetSlideTrasitionParams()
		{
			return m_slideTransitionParams;
		}
		
		public AlphaTransitionParam[] GetAlphaTrasitionParams()
		{
			return m_alphaTransitionParams;
		}
		
		public SlideAlphaTransitionParam[] GetSlideAlphaTrasitionParams()
		{
			return m_slideAlphaTransitionParams;
		}
		
		public PopupTransitionParam[] GetPopupTrasitionParams()
		{
			return m_popupTransitionParams;
		}
		/// <summary>
		/// 招待URL
		/// </summary>
		/// <returns></returns>
		public string GetInviteURL(int id = 0)
		{
			string ret = null;

			// Both bounds are checked here. Null is returned only for an out-of-range ID or a null
			// slot, and either case falls back to entry 0.
			if (0 <= id && id < m_InviteUrlArr.Length) {
				ret = m_InviteUrlArr[id];
			}

			if (ret == null) {
				// The message says "GuildStyle" but refers to invite URLs.
				Debug.LogWarning("GuildStyle not found. " + id);
				return m_InviteUrlArr[0];
			}
			return ret;
		}
		/// <summary>
		/// フォロワーの連鎖限界数取得
		/// </summary>
		[SerializeField]				
		private int m_maxNestCountForFollower;
		public int MaxNestCountForFollower {
			get { return m_maxNestCountForFollower; }
		}		
		/// <summary>
		/// 闘技場ランキング描画数
		/// </summary>
		[SerializeField]				
		private int m_rankingOverThreshold;
		public int RankingOverThreshold {
			get { return m_rankingOverThreshold; }
		}	
		[SerializeField]				
		private string[] m_defaultUserNameArr;
		public string[] DefaultUserNameArr {
			get { return m_defaultUserNameArr; }
		}	
		[SerializeField]				
		private string[] m_GraphicLevelTerminal;
		public string[] GraphicLevelTerminal {
			get { return m_GraphicLevelTerminal; }
		}	
}
