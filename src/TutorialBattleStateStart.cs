/// <summary>
/// Tutorial-battle slot of BattleState for the phase BattleStateStart; it behaves as that phase.
/// </summary>
public class TutorialBattleStateStart : BattleStateStart
{
}
