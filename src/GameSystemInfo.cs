/// <summary>
/// サーバーのシステム情報 (system {status, message, url, enable_payment, disp_flag {メニューのラベル: 0/1}}).
/// status/message/url は CommandBase が見る.
/// </summary>
public class GameSystemInfo
{
	private bool m_enablePayment;
	private CommandResult m_dispFlag = new CommandResult();

	public void Import(CommandResult param)
	{
		foreach (var v in param) {
			switch (v.Key) {
			case "enable_payment":	m_enablePayment = v.GetBool();	break;
			case "disp_flag":		m_dispFlag = v.GetChild() ?? new CommandResult();	break;
			}
		}
	}

	/// <summary>
	/// 課金が有効か
	/// </summary>
	public bool IsEnablePayment { get { return m_enablePayment; } }

	/// <summary>
	/// メニューを表示するか (指定がなければ表示)
	/// </summary>
	public bool IsDispFlag(string label) { return m_dispFlag.GetBool(label, true); }
}
