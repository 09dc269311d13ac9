/// <summary>
/// スキル情報.
/// </summary>
public class SkillInfo {

  /// <summary>
  /// Primary key column, read into skill_id.
  /// </summary>
  public const string kIndexKey = "skill_id";

  public int skill_id;
  public string name;
  public string description;
  public string battle_description;
  public int skill_kind;
  public int skill_range;
  public int skill_value_1;
  public int skill_value_2;
  public int trigger_count_min;
  public int trigger_count_max;
  public int attribute;
  /// <summary>
  /// Filled from the "skill_category" column, not from a column named after the field.
  /// </summary>
  public int categoryID;
  public int buff_id;
  public int skill_probability;
  public int attack_probability;
  public int tension_conditions;
  /// <summary>
  /// The only float field, read with GetFloat; every other number is read as an int.
  /// </summary>
  public float camera_time;


  /// <summary>
  /// Each recognized column goes into the field with the same name except skill_category. Unknown
  /// keys are ignored, and missing ones keep earlier values.
  /// </summary>
  public virtual void Import(CommandResult result) {
    foreach (var v in result) {
      switch (v.Key) {
      case kIndexKey:
        skill_id = v.GetInt();
        break;
      case "name":
        name = v.GetString();
        break;
      case "description":
        description = v.GetString();
        break;
      case "battle_description":
        battle_description = v.GetString();
        break;
      case "skill_kind":
        skill_kind = v.GetInt();
        break;
      case "skill_range":
        skill_range = v.GetInt();
        break;
      case "skill_value_1":
        skill_value_1 = v.GetInt();
        break;
      case "skill_value_2":
        skill_value_2 = v.GetInt();
        break;
      case "trigger_count_min":
        trigger_count_min = v.GetInt();
        break;
      case "trigger_count_max":
        trigger_count_max = v.GetInt();
        break;
      case "attribute":
        attribute = v.GetInt();
        break;
      case "skill_category":
        categoryID = v.GetInt();
        break;
      case "buff_id":
        buff_id = v.GetInt();
        break;
      case "skill_probability":
        skill_probability = v.GetInt();
        break;
      case "attack_probability":
        attack_probability = v.GetInt();
        break;
      case "tension_conditions":
        tension_conditions = v.GetInt();
        break;
      case "camera_time":
        camera_time = v.GetFloat();
        break;
      }
    }
  }
}
