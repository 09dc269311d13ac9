/// <summary>
/// 端末のクリップボード. 端末が無いので書いた文字列をここに持つ。
/// </summary>
public static class ClipboardHelper
{
	static string s_text;

	public static void SetText(string text)
	{
		s_text = text;
	}
}
