/// <summary>
/// Tutorial-battle slot of BattleState for the phase BattleStatePlayerChance; it behaves as that phase.
/// </summary>
public class TutorialBattleStateChance : BattleStatePlayerChance
{
}
