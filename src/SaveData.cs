/*
 * Keeps a few local values, such as tokens, tutorial progress and accepted policy versions, in one
 * serializable object whose setters raise a dirty flag only when a value changes. SaveLoadManager
 * loads that object lazily: it tries the hashed file name, falls back to the older plain name,
 * then decrypts and deserializes with a binder that admits only SaveData. Save writes only when
 * the data is dirty. It binary-serializes, encrypts with Rijndael under a fresh IV stored in front
 * of the ciphertext, and always writes to the hashed name. After each load or save a clean copy is
 * kept so Revert can drop unsaved edits.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class SaveData : ISerializable
{
	public SaveData ()
	{
	}

	private string _token = string.Empty;
	/// <summary>
	/// Every property setter below follows the same rule: isDirty is set only when the new value
	/// differs, so assigning an equal value does not make Save write the file.
	/// </summary>
	public string Token {
		get { return _token; }
		set {
			if (_token != value) {
				_token = value;
				isDirty = true;
			}
		}
	}

	private string _deviceToken = string.Empty;
	public string deviceToken {
		get { return _deviceToken; }
		set {
			if (_deviceToken != value) {
				_deviceToken = value;
				isDirty = true;
			}
		}
	}

	private int _tutorialStep = 0;
	public int tutorialStep {
		get { return _tutorialStep; }
		set {
			if (_tutorialStep != value) {
				_tutorialStep = value;
				isDirty = true;
			}
		}
	}
	private int _tutorialFlagStart = 0;
	public int tutorialFlagStart {
		get { return _tutorialFlagStart; }
		set {
			if (_tutorialFlagStart != value) {
				_tutorialFlagStart = value;
				isDirty = true;
			}
		}
	}
	private int _tutorialFlagEnd = 0;
	public int tutorialFlagEnd {
		get { return _tutorialFlagEnd; }
		set {
			if (_tutorialFlagEnd != value) {
				_tutorialFlagEnd = value;
				isDirty = true;
			}
		}
	}

	private int _versionOfContensUsePolicy = 0;
	public int versionOfContensUsePolicy {
		get { return _versionOfContensUsePolicy; }
		set {
			if (_versionOfContensUsePolicy != value) {
				_versionOfContensUsePolicy = value;
				isDirty = true;
			}
		}
	}

	private int _versionOfKStoneUsePolicy = 0;
	public int versionOfKStoneUsePolicy {
		get { return _versionOfKStoneUsePolicy; }
		set {
			if (_versionOfKStoneUsePolicy != value) {
				_versionOfKStoneUsePolicy = value;
				isDirty = true;
			}
		}
	}

	[NonSerialized]
	private bool _is_dirty;

	public bool isDirty {
		get { return _is_dirty; }
		set { _is_dirty = value; }
	}

	/// <summary>
	/// MemberwiseClone shallow copy; every field is a string, int or bool, so the copy shares no
	/// mutable state with the source.
	/// </summary>
	public SaveData Copy ()
	{
		var save = base.MemberwiseClone () as SaveData;
		return save;
	}

	#region ISerializable implementation
	/// <summary>
	/// Writes the seven values under keys that the deserialization constructor reads back by the
	/// same names; isDirty is not written.
	/// </summary>
	public void GetObjectData (SerializationInfo info, StreamingContext context)
	{
		info.AddValue ("_token", _token);
		info.AddValue ("_deviceToken", _deviceToken);
		info.AddValue ("_tutorialStep", _tutorialStep);
		info.AddValue ("_tutorialFlagStart", _tutorialFlagStart);
		info.AddValue ("_tutorialFlagEnd", _tutorialFlagEnd);
		info.AddValue ("_versionOfContensUsePolicy", _versionOfContensUsePolicy);
		info.AddValue ("_versionOfKStoneUsePolicy", _versionOfKStoneUsePolicy);
	}
	#endregion

	/// <summary>
	/// Each value is read in its own try block, so a stream lacking one key still restores the
	/// others and leaves the missing one at its empty or zero default. Fields are assigned
	/// directly, not through the setters, so isDirty stays false.
	/// </summary>
	public SaveData (SerializationInfo info, StreamingContext context)
	{
		try {
			_token = info.GetString ("_token");
		} catch {
			_token = string.Empty;
		}
		try {
			_deviceToken = info.GetString ("_deviceToken");
		} catch {
			_deviceToken = string.Empty;
		}
		try {
			_tutorialStep = info.GetInt32 ("_tutorialStep");
		} catch {
			_tutorialStep = 0;			
		}
		try {
			_tutorialFlagStart = info.GetInt32 ("_tutorialFlagStart");
		} catch {
			_tutorialFlagStart = 0;					
		}
		try {
			_tutorialFlagEnd = info.GetInt32 ("_tutorialFlagEnd");
		} catch {
			_tutorialFlagEnd = 0;								
		}
		try {
			_versionOfContensUsePolicy = info.GetInt32 ("_versionOfContensUsePolicy");
		} catch {
			_versionOfContensUsePolicy = 0;
		}
		try {
			_versionOfKStoneUsePolicy = info.GetInt32 ("_versionOfKStoneUsePolicy");
		} catch {
			_versionOfKStoneUsePolicy = 0;
		}
	}
}

/// <summary>
/// 保存データ管理
/// </summary>
static class SaveLoadManager
{
	static SaveData m_save_data;
	/// <summary>
	/// Snapshot of the last saved or loaded state, used only by Revert.
	/// </summary>
	static SaveData m_save_data_copy;

	/// <summary>
	/// セーブデータが保持する情報。ローカルに置いておきたいものはセーブデータへ持たせる。
	/// </summary>
	public static SaveData SaveData {
		get {
			if (m_save_data == null) {
				LoadConcrete ();
			}
			return m_save_data;
		}
	}

	/// <summary>
	/// SaveDataに変更があった時だけ保存
	/// </summary>
	public static void Save ()
	{
		if (!SaveData.isDirty) {
			return;
		}

		SaveConcrete ();
	}
	/// <summary>
	/// ファイルからセーブデータを読み込む
	/// </summary>
	public static void Load ()
	{
		LoadConcrete ();
	}
	/// <summary>
	/// 未保存の変更を捨てて最後に保存・読み込みした状態へ戻す
	/// </summary>
	public static void Revert ()
	{
		// Reads the field directly, so a load or save must already have run for both m_save_data
		// and the snapshot to exist.
		if (!m_save_data.isDirty) {
			return;
		}
		// Restores a copy rather than the snapshot itself, so later edits cannot change the
		// snapshot and Revert can run again.
		m_save_data = m_save_data_copy.Copy ();
	}

	/// <summary>
	/// セーブデータをファイルに保存する
	/// </summary>
	static void SaveConcrete ()
	{
		if( null != m_save_data ){
			System.IO.Stream stream = new MemoryStream();
		
			BinaryFormatter sf = new BinaryFormatter();
			sf.Serialize(stream, m_save_data);
			
			// Serialize left the position at the end; without the rewind, Read would return no
			// bytes.
			stream.Position = 0;
			
			byte[] buffer= new byte[stream.Length];
			stream.Read(buffer, 0, buffer.Length);
			
			stream.Close();
		
			byte[] encData = encrypt( buffer ) ;
			// Always written to the hashed name, so data read from the older plain-named file
			// moves to the new name on the next save.
			File.WriteAllBytes(get_file_hash(), encData);
		
			// Cleared before the snapshot is taken, so a reverted copy also reads clean and Save
			// skips it.
			m_save_data.isDirty = false;
			m_save_data_copy = m_save_data.Copy();
		}
	}

	/// <summary>
	/// セーブデータをファイルから読み込む
	/// </summary>
	static void LoadConcrete ()
	{
		var file_path = get_file_hash();
		// Falls back to the older file name only when no hashed-name file exists.
		if (!File.Exists (file_path)) {
			file_path = get_file_path();
		}
		if (File.Exists (file_path)) {
			try {
				byte[] encData = File.ReadAllBytes (file_path);
				byte[] data = decrypt( encData );
			
				System.IO.Stream stream = new MemoryStream(data);
					
				BinaryFormatter sf = new BinaryFormatter();
				// The binder throws for any type other than SaveData, which aborts deserialization
				// and lands in the catch below.
				sf.Binder = new SaveDataBinder();
				SaveData save = sf.Deserialize(stream) as SaveData;
							
				m_save_data = save;
				m_save_data.isDirty = false;
				m_save_data_copy = m_save_data.Copy();
			} catch (Exception e) {
				// On any failure (decryption, deserialization or an unexpected type) the in-memory
				// data stays as it was; the null check below supplies fresh defaults only when
				// nothing was loaded before.
				Debug.LogWarning("Failed to load save data. " + e.Message);
			}
		}

		if (m_save_data == null) {
			m_save_data = new SaveData ();
			m_save_data_copy = m_save_data.Copy();
		}
	}

	/// <summary>
	/// セーブデータ以外の型の復元を拒否する
	/// </summary>
	sealed class SaveDataBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(SaveData).FullName) {
				return typeof(SaveData);
			}
			throw new SerializationException("Unexpected type in save data. " + typeName);
		}
	}

	// 旧形式のファイル名
	static string get_file_path()
	{
		string file_path = "." + Config.Env + "_savedata.dat";
		string path = Path.GetFullPath(Path.Combine(Config.persistentDataPath, file_path));
		Debug.Log(path);
		return path;
	}
	// 書き込むファイル名もハッシュに任せる
	static string get_file_hash()
	{
		string file_path = "." + Utility.GetHashCode(Config.Env + "_savedata.dat");
		string path = Path.GetFullPath(Path.Combine(Config.persistentDataPath, file_path));
		Debug.Log( path );
		return path;
	}

	// 暗号化する際の共通鍵文字列
	static readonly string KEY = "PLACEHOLDER_SAVEDATA_KEY_32BYTES";

	/// <summary>
	/// 暗号化を行う
	/// </summary>
	static byte[] encrypt( byte[] str ) {
		// Rijndael暗号化オブジェクト作成
		RijndaelManaged rijndael = new RijndaelManaged();

		// パディングをPKCS7に設定
		rijndael.Padding = PaddingMode.PKCS7;
		// CBCモードに設定
		rijndael.Mode = CipherMode.CBC;
		// 鍵長256bit(32byte)
		rijndael.KeySize = 256;
		// ブロックサイズ256bit(32byte)
		rijndael.BlockSize = 256;

		// IVを生成
		rijndael.GenerateIV();

		// 暗号化キー設定
		byte[] key = System.Text.Encoding.UTF8.GetBytes( KEY );
		// IV設定
		byte[] iv = rijndael.IV;

		// 暗号化オブジェクト作成、CryptoStreamを用いて行う
		ICryptoTransform encryptor = rijndael.CreateEncryptor(key , iv );
		MemoryStream memory_stream = new MemoryStream();
		CryptoStream crypto_stream = new CryptoStream( memory_stream , encryptor , CryptoStreamMode.Write );

		// 暗号化したいデータを暗号化ストリームに入れる
		crypto_stream.Write( str , 0 , str.Length );
		// Writes the PKCS7-padded last block; without it the final partial block would be missing
		// from memory_stream.
		crypto_stream.FlushFinalBlock();

		// 変換後のバイト配列を返す
		byte[] encrypted    = memory_stream.ToArray();
		// Output layout is IV then ciphertext. With 32-byte blocks, a 100-byte plaintext pads to
		// 128 bytes, giving a 32 + 128 = 160-byte file.
		byte[] enc_data		= new byte[ iv.Length+encrypted.Length ];

		// 先頭にIVを置く
		iv.CopyTo( enc_data , 0 );
		// その次に暗号化されたデータ
		encrypted.CopyTo( enc_data , iv.Length );

		return enc_data;
	}

	/// <summary>
	/// 復号化する
	/// </summary>
	/// <param name="str">暗号化されたバイト配列</param>
	/// <returns>復号化されたバイト配列</returns>
	static byte[] decrypt( byte[] str ) {
		// Rijndael暗号化オブジェクト作成
		RijndaelManaged rijndael = new RijndaelManaged();

		// パディングをPKCS7に設定
		rijndael.Padding = PaddingMode.PKCS7;
		// CBCモードに設定
		rijndael.Mode = CipherMode.CBC;
		// 鍵長 256bit(32byte)
		rijndael.KeySize = 256;
		// ブロックサイズ256bit(32byte)
		rijndael.BlockSize = 256;

		// 複号化キー設定
		byte[] key = System.Text.Encoding.UTF8.GetBytes( KEY );
		// IV設定
		byte[] iv  = new byte[ rijndael.KeySize/8 ];
		// The first 32 bytes are the IV. KeySize/8 equals the 256-bit block size here, so this
		// split matches the layout encrypt writes.
		System.Buffer.BlockCopy( str , 0 , iv , 0 , iv.Length );
		byte[] decData  = new byte[ str.Length - iv.Length ];
		System.Buffer.BlockCopy( str , iv.Length , decData , 0 , decData.Length );

		// 複号化オブジェクト作成、CryptoStreamを用いて行う
		ICryptoTransform decryptor = rijndael.CreateDecryptor( key , iv );
		MemoryStream memory_stream = new MemoryStream( decData );
		CryptoStream crypto_stream = new CryptoStream( memory_stream , decryptor , CryptoStreamMode.Read );
		// 複号化されたデータを取得する
		byte[] plain = new byte[decData.Length];
		// plain is sized to the ciphertext, so trailing zero bytes follow the padded-off data;
		// BinaryFormatter stops at the end of its object.
		crypto_stream.ReadAtLeast( plain , plain.Length , false );

		// 複号化されたデータを返す
		return plain;
	}
}
