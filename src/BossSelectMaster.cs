using System;


/// <summary>
/// ボスモード選択マスターデータ
/// </summary>
public class BossSelectMaster {
  
  /// <summary>
  /// Key under which the server result carries the selection ID; Import matches it to fill
  /// bossSelectID.
  /// </summary>
  public const string kIndexKey = "boss_select_id";

  /// <summary>
  /// ボス選択ID
  /// </summary>
  public int bossSelectID;

  /// <summary>
  /// ボスエリアID
  /// </summary>
  public int bossAreaID;

  /// <summary>
  /// クリア選択ID
  /// </summary>
  public string clearSelectID;

  /// <summary>
  /// 表示名
  /// </summary>
  public string name;

  /// <summary>
  /// ボスID
  /// </summary>
  public int bossID;

  /// <summary>
  /// ステージID
  /// </summary>
  public int stageID;

  /// <summary>
  /// ボスドロップID
  /// </summary>
  public int bossDropID;

  /// <summary>
  /// 敵のランク
  /// </summary>
  public int rank;

  /// <summary>
  /// クエストの種別
  /// </summary>
  public int kind;

  /// <summary>
  /// 渇望度
  /// </summary>
  public int useStamina;

  /// <summary>
  /// 消費アイテムID
  /// </summary>
  public int useItemID;

  /// <summary>
  /// 消費アイテム数
  /// </summary>
  public int useItemNum;

  /// <summary>
  /// オープン時間
  /// </summary>
	public DateTime openTime;

  /// <summary>
  /// クローズ時間
  /// </summary>
  public DateTime closeTime;

  /// <summary>
  /// 開始時間
  /// </summary>
  public DateTime startTime;

  /// <summary>
  /// 終了時間
  /// </summary>
  public DateTime endTime;

  /// <summary>
  /// 優先度
  /// </summary>
  public int priority;

  /// <summary>
  /// 開催時演出ID
  /// </summary>
  public int openEffectID;

  /// <summary>
  /// Import
  /// </summary>
  /// <param name='result'>Column-Value pair.</param>
  public virtual void Import(CommandResult result) {

    // Fields whose keys are missing keep their previous values, which after construction are 0,
    // null or DateTime.MinValue. A repeated key overwrites the earlier value.
    foreach (var v in result) {
      switch (v.Key) {
      case kIndexKey:
        bossSelectID = v.GetInt();
        break;
      case "boss_area_id":
        bossAreaID = v.GetInt();
        break;
      case "clear_select_id":
        // clearSelectID is read as a string here, while MissionMaster reads its clear_select_id as
        // an int.
        clearSelectID = v.GetString();
        break;
      case "name":
        name = v.GetString();
        break;
      case "boss_id":
        bossID = v.GetInt();
        break;
      case "stage_id":
        stageID = v.GetInt();
        break;
      case "boss_drop_id":
        bossDropID = v.GetInt();
        break;
      case "rank":
        rank = v.GetInt();
        break;
      case "kind":
        kind = v.GetInt();
        break;
      case "use_stamina":
        useStamina = v.GetInt();
        break;
      case "use_item_id":
        useItemID = v.GetInt();
        break;
      case "use_item_num":
        useItemNum = v.GetInt();
        break;
      case "open_time":
        // All four times come from GetDate. This class does not check that open precedes close or
        // that start precedes end.
        openTime = v.GetDate();
        break;
      case "close_time":
        closeTime = v.GetDate();
        break;
      case "start_time":
        startTime = v.GetDate();
        break;
      case "end_time":
        endTime = v.GetDate();
        break;
      case "priority":
        priority = v.GetInt();
        break;
      case "open_effect_id":
        openEffectID = v.GetInt();
        break;
      }
    }
  }

  /// <summary>
  /// Copies to.
  /// </summary>
  /// <param name='dst'>Destination.</param>
  public virtual void CopyTo(BossSelectMaster dst) {
    // This is a field-by-field copy. Strings are shared by reference, and the DateTime values are
    // copied because they are value types.
    dst.bossSelectID = this.bossSelectID;
    dst.bossAreaID = this.bossAreaID;
    dst.clearSelectID = this.clearSelectID;
    dst.name = this.name;
    dst.bossID = this.bossID;
    dst.stageID = this.stageID;
    dst.bossDropID = this.bossDropID;
    dst.rank = this.rank;
    dst.kind = this.kind;
    dst.useStamina = this.useStamina;
    dst.useItemID = this.useItemID;
    dst.useItemNum = this.useItemNum;
    dst.openTime = this.openTime;
    dst.closeTime = this.closeTime;
    dst.startTime = this.startTime;
    dst.endTime = this.endTime;
    dst.priority = this.priority;
    dst.openEffectID = this.openEffectID;
  }
  
  /// <summary>
  /// ステージバンドル名
  /// </summary>
  public string stageBundleName { get { return string.Format("Stage{0:D2}", stageID); } }

  /// <summary>
  /// ルーム状態 (room_status). explain は CSDEF.BATTLE に無い値
  /// </summary>
  public enum BattleRoomStatus { explain = 2, end = CSDEF.BATTLE.ROOM_STATUS_END }

  /// <summary>
  /// ボスの種類 (BattleInfo.bossKind). LAST（最終戦争）は kind 2 (HomePortal, BattleBase と同じ)
  /// </summary>
  public enum BossKind { NORMAL = CSDEF.BOSS.SELECT_KIND_NORMAL, LAST = CSDEF.BOSS.SELECT_KIND_SUPER }
}
