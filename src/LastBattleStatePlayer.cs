/// <summary>
/// Player turn of the final battle: the same reply and broadcast handling as the ordinary player turn; LastBattleMain's check callback ends it.
/// </summary>
public class LastBattleStatePlayer : BattleStatePlayer
{
}
