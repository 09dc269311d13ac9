// Replaces Mono's RijndaelManaged (Unity's runtime), which takes 256-bit blocks; .NET's takes only 128.
// Hands the cipher on to BouncyCastle's RijndaelEngine.
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

public class RijndaelManaged : SymmetricAlgorithm
{
	public RijndaelManaged()
	{
		LegalBlockSizesValue = new[] { new KeySizes(128, 256, 64) };
		LegalKeySizesValue = new[] { new KeySizes(128, 256, 64) };
		BlockSizeValue = 128;
		KeySizeValue = 256;
	}

	public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { return new Transform(this, true, rgbKey, rgbIV); }
	public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) { return new Transform(this, false, rgbKey, rgbIV); }
	public override void GenerateIV() { IVValue = RandomNumberGenerator.GetBytes(BlockSizeValue / 8); }
	public override void GenerateKey() { KeyValue = RandomNumberGenerator.GetBytes(KeySizeValue / 8); }

	class Transform : ICryptoTransform
	{
		readonly IBufferedCipher m_cipher;
		readonly int m_blockSize;

		public Transform(RijndaelManaged owner, bool encrypt, byte[] key, byte[] iv)
		{
			IBlockCipher engine = new RijndaelEngine(owner.BlockSize);
			// Only CBC gets a chaining mode, so CFB and every other mode run as plain ECB here,
			// while the real class also carries out CFB.
			if (owner.Mode == CipherMode.CBC)
				engine = new CbcBlockCipher(engine);
			// Paddings other than PKCS7 mean no padding at all here, while the real class also
			// pads with zeros, ANSI X9.23 or ISO 10126.
			m_cipher = owner.Padding == PaddingMode.PKCS7
				? new PaddedBufferedBlockCipher(engine, new Pkcs7Padding())
				: new BufferedBlockCipher(engine);
			ICipherParameters param = new KeyParameter(key);
			if (owner.Mode == CipherMode.CBC)
				param = new ParametersWithIV(param, iv, 0, owner.BlockSize / 8);
			m_cipher.Init(encrypt, param);
			m_blockSize = owner.BlockSize / 8;
		}

		public int InputBlockSize { get { return m_blockSize; } }
		public int OutputBlockSize { get { return m_blockSize; } }
		public bool CanTransformMultipleBlocks { get { return true; } }
		public bool CanReuseTransform { get { return false; } }

		public int TransformBlock(byte[] input, int offset, int count, byte[] output, int outputOffset)
		{
			return m_cipher.ProcessBytes(input, offset, count, output, outputOffset);
		}

		public byte[] TransformFinalBlock(byte[] input, int offset, int count)
		{
			return m_cipher.DoFinal(input, offset, count);
		}

		public void Dispose() { }
	}
}
