/// <summary>
/// ミッションマスター.
/// </summary>
public class MissionMaster {

  /// <summary>
  /// Primary key column, stored in selectID rather than ID.
  /// </summary>
  public const string kIndexKey = "mission_select_id";

  /// <summary>
  /// ミッションID
  /// </summary>
  public int selectID;

  /// <summary>
  /// クリア時の次選択ID
  /// </summary>
  public int clearSelectID;

  /// <summary>
  /// ミッションタイプ.
  /// </summary>
  public int ID;

  /// <summary>
  /// ミッション名.
  /// </summary>
  public string name;

  /// <summary>
  /// 説明文テキスト.
  /// </summary>
  public string message;

  /// <summary>
  /// OPEN時間.
  /// </summary>
  public int week;

  /// <summary>
  /// カテゴリID.
  /// </summary>
  public int category;

  /// <summary>
  /// ミッションの種類.
  /// </summary>
  public int kind;

  /// <summary>
  /// アイコンID.
  /// </summary>
  public int iconID;

  /// <summary>
  /// ミッションの種類(細分化).
  /// </summary>
  public int subKind;

  /// <summary>
  /// ミッションの種類による値.
  /// 
  /// mission.sub_kind で種類が決まる。
  /// </summary>
  public int subValue;
  
  /// <summary>
  /// 条件値.
  /// </summary>
  public int norma;
  
  /// <summary>
  /// アイテムの種類1.
  /// </summary>
  public int item1Type;
  
  /// <summary>
  /// アイテム1の項目id.
  /// </summary>
  public int item1ID;
  
  /// <summary>
  /// アイテム1の種類による値. 条件値.
  /// </summary>
  public int item1Value;

  /// <summary>
  /// アイテムの種類2.
  /// </summary>
  public int item2Type;
  
  /// <summary>
  /// アイテム2の項目id.
  /// </summary>
  public int item2ID;
  
  /// <summary>
  /// アイテム2の種類による値.
  /// </summary>
  public int item2Value;

  public MissionMaster() {
    // Chained assignment sets both strings to empty so rows lacking them never leave null.
    message = name = string.Empty;
  }

  /// <summary>
  /// Keys absent from the row keep their earlier values, so reusing an instance can mix rows.
  /// </summary>
  public virtual void Import(CommandResult param) {
    foreach (var v in param) {
      switch (v.Key) {
      case kIndexKey:
        selectID = v.GetInt();
        break;
      case "clear_select_id":
        clearSelectID = v.GetInt();
        break;
      case "name":
        name = v.GetString();
        break;
      case "message":
        message = v.GetString();
        break;
      // mission_id fills ID, kept apart from the select ID key above.
      case "mission_id":
        ID = v.GetInt();
        break;
      case "week":
        week = v.GetInt();
        break;
      case "category":
        category = v.GetInt();
        break;
      case "kind":
        kind = v.GetInt();
        break;
      case "icon_id":
        iconID = v.GetInt();
        break;
      case "sub_kind":
        subKind = v.GetInt();
        break;
      case "sub_value":
        subValue = v.GetInt();
        break;
      case "norma":
        norma = v.GetInt();
        break;
      // Reward columns reward_kindN, in_kind_idN and in_kind_valueN map onto the itemN Type, ID
      // and Value fields for N 1 and 2.
      case "reward_kind1":
        item1Type = v.GetInt();
        break;
      case "in_kind_id1":
        item1ID = v.GetInt();
        break;
      case "in_kind_value1":
        item1Value = v.GetInt();
        break;
      case "reward_kind2":
        item2Type = v.GetInt();
        break;
      case "in_kind_id2":
        item2ID = v.GetInt();
        break;
      case "in_kind_value2":
        item2Value = v.GetInt();
        break;
      }
    }
  }

  /// <summary>
  /// Copies all eighteen fields Import fills; strings are assigned by reference.
  /// </summary>
  public virtual void CopyTo(MissionMaster dst) {
    dst.selectID = this.selectID;
    dst.clearSelectID = this.clearSelectID;
    dst.ID = this.ID;
    dst.name = this.name;
    dst.message = this.message;
    dst.week = this.week;
    dst.category = this.category;
    dst.kind = this.kind;
    dst.iconID = this.iconID;
    dst.subKind = this.subKind;
    dst.subValue = this.subValue;
    dst.norma = this.norma;
    dst.item1Type = this.item1Type;
    dst.item1ID = this.item1ID;
    dst.item1Value = this.item1Value;
    dst.item2Type = this.item2Type;
    dst.item2ID = this.item2ID;
    dst.item2Value = this.item2Value;
  }
}
