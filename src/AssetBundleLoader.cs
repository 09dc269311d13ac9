using UnityEngine;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// AssetBundle読み込み処理クラス
/// </summary>
public class AssetBundleLoader : MonoBehaviour 
{
	#region Definitions

	/// <summary>
	/// 結果ステータス
	/// </summary>
	public enum ResultCode
	{
		NONE = 0,		// なんでもない
		PROGRESS,	// ロード中
		SUCCESS,		// 成功

		ERROR_NETWORK,		// 通信エラー
		ERROR_OTHER,		// その他
		ERROR_TIMEOUT,		// 読み込みタイムアウト
		ERROR_CANCEL,		// キャンセルされた
		ERROR_DEBUG,		// デバッグエラー
		ERROR_FILEIO,		// ファイルIOエラー
		ERROR_CRC,			// CRCエラー
	}
	
	private enum Step
	{
		IDLE = 0,
		DOWNLOAD,
		LOAD,
		END,
	}

	#endregion // Definitions

	#region Statements

	private static AssetBundleLoader s_semapho;

	private static string s_baseURL;

	AssetBundleInfo.BundleData m_bundleData;
	WWW m_www;

	System.Action<ResultCode, AssetBundle> m_doneCallback;
	Object m_destroyTarget;
	bool m_isDone;
	ResultCode m_result;
	AssetBundle m_bundleCache;
	AssetBundleCreateRequest m_request;

	#endregion // Statements

	#region Publics

	/// <summary>
	/// リソースの読み込み開始
	/// </summary>
	/// <returns>リソースインスタンス</returns>
	/// <param name="bundleData">Bundle data.</param>
	/// <param name="doneCallback">Done callback.</param>
	public static AssetBundleLoader Create(
		AssetBundleInfo.BundleData bundleData,
		System.Action<ResultCode, AssetBundle> doneCallback = null)
	{
		GameObject owner = new GameObject("AssetBundleLoader", new System.Type[] {typeof(AssetBundleLoader)});
		Object.DontDestroyOnLoad(owner);
		AssetBundleLoader loader = owner.GetComponent<AssetBundleLoader>();
		
		loader.m_bundleData = bundleData;
		loader.m_doneCallback = doneCallback;
		loader.m_destroyTarget = owner;
		
		return loader;
	}

	public static AssetBundleLoader Create(
		GameObject owner,
		AssetBundleInfo.BundleData bundleData,
		System.Action<ResultCode, AssetBundle> loadCallback = null)
	{
		var loader = owner.AddComponent<AssetBundleLoader>();
		
		loader.m_bundleData = bundleData;
		loader.m_doneCallback = loadCallback;
		loader.m_destroyTarget = loader;
		
		return loader;
	}

	public static bool IsCached(AssetBundleInfo.BundleData bundleData)
	{
		var url = GetURL(bundleData);
		if ( Caching.IsVersionCached(url, bundleData.version) )
		{
			Caching.MarkAsUsed(url, bundleData.version);
			return true;
		}
		return false;
	}

	/// <summary>
	/// 読み込みをキャンセル
	/// </summary>
	public void Cancel()
	{
		m_result = ResultCode.ERROR_CANCEL;
		Object.Destroy( m_destroyTarget );
	}

	/// <summary>
	/// 完了したかどうか
	/// </summary>
	public bool isDone{
		get{
			return m_isDone;
		}
	}

	/// <summary>
	/// 全体の進行度
	/// </summary>
	public float progress{
		get{
			return m_isDone ? 1.0f : m_www != null ? m_www.progress : 0.0f;
		}
	}

	#endregion // Publics

	#region MonoBehaviour functions

	void Awake()
	{
		m_result = ResultCode.PROGRESS;
		m_bundleCache = null;
		m_isDone = false;
	}
	
	void OnDestroy()
	{
		// セマフォに自分が入っていたらnullにして抜ける
		if( s_semapho == this )
		{
			s_semapho = null;
		}
		
		if(m_www != null)
		{
			m_www.Dispose();
			m_www = null;
		}

		if( m_doneCallback != null )
		{
			m_doneCallback( m_result, m_bundleCache );
			m_doneCallback = null;
		}
	}

	void Update()
	{
		if (Caching.ready && m_www == null && s_semapho == null)
		{
			m_www = WWW.LoadFromCacheOrDownload(GetURL(m_bundleData), m_bundleData.version);
			s_semapho = this; // イケてないけどセマフォ取得
		}

		if (m_www != null)
		{
			if (m_www.isDone || !string.IsNullOrEmpty(m_www.error))
			{
				m_isDone = true;
				enabled = false; // 終わったので停止

					// エラーチェック
				if (!string.IsNullOrEmpty(m_www.error))
				{
					Debug.LogWarning(m_www.url + " = " + m_www.error);
					if ( m_www.error.Contains("CRC Mismatch.") )
					{
						m_result = ResultCode.ERROR_CRC;
					}
					else
					{
						m_result = ResultCode.ERROR_NETWORK;
					}
				}
				else if (m_www.assetBundle == null)
				{
					m_result = ResultCode.ERROR_OTHER;
				}
				else
				{
					// 成功
					m_result = ResultCode.SUCCESS;

					if( m_doneCallback != null )
					{
						m_bundleCache = m_www.assetBundle;
					}
					else
					{
						m_www.assetBundle.Unload(false);
					}
				}

				Debug.Log( "" + m_www.url + " = " + m_result.ToString() );

				Object.Destroy( m_destroyTarget );
			}
		}
	}

	#endregion // MonoBehaviour functions

	#region Utilitys
	
	private static string GetStoragePath( string bundleName )
	{
		var basePath = Path.GetFullPath( Path.Combine( Config.persistentDataPath, "./.Bundle/" + Path.GetFileName( bundleName ) + ".bin" ) );
		var directoryName = Path.GetDirectoryName( basePath );
		
		if( !Directory.Exists( directoryName ) )
		{
			var directoryInfo = Directory.CreateDirectory( directoryName );
			directoryInfo.Attributes = FileAttributes.Directory | FileAttributes.Hidden;
		}
		return basePath;
	}
	
	/// <summary>
	/// 外部キャッシュデータをクリア
	/// </summary>
	public static void CleanCache()
	{
		string path = Path.GetFullPath( Path.Combine( Config.persistentDataPath, "./.Bundle/" ) );
		string directory = Path.GetDirectoryName(path);
		if(Directory.Exists(directory))
		{
			Directory.Delete(directory, true);
		}
		
		Caching.CleanCache();
	}

	public static string GetURL( AssetBundleInfo.BundleData bundleData )
	{
		var encoding = new System.Text.UTF8Encoding();
		var bytes = encoding.GetBytes( string.Format("{0},{1},{2},{3}", bundleData.name, bundleData.version, bundleData.crc, bundleData.size ) );
		var crypto = new SHA1CryptoServiceProvider();
		var hash = System.Convert.ToBase64String(crypto.ComputeHash(bytes));
		return string.Format("{0}{1}.unity3d?p={2}", BaseURL, bundleData.name, hash);
	}

	public static string BaseURL
	{
		get{
			if ( s_baseURL == null )
			{
				s_baseURL = Work.BaseURIAssetBundle;
#if UNITY_ANDROID && !UNITY_EDITOR
				s_baseURL += "/Android/";
#else
#if UNITY_IOS && !UNITY_EDITOR
				s_baseURL += "/iOS/";
#else
				s_baseURL += "/Win32/";
#endif
#endif
			}
			return s_baseURL;
		}
	}

	#endregion // Utilitys
}
