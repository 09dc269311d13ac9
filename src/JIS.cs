/*
 * Tests whether one UTF-16 code unit can be encoded in Shift_JIS. The encoding is loaded once with
 * an exception fallback, so an unmappable character throws and the method returns false.
 */
using System.Text;

/// <summary>
/// JIS (Shift_JIS) で表せる文字かどうか.
/// </summary>
public static class JIS
{
	static Encoding s_sjis;

	/// code: UTF-16 の文字の値
	public static bool CodeContains(ulong code)
	{
		// Values above char.MaxValue would need a surrogate pair and are rejected.
		if (code > char.MaxValue)
			return false;
		if (s_sjis == null) {
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			s_sjis = Encoding.GetEncoding("shift_jis", EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
		}
		try {
			s_sjis.GetByteCount(new[] { (char)code });
			return true;
		}
		catch (EncoderFallbackException) {
			return false;
		}
	}
}
