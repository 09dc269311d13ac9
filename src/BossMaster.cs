/// <summary>
/// ボスモード マスターデータ
/// </summary>
public class BossMaster {

  /// <summary>
  /// Key under which the server result carries the boss ID; Import matches it to fill bossID.
  /// </summary>
  public const string kIndexKey = "boss_id";

  /// <summary>
  /// ボスID
  /// </summary>
  public int bossID;

  /// <summary>
  /// ボス名称
  /// </summary>
  public string name;

  /// <summary>
  /// 種別(1:改心モード　2:ボスモード)
  /// </summary>
  public int kind;

  /// <summary>
  /// ボスカテゴリーID
  /// </summary>
  public int categoryID;

  /// <summary>
  /// 敵管理ID
  /// </summary>
  public int managementID;

  /// <summary>
  /// ボスの最大HP
  /// </summary>
  public int maxHp;

  /// <summary>
  /// 攻撃インターバル(秒)
  /// </summary>
  public int attackInterval;

  /// <summary>
  /// 属性ID
  /// </summary>
  public int attribute;

  /// <summary>
  /// テクスチャ
  /// </summary>
  public string texture;

  /// <summary>
  /// Import
  /// </summary>
  /// <param name='result'>Column-Value pair.</param>
  public virtual void Import(CommandResult result) {

    // Keys missing from the result leave their field unchanged, and unknown keys are ignored. If a
    // key repeats, the last value wins.
    foreach (var v in result) {
      switch (v.Key) {
      case kIndexKey:
        bossID = v.GetInt();
        break;
      case "name":
        name = v.GetString();
        break;
      case "kind":
        kind = v.GetInt();
        break;
      case "category":
        categoryID = v.GetInt();
        break;
      case "management_id":
        managementID = v.GetInt();
        break;
      case "max_hp":
        maxHp = v.GetInt();
        break;
      case "attack_interval":
        attackInterval = v.GetInt();
        break;
      case "attribute":
        attribute = v.GetInt();
        break;
      case "texture":
        texture = v.GetString();
        break;
      }
    }
  }

  /// <summary>
  /// Copies to.
  /// </summary>
  /// <param name='dst'>Destination.</param>
  public virtual void CopyTo(BossMaster dst) {
    dst.bossID = this.bossID;
    dst.name = this.name;
    dst.kind = this.kind;
    dst.categoryID = this.categoryID;
    dst.managementID = this.managementID;
    dst.maxHp = this.maxHp;
    dst.attackInterval = this.attackInterval;
    dst.attribute = this.attribute;
    dst.texture = this.texture;
  }

  /// <summary>
  /// Copies to.
  /// </summary>
  /// <param name='dst'>ボス情報</param>
  public virtual void CopyTo(BattleInfo dst) {
    // Only the identity fields are copied; maxHp, attackInterval and texture are not set on the
    // BattleInfo.
    dst.bossID = this.bossID;
    dst.bossName = this.name;
    dst.bossKind = this.kind;
    dst.categoryID = this.categoryID;
    dst.managementID = this.managementID;
    dst.attribute = this.attribute;
  }

  /// <summary>
  /// ボスモンスターバンドル名
  /// </summary>
	public string bossBundleName { get { return string.Format("kyoshin_{0:D2}_{1:D3}", categoryID, managementID); } }

  /// <summary>
  /// 帯電テクスチャーバンドル名
  /// </summary>
  public string textureBundleName { get { return string.Format("kyoshin_tex_{0}", texture); } }

}
