/// <summary>
/// Defeat of the final battle: waits for the battle result like the ordinary defeat state.
/// </summary>
public class LastBattleStateLose : BattleStateLose
{
}
