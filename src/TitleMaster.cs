/// <summary>
/// 称号マスター.
/// </summary>
public class TitleMaster {

  /// <summary>
  /// Key under which the server result carries the title ID; Import matches it to fill titleID.
  /// </summary>
  public const string kIndexKey = "title_id";

  /// <summary>
  /// タイトルID
  /// </summary>
  public int titleID;

  /// <summary>
  /// タイトル種別
  /// </summary>
  public int kind;

  /// <summary>
  /// 称号名
  /// </summary>
  public string name;

  /// <summary>
  /// 説明文
  /// </summary>
  public string description;

  /// <summary>
  /// レア度
  /// </summary>
  public int rarity;

  /// <summary>
  /// Import
  /// </summary>
  /// <param name='result'>Column-Value pair.</param>
  public virtual void Import(CommandResult result) {

    // The server uses the column names title_kind and title_name, which are stored in kind and
    // name.
    foreach (var v in result) {
      switch (v.Key) {
      case kIndexKey:
        titleID = v.GetInt();
        break;
      case "title_kind":
        kind = v.GetInt();
        break;
      case "title_name":
        name = v.GetString();
        break;
      case "description":
        description = v.GetString();
        break;
      case "rarity":
        rarity = v.GetInt();
        break;
      }
    }
  }

  /// <summary>
  /// Copies to.
  /// </summary>
  /// <param name='dst'>Destination.</param>
  public virtual void CopyTo(TitleMaster dst) {
    // Copies all five imported fields onto dst.
    dst.titleID = this.titleID;
    dst.kind = this.kind;
    dst.name = this.name;
    dst.description = this.description;
    dst.rarity = this.rarity;
  }
}
