using System;


/// <summary>
/// ボスモードエリアーマスターデータ
/// </summary>
public class BossAreaMaster {
  
  /// <summary>
  /// Key under which the server result carries the area ID; Import matches it to fill bossAreaID.
  /// </summary>
  public const string kIndexKey = "boss_area_id";

  /// <summary>
  /// ボスエリアID
  /// </summary>
  public int bossAreaID;

  /// <summary>
  /// 種別(1:改心モード　2:ボスモード)
  /// </summary>
  public int kind;

  /// <summary>
  /// 名称(表示) 
  /// </summary>
  public string name;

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
  /// Import
  /// </summary>
  /// <param name='result'>Column-Value pair.</param>
  public virtual void Import(CommandResult result) {

    // Only the listed keys are read. Missing keys leave their fields unchanged, so a reused
    // instance can keep values from an earlier import.
    foreach (var v in result) {
      switch (v.Key) {
      case kIndexKey:
        bossAreaID = v.GetInt();
        break;
      case "kind":
        kind = v.GetInt();
        break;
      case "name":
        name = v.GetString();
        break;
      case "open_time":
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
      }
    }
  }

  /// <summary>
  /// Copies to.
  /// </summary>
  /// <param name='dst'>Destination.</param>
  public virtual void CopyTo(BossAreaMaster dst) {
    // Copies every field read by Import, so dst ends up matching this record.
    dst.bossAreaID = this.bossAreaID;
    dst.kind = this.kind;
    dst.name = this.name;
    dst.openTime = this.openTime;
    dst.closeTime = this.closeTime;
    dst.startTime = this.startTime;
    dst.endTime = this.endTime;
  }
}
