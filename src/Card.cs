/// <summary>
/// カードに相当する、装備の組み合わせ情報.
/// </summary>
public class Card {
  /// <summary>
  /// Key that Import uses to find equipment by serial number when no player object exists.
  /// </summary>
  public const string serialKey = "equip_serial_no";
  /// <summary>
  /// 武器 or 防具の装備オブジェクト.
  /// </summary>
  protected EquipData m_equip;
  /// <summary>
  /// 累計蓄積されたテンション.
  /// </summary>
  protected int m_totaltension;
  /// <summary>
  /// バフID.
  /// </summary>
  protected int m_buff_id;

  public Card() {
  }

  /// <summary>
  /// Wraps existing equipment with no stored tension and no buff.
  /// </summary>
  public Card(EquipData equip) {
    m_equip = equip;
    m_totaltension = 0;
    m_buff_id = 0;
  }

  /// <summary>
  /// Drops the equipment reference too, so the equipment getters below need Import or the equipment
  /// constructor before use.
  /// </summary>
  public virtual void Clear() {
    m_equip = null;
    m_totaltension = 0;
    m_buff_id = 0;
  }

  /// <summary>
  /// deck_kind 1 resolves a weapon and 2 a protector, by "pos" from Work.myPlayer when it exists,
  /// otherwise by serial number. Any other kind, or a lookup that returns null, builds a new
  /// EquipData from the same row. Tension stays 0 because Clear ran first.
  /// </summary>
  public virtual void Import(CommandResult param) {
    Clear();

    int deck_kind = param.GetInt("deck_kind", 0);
    switch (deck_kind) {
    case 1:
      // 武器
      if (Work.myPlayer != null) {
        m_equip = Work.myPlayer.GetArmsPos(param.GetInt("pos", 0));
      } else {
        m_equip = Work.GetArms(param.GetInt(serialKey, 0));
      }
      break;
    case 2:
      // 防具
      if (Work.myPlayer != null) {
        m_equip = Work.myPlayer.GetProtectorPos(param.GetInt("pos", 0));
      } else {
        m_equip = Work.GetProtector(param.GetInt(serialKey, 0));
      }
      break;
    default:
      m_equip = null;
      break;
    }

    if (m_equip == null) {
      m_equip = new EquipData();
      m_equip.Import(param);
    }
    // Missing buff_id gives 0.
    m_buff_id = param.GetInt("buff_id", 0);
  }

  /// <summary>装備の取得</summary>
  public EquipData equip { get { return m_equip; } }
  /// <summary>装備の種類取得</summary>
  public EquipType equipType { get { return m_equip.equipType; } }
  /// <summary>装備IDの取得</summary>
  public int equipID { get { return m_equip.equipID; } }
  /// <summary>取得した装備固有IDの取得</summary>
  public int serialNo { get { return m_equip.serialNo; } }
  /// <summary>装備の名前取得</summary>
  public string name { get { return m_equip.name; } }
  /// <summary>装備のレベル取得</summary>
  public int level { get { return m_equip.level; } }
  /// <summary>装備のスキルID取得</summary>
  public int skillID { get { return m_equip.skillID; } }
  /// <summary>装備の属性取得</summary>
  public int attribute { get { return m_equip.attribute; } }
  /// <summary>装備の武器種</summary>
  public int armsType { get { return m_equip.armsType; } }

  /// <summary>累計蓄積されたテンション</summary>
  public int totaltension {
    get { return m_totaltension; }
    // Clamps into 0 to the equipment's tension, e.g. tension 50: 70 stores 50 and -5 stores 0.
    set { m_totaltension = UnityEngine.Mathf.Max(0, UnityEngine.Mathf.Min(value, m_equip.tension)); }
  }

  /// <summary>バフタイプ</summary>
  public int buff_id {
    get { return m_buff_id; }
    set { m_buff_id = value; }
  }
}
