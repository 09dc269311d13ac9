/// <summary>
/// プラットフォーム別アチーブメントID取得マスター.
/// </summary>
public class PlatformAchievement {

  /// <summary>
  /// Column "id" is stored in masterID.
  /// </summary>
  public const string kIndexKey = "id";

  /// <summary>
  /// マスター管理するときのプライマリーキー.
  /// </summary>
  public int masterID;
  
  /// <summary>
  /// プラットフォーム
  /// </summary>
  public int platform;

  /// <summary>
  /// missionマスターとの連結プライマリーキー.
  /// </summary>
  public int missionSelectID;

  /// <summary>
  /// アチーブメントID
  /// </summary>
  public string achievementID;

  public int iconID;

  /// <summary>
  /// 開始時にオープンしているか0,1
  /// </summary>
  public int defaultOpen;

  public int point;

  public int priority;

  /// <summary>
  /// Unknown keys are ignored. mission_select_id uses the same column name as MissionMaster's key,
  /// and achievement_id is kept as a string, not a number.
  /// </summary>
  public virtual void Import(CommandResult param) {
    foreach (var v in param) {
      switch (v.Key) {
      case kIndexKey:
        masterID = v.GetInt();
        break;
      case "platform":
        platform = v.GetInt();
        break;
      case "mission_select_id":
        missionSelectID = v.GetInt();
        break;
      case "achievement_id":
        achievementID = v.GetString();
        break;
      case "icon_id":
        iconID = v.GetInt();
        break;
      // Read as an int holding 0 or 1, as the field's own comment says.
      case "default_open":
        defaultOpen = v.GetInt();
        break;
      case "point":
        point = v.GetInt();
        break;
      case "priority":
        priority = v.GetInt();
        break;

      }
    }
  }
}
