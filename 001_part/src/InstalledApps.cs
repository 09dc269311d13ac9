/// <summary>
/// 端末に入っているアプリの確認. 端末が無いので、どのアプリも入っていない。
/// </summary>
public static class InstalledApps
{
	public static bool Installed(string appId)
	{
		return false;
	}
}
