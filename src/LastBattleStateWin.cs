/// <summary>
/// Victory of the final battle: waits for the battle result like the ordinary victory state.
/// </summary>
public class LastBattleStateWin : BattleStateWin
{
}
