/// <summary>
/// MasterItem
/// </summary>
public class MasterItem {

  public const string kIndexKey = "item_id";

  /// <summary>
  /// Itemマスターのプライマリーキー.
  /// </summary>
  public int itemID;

  /// <summary>
  /// アイテム名.
  /// </summary>
  public string name;
  public int rarity;
  public int attribute;
  public int kind;

  /// <summary>
  /// アイテム説明文テキスト.
  /// </summary>
  public string description;

  /// <summary>
  /// Strings start empty rather than null, so an item whose row lacks name or description still
  /// holds non-null text.
  /// </summary>
  public MasterItem() {
    name = string.Empty;
    description = string.Empty;
  }

  /// <summary>
  /// Copies only recognized keys; rarity, attribute and kind stay 0 when absent.
  /// </summary>
  public virtual void Import(CommandResult param) {
    foreach (var v in param) {
      switch (v.Key) {
      case kIndexKey:
        itemID = v.GetInt();
        break;
      case "name":
        name = v.GetString();
        break;
      case "description":
        description = v.GetString();
        break;
      case "rarity":
        rarity = v.GetInt();
        break;
      case "attribute":
        attribute = v.GetInt();
        break;
      case "kind":
        kind = v.GetInt();
        break;
      }
    }
  }
}
