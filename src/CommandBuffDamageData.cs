/// <summary>
/// Damage that a buff (e.g. burning) deals to the player at the turn end; buffID 0 means none.
/// </summary>
public struct CommandBuffDamageData
{
	public int buffID;
	public int buffDamage;
	public string buffName;

	public void Init()
	{
		buffID = 0;
		buffDamage = 0;
		buffName = string.Empty;
	}
}
