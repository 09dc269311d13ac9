/*
 * Hashes a string with any HashAlgorithm type and returns the digest as lowercase hex, two
 * characters per byte. For example, byte 0x0A becomes "0a".
 */
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 文字列のハッシュ値(16進小文字).
/// </summary>
public static class Hash
{
	/// <param name="encoding">文字列のバイト列への変換. null なら UTF-8</param>
	public static string Get<T>(string text, Encoding encoding) where T : HashAlgorithm, new()
	{
		using (var algorithm = new T()) {
			// A null text is hashed as the empty string.
			var hash = algorithm.ComputeHash((encoding ?? Encoding.UTF8).GetBytes(text ?? string.Empty));
			var sb = new StringBuilder(hash.Length * 2);
			foreach (var b in hash)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}
}
