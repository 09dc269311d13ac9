/// <summary>
/// 利用規約の同意状況 (use_policy.CheckUsePolicy で送る).
/// 種類 1: コンテンツ利用規約, 2: 結晶石利用規約. 同意したバージョンは SaveData に保存されている.
/// </summary>
public class UsePolicy
{
	public int[] UsePolicyKindArr { get { return new int[] { 1, 2 }; } }

	public int[] AgreeVersionArr {
		get {
			SaveData save = SaveLoadManager.SaveData;
			return (save != null) ? new int[] { save.versionOfContensUsePolicy, save.versionOfKStoneUsePolicy } : new int[] { 0, 0 };
		}
	}
}
