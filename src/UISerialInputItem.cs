/*
 * Represents one serial-code campaign row. Create instantiates the prefab, stores the control and
 * callback, and parses the campaign fields from a server result before Start builds the layout
 * from them. Tapping the code field opens a keyboard; its result is cut to the campaign's digit
 * count plus any hyphens and stored in code. Tapping send hands the whole item to the callback,
 * which reads code and the other properties.
 */
using System;
using System.Text;
using UnityEngine;

public class UISerialInputItem : UIListItem
{

  private const int CODE_SENTENCE_LEN = 4;

  #region プロパティ
  public int cpID { get; private set; }

  public int viewID { get; private set; }

  public string cpName { get; private set; }

  public int codeDigit { get; private set; }

  public int passableNum { get; private set; }

  public int faillibleNum { get; private set; }

  /// <summary>
  /// Unlike the totals, the remaining counts have public setters so they can be updated from
  /// outside.
  /// </summary>
  public int nowPassableNum { get; set; }

  public int nowFaillibleNum { get; set; }

  public DateTime startDate { get; private set; }

  public DateTime endDate { get; private set; }

  public string code { get; private set; }
    #endregion

  #region フィールド
  [SerializeField]
  private LWFObjectEx m_layout;

  [SerializeField]
  private Keyboard m_keyboard;

  private UIControl m_control;

  private Action<UISerialInputItem> m_callback;

  #endregion

  #region メソッド
  public static UISerialInputItem Create(GameObject prefab, UIControl control, CommandResult result, Action<UISerialInputItem> callback)
  {
    UISerialInputItem item = Utility.Instantiate<UISerialInputItem>(prefab);

    item.m_control = control;
    item.m_callback = callback;

    // Import runs here, before Unity calls Start, so cpName, endDate and the other fields are
    // already set when the layout text is filled.
    item.Import(result);

    return item;
  }

  private void Start()
  {
    m_layout.Load(m_layout.lwfName, false);

    this.width  = m_layout.lwf.width;
    this.height = m_layout.lwf.height;

    m_layout.control = m_control;

    // The period text shows only the end date, formatted with the localized date-time pattern.
    string limit = Lang.Format(Lang.SerialCode.LimitFormat, endDate.ToString(Lang.Get(Lang.System.DateTimeFormat)));

    m_layout.AddButtonReleaseHandler("in_hit_btn_send", OnSend);
    m_layout.AddButtonReleaseHandler("in_hit_serial_id", OnInput);

    m_layout.SetText("txt_content", cpName);
    m_layout.SetText("txt_period", limit);
    m_layout.SetText("serial_id", code);
  }

  private void OnInput()
  {
    m_layout.GotoAndPlayMovie("serial_id_input", "input", false);
    m_layout.SetText("txt_serial", code);
    m_keyboard.Open(code, delegate(string txt) {
      // Hyphens do not count against the digit limit: with codeDigit 12, "ABCD-EFGH-IJKLM" has 2
      // hyphens, so maxLength is 14 and the text becomes "ABCD-EFGH-IJKL".
      int hyphenNum = txt.Length - txt.Replace("-", string.Empty).Length;
      int maxLength = this.codeDigit + hyphenNum;

      // 最大入力数を合わせる
      if (txt.Length>maxLength)
      {
        txt = txt.Substring(0, maxLength);
      }
        
      code = txt;
      m_layout.SetText("txt_serial", code);
      });
  }

  private void OnSend()
  {
    if (m_callback != null)
    {
      m_callback(this);
    }
  }

  private void Import(CommandResult result)
  {
    foreach (var param in result)
    {
      switch (param.Key)
      {
        case "cp_id": 
          this.cpID = param.GetInt();
          break;
        case "view_id":
          this.viewID = param.GetInt();
          break;
        case "name": 
          this.cpName = param.GetString(); 
          break;
        case "code_digit": 
          this.codeDigit = param.GetInt(); 
          break;
        case "passable_num": 
          this.passableNum = param.GetInt(); 
          break;
        case "fallible_num": 
          this.faillibleNum = param.GetInt(); 
          break;
        case "passable_rest_num": 
          this.nowPassableNum = param.GetInt(); 
          break;
        case "fallible_rest_num": 
          this.nowFaillibleNum = param.GetInt(); 
          break;
        case "start_time": 
          this.startDate = param.GetDate(); 
          break;
        case "end_time": 
          this.endDate = param.GetDate(); 
          break;
      }
    }
    // The entered code always starts empty after an import.
    this.code = string.Empty;
  }

  /// <summary>
  /// Inserts a hyphen after every 4 characters and stops at codeDigit. With codeDigit 12, a
  /// 12-character serial gives "ABCD-EFGH-IJKL", and a 14-character one also stops after "IJKL",
  /// dropping the last two characters. A 6-character serial gives "ABCD-EF".
  /// </summary>
  private string FormatSerialCode(string serial)
  {
    // 先頭から4文字ずつハイフンをいれる
    int count = 0;
    string restultStr = string.Empty;
    while(true)
    {
      int slice_index = 4;
      // Reaching the end of the input is checked before the digit limit, and neither exit adds a
      // trailing hyphen.
      if (count + slice_index >= serial.Length)
      {
        // 確定
        slice_index = serial.Length - count;
        // 終了
        restultStr += serial.Substring(count, slice_index);
        break;
      }
      if (count + slice_index >= this.codeDigit)
      {
        // ハイフンいれない。終了処理
        slice_index = this.codeDigit - count;
        // 終了処理
        restultStr += serial.Substring(count, slice_index);
        break;
      }
      restultStr += serial.Substring(count, slice_index);
      restultStr += "-";

      count += slice_index;
    }
    return restultStr;
  }
  #endregion
}
