/*
 * Holds one skill category row, its ID, name and UnityEngine Color, filled by Import from
 * key-value pairs, ignoring unknown keys.
 */
using UnityEngine;


/// <summary>
/// スキルカテゴリーマスター.
/// </summary>
public class SkillCategory {
  public const string kIndexKey = "id";

  public int categoryID;

  /// <summary>
  /// カテゴリー名.
  /// </summary>
  public string name;

  /// <summary>
  /// カテゴリーカラー.
  /// </summary>
  public Color color;


  public virtual void Import(CommandResult result) {
    foreach (var v in result) {
      switch (v.Key) {
      case kIndexKey:
        categoryID = v.GetInt();
        break;
      case "name":
        name = v.GetString();
        break;
      case "color":
        // The colour is parsed by the result's GetColor, not from separate channel columns.
        color = v.GetColor();
        break;
      }
    }
  }
}
