/// <summary>
/// Reinforce screen used until the reinforce tutorial is over (UIEquipReinforce.Create picks it);
/// UIEquipReinforce itself sends the tutorial's reinforce command while that flag is not ended.
/// The tutorial ends when its reinforce has been through the result.
/// </summary>
public class UITutorialReinforce : UIEquipReinforce
{
	protected override void SetStep(Step step)
	{
		base.SetStep(step);
		if (step == Step.Result)
		{
			Work.tutorial.EndFlag(TutorialPopupData.End_Tutorial_Status.FINISH_RESULT, gameObject);
		}
	}
}
