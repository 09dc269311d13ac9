/// <summary>
/// アセットのプラットフォーム (CSDEF.INFO.PLATFORM_*).
/// </summary>
public enum PLATFORMFILE
{
	IOS = CSDEF.INFO.PLATFORM_IPHONE,
	ANDROID = CSDEF.INFO.PLATFORM_ANDROID,
}
