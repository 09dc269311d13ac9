/// <summary>
/// Holds one battle command log entry, filled either from a server row by Import or partly from a
/// Card by SetCard. Import reads the known keys, lets the embedded EquipMaster read the same row,
/// then replaces an arms type unknown to Work.db with the first listed one and an unknown attribute
/// with a randomly chosen valid one. CompareTo treats two entries as the same when user, tension
/// gain and damage match.
/// </summary>
public class CommandLogData {
  public const string LogIDKey = "log_id";

  int m_logID;  //コマンドログID

  int m_userID;   //userID
  int m_npcID;  //NPCID

  EquipMaster m_equip;  //カード
  int m_armsType;
  int m_attribute;  //属性

  int m_addTension;  //テンションUP値
  int m_damage;    //攻撃力(属性付与後)
  bool m_attributeBonus;
  int m_score;  //スコア

  public CommandLogData() {
    m_equip = new EquipMaster();
    m_attribute = 0;
  }

  /// <summary>
  /// カードから構築
  /// </summary>
  /// <param name="card">カード</param>
  public void SetCard(Card card) {
    // Takes the user from Work.userData and arms type and attribute from the card; log ID, damage,
    // tension, score and m_equip are not touched.
    m_userID = Work.userData.userID;
    m_armsType = card.armsType;
    m_attribute = card.attribute;
  }

  /// <summary>
  /// 同一かどうかのチェック
  /// </summary>
  public int CompareTo(CommandLogData target) {

    // ユーザー、上昇テンション、ダメージのみの比較を行う。
    if (m_userID != target.m_userID ||
      m_addTension != target.m_addTension ||
      m_damage != target.m_damage) {
      // Any difference returns 1 and a match returns 0, never -1, so this works as an equality
      // test rather than an ordering.
      return 1;
    }

    return 0;
  }

  public void Import(CommandResult param) {
    foreach (var v in param) {
      switch (v.Key) {
      case LogIDKey:
        m_logID = v.GetInt();
        break;
      case "user_id":
        m_userID = v.GetInt();
        break;
      case "arms_type":
        m_armsType = v.GetInt();
        break;
      case "attribute":
        m_attribute = v.GetInt();
        break;
      case "damage":
        m_damage = v.GetInt();
        break;
      case "add_tension":
        m_addTension = v.GetInt();
        break;
      case "npc_id":
        m_npcID = v.GetInt();
        break;
      case "score":
        m_score = v.GetInt();
        break;
      }
    }
    m_equip.Import(param);
    // Checked after the loop, so a row without arms_type is judged by the value already stored.
    if (!Work.db.CheckArmsTypeID(m_armsType)) {
      UnityEngine.Debug.LogError("Unknown armsType:" + m_armsType);
      m_armsType = Work.db.armsTypes[0].id;
    }
    if (!Work.db.CheckAttributeID(m_attribute)) {
      UnityEngine.Debug.LogError("Unknown attribute:" + m_attribute);
      // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can be
      // picked and the result can differ between imports.
      m_attribute = Work.db.attributes[UnityEngine.Random.Range(0, Work.db.attributes.Length)].id;
    }
  }

  /// <summary>ログID</summary>
  public int logID { get { return m_logID; } }
  /// <summary>ユーザーID</summary>
  public int userID { get { return m_userID; } }
  /// <summary>NPCID</summary>
  public int npcID { get { return m_npcID; } }
  /// <summary>装備したカード情報</summary>
  public EquipMaster equip { get { return m_equip; } }
  /// <summary>武器ID</summary>
  public int armsType { get { return m_armsType; } }
  /// <summary>属性ID</summary>
  public int attribute { get { return m_attribute; } }
  /// <summary>上昇テンション</summary>
  public int upTension { get { return m_addTension; } }
  /// <summary>ダメージ量</summary>
  public int damage { get { return m_damage; } }
  /// <summary>スコア</summary>
  public int score { get { return m_score; } }
}
