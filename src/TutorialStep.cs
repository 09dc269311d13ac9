using UnityEngine;
using System;

/// <summary>
/// Tutorial progress of this player (Work.tutorial), kept in the save data: the step reached in the
/// opening tutorial (CSDEF.TUTORIAL TUTORIAL_STEP_*, 0 before it begins) and the bit flags of the
/// one-time tutorials (TUTORIAL_FLAG_*) that have started and ended. The server is told of each
/// step (tutorial.SetStep) and of each flag tutorial that starts (tutorial.SetStep) or ends
/// (tutorial.CompleteStep); the local value changes when it answers, and then the callback runs.
/// </summary>
public class TutorialStep
{
	public int Step {
		get { return SaveLoadManager.SaveData.tutorialStep; }
	}

	/// <summary>
	/// The whole opening tutorial is over.
	/// </summary>
	public bool IsStepComplete {
		get { return Step >= CSDEF.TUTORIAL.TUTORIAL_STEP_OVER; }
	}

	public void SetStep(int step)
	{
		SaveLoadManager.SaveData.tutorialStep = step;
		SaveLoadManager.Save();
	}

	public void SetStartFlag(int flag)
	{
		SaveLoadManager.SaveData.tutorialFlagStart |= flag;
		SaveLoadManager.Save();
	}

	public void SetEndFlag(int flag)
	{
		SaveLoadManager.SaveData.tutorialFlagEnd |= flag;
		SaveLoadManager.Save();
	}

	public bool CheckStartFlag(int flag)
	{
		return (SaveLoadManager.SaveData.tutorialFlagStart & flag) != 0;
	}

	public bool CheckEndFlag(int flag)
	{
		return (SaveLoadManager.SaveData.tutorialFlagEnd & flag) != 0;
	}

	/// <summary>
	/// Moves to the step. With an error callback a failure calls it instead of the error popup and
	/// its retry. The returned command lives on owner until the answer.
	/// </summary>
	public UnityEngine.Object StartStep(int step, GameObject owner, Action callback, Action errorCallback = null)
	{
		ApiCommand command = ApiCommand.SetTutorialStep(owner, step, (CommandResult result, CommandError error) => {
			if (result == null || error != null) {
				if (errorCallback != null) errorCallback();
				return;
			}
			SetStep(step);
			Work.Import(result);
			if (callback != null) callback();
		});
		if (errorCallback != null) {
			command.IgnoreError();
		}
		return command;
	}

	public UnityEngine.Object StartFlag(int flag, GameObject owner, Action callback)
	{
		return ApiCommand.SetTutorialStep(owner, flag, (CommandResult result, CommandError error) => {
			SetStartFlag(flag);
			Work.Import(result);
			if (callback != null) callback();
		});
	}

	public UnityEngine.Object EndFlag(int flag, GameObject owner, Action callback = null)
	{
		return ApiCommand.CompleteTutorialStep(owner, flag, (CommandResult result, CommandError error) => {
			SetEndFlag(flag);
			Work.Import(result);
			if (callback != null) callback();
		});
	}
}
