/*
 * Registers asset bundle records with the server for the Android and iOS platforms. It can take
 * one record at a time from values the caller supplies, or read them in bulk from a per-platform
 * info file. Every path ends in ApiCommand.DevelopAddData, which receives this component's
 * GameObject, Config.version, the platform code and the record fields, and reports back through
 * OnDevelopAddData. The bulk readers take the info file from the directory given by
 * AssetBundleDirectory and parse each line as a JSON array of objects. They send one request for
 * each object whose version is not zero.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System.Text;

/// <summary>
/// アセットバンドル資料
/// </summary>
public class AssetBundleManage : MonoBehaviour
{

    static Dictionary<string, int> kUpdateInfoAndroid;
    static Dictionary<string, int> kUpdateInfoIOS;

    //アセットバンドルの書き出しのディレクトリを返す
    public static string AssetBundleDirectory { get { return Application.dataPath.Replace("Assets", "AssetBundles") + "/" + "Android" + "/";} }

    //アセットバンドル情報を追加する
    public void AddBundleAndroidData(int fileType, string filePath, string resourceName, string CRCData, int assetVersion, int size)
    {
        // Logs the platform code and record fields, then sends them to the server together with
        // the size; the reply goes to OnDevelopAddData.
        Debug.Log(string.Format("{0} | \"{1}\" | \"{2}\" | {3} | {4} | {5}", (int)PLATFORMFILE.ANDROID, fileType, filePath, resourceName, CRCData, assetVersion));
        ApiCommand.DevelopAddData(gameObject, Config.version, (int)PLATFORMFILE.ANDROID, fileType, filePath, resourceName, CRCData, assetVersion, size, new CommandBase.Callback(OnDevelopAddData));
    }
    /// <summary>
    /// Works the same as the Android overload with values, but tags the record with the iOS
    /// platform code.
    /// </summary>
    public void AddBundleIOSData(int fileType, string filePath, string resourceName, string CRCData, int assetVersion, int size)
    {
        Debug.Log(string.Format("{0} | \"{1}\" | \"{2}\" | {3} | {4} | {5}", (int)PLATFORMFILE.IOS, fileType, filePath, resourceName, CRCData, assetVersion));
        ApiCommand.DevelopAddData(gameObject, Config.version, (int)PLATFORMFILE.IOS, fileType, filePath, resourceName, CRCData, assetVersion, size, new CommandBase.Callback(OnDevelopAddData));
    }

    /// <summary>
    /// Completion handler shared by every add request in this class; it takes no action on the
    /// result or the error.
    /// </summary>
    private void OnDevelopAddData(CommandResult result, CommandError error)
    {
    }

    // アセットバンドル情報を追加する
    public void AddBundleAndroidData()
    {
        // These defaults apply to any key a record lacks. They are declared outside the loops, so
        // a record missing a key keeps the value read from an earlier record in the same file.
        int     file_type = (int)FILE_TYPE.Master;
        string  path_name = string.Empty;
        string  resource_name = string.Empty;
        string  crc = string.Empty;
        int     version = 0;
        int     size = 0;

        //ローカルファイル読み込み
        string fileName = string.Format("{0}/{1}", AssetBundleDirectory, "abinfo_android.byte");
        // When the Android info file is absent, the method does nothing.
        if (System.IO.File.Exists(fileName))
        {
            using (StreamReader sr = new StreamReader(fileName, Encoding.UTF8))
            {
                string s;
                while ((s = sr.ReadLine()) != null)
                {
                    // Each line must hold one JSON array of objects, and each object becomes one
                    // record. int.Parse on the numeric fields throws FormatException if their text
                    // is not an integer.
                    var json = (List<object>)Json.Deserialize(s);

                    foreach (IDictionary<string, object> data in json)
                    {
                        foreach (KeyValuePair<string, object> kvp in data)
                        {
                            // Maps the known keys onto the locals and ignores any other key; for
                            // example {"path":"a/b","version":3} sets path_name to a/b and version
                            // to 3.
                            switch( kvp.Key )
                            {
                                case "file_type":   file_type = int.Parse(kvp.Value.ToString());    break;
                                case "path":        path_name = kvp.Value.ToString();               break;
                                case "resource":    resource_name = kvp.Value.ToString();           break;
                                case "CRC":         crc = kvp.Value.ToString();                     break;
                                case "version":     version = int.Parse(kvp.Value.ToString());      break;
                                case "size":        size = int.Parse(kvp.Value.ToString());         break;

                                default:                                                            break;
                            }                                
                        }
                        
                        Debug.Log(string.Format("{0} | \"{1}\" | \"{2}\" | {3} | {4} | {5}", (int)PLATFORMFILE.ANDROID, file_type, path_name, resource_name, crc, version));
                        // Records whose version is zero are logged but not sent, and that includes
                        // records with no version key and no earlier value.
                        if( version != 0 )
                        ApiCommand.DevelopAddData(gameObject, Config.version, (int)PLATFORMFILE.ANDROID, file_type, path_name, resource_name, crc, version, size, new CommandBase.Callback(OnDevelopAddData));                            
                    }
                }
            }
        }
    }
    public void AddBundleIOSData()
    {
        int     file_type = (int)FILE_TYPE.Master;
        string  path_name = string.Empty;
        string  resource_name = string.Empty;
        string  crc = string.Empty;
        int     version = 0;
        int     size = 0;

        //ローカルファイル読み込み
        string fileName = string.Format("{0}/{1}", AssetBundleDirectory, "abinfo_ios.byte");
        if (System.IO.File.Exists(fileName))
        {
            using (StreamReader sr = new StreamReader(fileName, Encoding.UTF8))
            {
                string s;
                while ((s = sr.ReadLine()) != null)
                {
                    var json = (List<object>)Json.Deserialize(s);

                    foreach (IDictionary<string, object> data in json)
                    {
                        foreach (KeyValuePair<string, object> kvp in data)
                        {
                            switch( kvp.Key )
                            {
                                case "file_type":   file_type = int.Parse(kvp.Value.ToString());    break;
                                case "path":        path_name = kvp.Value.ToString();               break;
                                case "resource":    resource_name = kvp.Value.ToString();           break;
                                case "CRC":         crc = kvp.Value.ToString();                     break;
                                case "version":     version = int.Parse(kvp.Value.ToString());      break;
                                case "size":        size = int.Parse(kvp.Value.ToString());         break;

                                default:                                                            break;
                            }                                
                        }
                        
                        // Unlike the Android reader, this log line also includes the size.
                        Debug.Log(string.Format("{0} | \"{1}\" | \"{2}\" | {3} | {4} | {5} | {6}", (int)PLATFORMFILE.IOS, file_type, path_name, resource_name, crc, version, size));
                        if( version != 0 )
                        ApiCommand.DevelopAddData(gameObject, Config.version, (int)PLATFORMFILE.IOS, file_type, path_name, resource_name, crc, version, size, new CommandBase.Callback(OnDevelopAddData));
                    }
                }
            }
        }
    }
}
