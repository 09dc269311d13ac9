/// <summary>
/// Tutorial-battle slot of BattleState for the phase BattleStateBoss; it behaves as that phase.
/// </summary>
public class TutorialBattleStateBoss : BattleStateBoss
{
}
