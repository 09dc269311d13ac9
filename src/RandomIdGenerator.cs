/*
 * Builds 16-character identifiers from digits and upper- and lower-case ASCII letters, drawing
 * each character from a cryptographic random byte source.
 */
using System.Linq;

/// <summary>
/// ランダムな16文字の文字列(ID)生成クラス.
/// </summary>
public class RandomIdGenerator
{
	/// <summary>
	/// ID文字列の文字数.
	/// </summary>
	private const int ID_LENGTH = 16;

	/// <summary>
	/// 生成に使用できる文字の配列.
	/// </summary>
	private readonly char[] mCharacters;

	/// <summary>
	/// 乱数生成器.
	/// </summary>
	private readonly System.Security.Cryptography.RandomNumberGenerator mRandom;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public RandomIdGenerator()
	{
		mCharacters = Enumerable.Concat(Enumerable.Concat(Enumerable.Range('0', '9' - '0' + 1), Enumerable.Range('A', 'Z' - 'A' + 1)), Enumerable.Range('a', 'z' - 'a' + 1)).Select(x => (char)x).ToArray();
		mRandom = System.Security.Cryptography.RandomNumberGenerator.Create();
	}

	/// <summary>
	/// ランダムな16文字のID文字列を生成する.
	/// </summary>
	/// <returns>生成できたID文字列.</returns>
	public string Generate()
	{
		var chars = new char[ID_LENGTH];
		var buffer = new byte[1];
		// Rejection sampling keeps characters uniform. With 62 characters, 256 % 62 = 8, so the
		// limit is 248 and bytes 248 to 255 are redrawn. Each character then matches exactly 4
		// accepted byte values.
		var limit = 256 - 256 % mCharacters.Length;
		for (var i = 0; i < ID_LENGTH; i++)
		{
			do
			{
				mRandom.GetBytes(buffer);
			} while (buffer[0] >= limit);
			chars[i] = mCharacters[buffer[0] % mCharacters.Length];
		}
		return new string(chars);
	}
}
