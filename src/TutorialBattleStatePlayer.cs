/// <summary>
/// Tutorial-battle slot of BattleState for the phase BattleStatePlayer; it behaves as that phase.
/// </summary>
public class TutorialBattleStatePlayer : BattleStatePlayer
{
}
