/// <summary>
/// データ管理区分 (CSDEF.DATA.FILE_TYPE_*).
/// </summary>
public enum FILE_TYPE
{
	Master = CSDEF.DATA.FILE_TYPE_ASSET_BUNDLE,		// アセットバンドル
}
