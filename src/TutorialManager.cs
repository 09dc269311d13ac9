using UnityEngine;
using System;

/// <summary>
/// Sends a player who is in a tutorial to its scenes: SceneManager.Load asks here for every scene
/// change. The opening tutorial is chosen by the step kept in the save data (Work.tutorial.Step);
/// a new player has step 0, as the save data of a fresh install is new (and so is its account,
/// whose token lives in the same save data). LocalDatabase lists for each step the scenes replaced
/// by tutorial scenes, and for each one-time tutorial flag the scene shown instead until that
/// tutorial has ended.
/// </summary>
public static class TutorialManager
{
	public static string CheckAndSwapSceneName(string sceneName)
	{
		if (Work.db == null || Work.tutorial == null) {
			return sceneName;
		}
		TutorialScene scene = Array.Find(Work.db.GetTutorialScenes(Work.tutorial.Step), i => i.baseSceneName == sceneName);
		if (scene != null) {
			return scene.tutorialSceneName;
		}
		FirstViewTutorialScene firstView = Array.Find(Work.db.GetFirstViewTutorialArr(), i => i.baseSceneName == sceneName && !Work.tutorial.CheckEndFlag(i.flag));
		if (firstView != null) {
			return firstView.tutorialSceneName;
		}
		return sceneName;
	}

	/// <summary>
	/// The follow tutorial (flag 8) has started and not ended.
	/// </summary>
	public static bool isFollowTutorialRunning()
	{
		return Work.tutorial.CheckStartFlag(CSDEF.TUTORIAL.TUTORIAL_FLAG_FOLLOW) && !Work.tutorial.CheckEndFlag(CSDEF.TUTORIAL.TUTORIAL_FLAG_FOLLOW);
	}
}
