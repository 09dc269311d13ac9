/// <summary>
/// LevelExp.
/// </summary>
public class LevelExpMaster {

  public const string kIndexKey = "level";

  public int level;
  public int nextExp;
  public int totalExp;

  /// <summary>
  /// Unknown keys are ignored, and keys missing from the row leave the earlier values in place.
  /// </summary>
  public virtual void Import(CommandResult result) {
    foreach (var v in result) {
      switch (v.Key) {
      case kIndexKey:
        level = v.GetInt();
        break;
      case "next_exp":
        nextExp = v.GetInt();
        break;
      case "total_exp":
        totalExp = v.GetInt();
        break;
      }
    }
  }
}
