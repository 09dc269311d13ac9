/// <summary>
/// Ids of the tips (TipsData) that the code opens by name.
/// </summary>
public static class TipsDefine
{
	public static class TypeEnum
	{
		/// <summary>The tips on growing equipment.</summary>
		public const int Value_Growth_Tips = 2;
	}
}
