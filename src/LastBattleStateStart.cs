/// <summary>
/// Start state of the final battle: the same load-sync and skip handling as the ordinary start state; LastBattleMain moves on from its callbacks.
/// </summary>
public class LastBattleStateStart : BattleStateStart
{
}
