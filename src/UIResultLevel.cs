/*
 * Runs the post-battle experience screen. Start compares the level info saved in the result with
 * one rebuilt from current user data, fills the number displays, and decides which bonus, level-up
 * and status-up segments will play. It then starts the "in" segment. Each "end" event from
 * m_layout calls OnStepEnd, which advances the Step state and plays the next segment of
 * "get_exp_set". While the gauge animates, Update watches it to start the level-up popup and to
 * end that step. Close then shows the pending popups one per call, each calling Close again when
 * dismissed, and finally destroys the object, which fires m_endInvoke.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIResultLevel : MonoBehaviour
{
	/// <summary>
	/// One stat that changed with the level gain, holding the values shown on its before and after
	/// counters.
	/// </summary>
	private struct UpStatus
	{
		public enum Type
		{
			lifeMax,
			costArms,
			costProtector,
		}

		public Type type;
		public int before;
		public int after;

		public UpStatus( Type type, int before, int after )
		{
			this.type = type;
			this.before = before;
			this.after = after;
		}
	}

	[SerializeField]
	private LWFObjectEx m_layout;
	[SerializeField]
	private LWFObjectEx m_levelUp;
	/// <summary>
	/// Loaded only in Close, and only when the rank rose.
	/// </summary>
	[SerializeField]
	private LWFObjectEx m_rankUp;
	[SerializeField]
	private LWFNumber m_exp;
	[SerializeField]
	private LWFNumber m_expBonus;
	[SerializeField]
	private LWFNumber m_expNext;
	[SerializeField]
	private LWFNumber m_point;
	[SerializeField]
	private LWFNumber m_pointBonus;
	[SerializeField]
	private LWFNumber m_firstBonus;
	[SerializeField]
	private LWFNumber m_followBonus;
	[SerializeField]
	private LWFNumber m_beforeLevel;
	[SerializeField]
	private LWFNumber m_afterLevel;
	[SerializeField]
	private UIGuage m_expGuage;

	/// <summary>
	/// Set in Start and cleared one at a time by Close; each Close call shows at most one popup and
	/// relies on that popup calling Close back.
	/// </summary>
	private bool m_levelupPopup;
	private bool m_staminaPopup;
	private bool m_rankupPopup;

	/// <summary>
	/// Gauge ratio seen on the previous frame; a later smaller value means the gauge wrapped past
	/// full.
	/// </summary>
	private float m_prevGuageRatio;

	/// <summary>
	/// Maps each status type to its movie label; its length sets how many status_up slots Start
	/// fills. Array.Find returns a default struct with a null label for a type that has no entry.
	/// </summary>
	[SerializeField]
	private UpStatusLabel[] m_statusLabel;

	[Serializable]
	private struct UpStatusLabel
	{
		public UpStatus.Type type;
		public string label;
	}

	/// <summary>
	/// Holds only the stats that changed, at most three, in the order lifeMax, costArms,
	/// costProtector.
	/// </summary>
	private List<UpStatus> m_statusList;
	
	/// <summary>
	/// Steps in play order; OnStepEnd skips the optional ones whose conditions fail.
	/// </summary>
	enum Step
	{
		In,
		first_face,
		exp_up,
		LoopExp,
		master,
		lv_up,
		status_up1,
		status_up2,
		status_up3,
		Loop,
		Out,
	}
	
	private Step m_step;

	[SerializeField]
	private InvokeObject m_endInvoke;
	
	private void Start()
	{
		m_layout.Load( m_layout.lwfName );
		m_layout.AddEventHandler( "end",( m, b ) => OnStepEnd() );
		
		// Places the gauge at the global position of the gauge base movie. The y value is negated
		// to map the layout coordinate onto the transform.
		m_layout.AddMovieEventHandler( "kyojin_result_gauge_base", null, null, null, null, ( m ) =>
		{
			var pos = m.parent.LocalToGlobal( new LWF.Point( m.x, m.y ) );
			Utility.SetLocalXY( m_expGuage.transform, pos.x, -pos.y );
			m_expGuage.gameObject.SetActive( true );
		} );

		// From Loop this starts "out". From any earlier step it jumps straight to Loop, so the
		// remaining status steps and the level-up popup in Update are skipped. During Out it does
		// nothing.
		m_layout.AddButtonReleaseHandler( "in_hit_btn_next", () => {
			if( m_step == Step.Loop ) {
				m_step = Step.Out;
				m_layout.GotoAndPlayMovie( "get_exp_set", "out" );
				return;
			} else {
				if( m_step != Step.Out ) {
					m_step = Step.Loop;
					m_layout.GotoAndPlayMovie( "get_exp_set", "roop" );
					m_expGuage.AnimationSkip();			// 早送りしちゃう
					return;
				}
			}
		} );
		
		m_layout.GotoAndPlayMovie( "_root", "get_exp" );
		m_layout.GotoAndPlayMovie( "btn_next", "normal" );
				
		var score = Work.result.score;
		// The stored snapshot and the one rebuilt from current user data differ by what this
		// battle gained.
		var beforeLevelInfo = Work.result.levelInfo;
		var afterLevelInfo = new BtResult.LevelInfo();
		afterLevelInfo.Store( Work.userData );

		m_exp.Init( m_layout );
		m_expBonus.Init( m_layout );
		m_expNext.Init( m_layout );
		m_point.Init( m_layout );
		m_pointBonus.Init( m_layout );
		m_firstBonus.Init( m_layout );
		m_followBonus.Init( m_layout );
		m_beforeLevel.Init( m_layout );
		m_afterLevel.Init( m_layout );

		m_firstBonus.num = score.firstBonus;
		m_followBonus.num = score.followBonus;
		// A bonus above 100 shows its badge and switches its base panel to "bonus"; OnStepEnd uses
		// the same tests to include the first_face and master steps.
		m_layout.GotoAndPlayMovie( "_root.get_exp_set.first_face_bonus", m_firstBonus.num > 100 ? "visible" : "invisible" );
		m_layout.GotoAndPlayMovie( "_root.get_exp_set.masuter_bonus", m_followBonus.num > 100 ? "visible" : "invisible" );

		m_layout.GotoAndPlayMovie( "build_up_set_base", m_firstBonus.num > 100 ? "bonus" : "normal" );
		m_layout.GotoAndPlayMovie( "exp_set_base", m_followBonus.num > 100 ? "bonus" : "normal" );

		m_point.num = afterLevelInfo.reinforcePt - beforeLevelInfo.reinforcePt;
		m_pointBonus.num = m_point.num;
		m_beforeLevel.num = beforeLevelInfo.level;
		m_afterLevel.num = afterLevelInfo.level;
		
		m_exp.num = afterLevelInfo.getExp;
		m_expBonus.num = m_exp.num;
		// Experience still needed to reach the next level.
		m_expNext.num = afterLevelInfo.expNext - afterLevelInfo.exp;

		int levelDiff = afterLevelInfo.level - beforeLevelInfo.level;

		// The fill ratio is exp divided by expNext, and 0 when expNext is 0 so there is no
		// division by zero. Example: exp 30 with expNext 120 gives 0.25.
		var beforeGuageRatio = beforeLevelInfo.expNext == 0 ? 0.0f :  ((float)beforeLevelInfo.exp / (float)beforeLevelInfo.expNext );
		var afterGuageRatio = afterLevelInfo.expNext == 0 ? 0.0f :  ((float)afterLevelInfo.exp / (float)afterLevelInfo.expNext );

		// Each level gained adds 1 to the target, so the gauge passes full once per level.
		// Example: before 0.5, after 0.25 with two levels gained gives a target of 2.25.
		if( levelDiff > 0 ){
			afterGuageRatio += ((float)1 * levelDiff );
			m_levelupPopup = true;
			// The stamina popup is raised only together with a level gain.
			m_staminaPopup = true;
		}

		m_rankupPopup = afterLevelInfo.rank > beforeLevelInfo.rank;
		
		m_expGuage.Init( beforeGuageRatio );
		m_expGuage.SetRatio( afterGuageRatio );
		
		// Disabled so the gauge stays still until the exp_up segment ends.
		m_expGuage.enabled = false;

		m_statusList = new List<UpStatus>();
		if( m_levelupPopup )
		{
			m_levelUp.Load(m_levelUp.lwfName);
			m_levelUp.GotoAndPlayMovie( "_root", "level_up" );
			m_levelUp.GotoAndPlayMovie( "result_lv_pop_base", "invisible" );

			// Returning to "invisible" at its end lets the popup replay on the next wrap.
			m_levelUp.AddEventHandler( "end",( m, b ) =>
			{
				m.GotoAndPlay( "invisible" );
			} );

			m_levelUp.gameObject.SetActive( false );

			// check level|status that is up.
			{
				// Slots are filled in this order. For example, if only costArms changed it goes
				// into status_up1.
				if( beforeLevelInfo.lifeMax != afterLevelInfo.lifeMax )
					m_statusList.Add( new UpStatus( UpStatus.Type.lifeMax, beforeLevelInfo.lifeMax, afterLevelInfo.lifeMax ) );
				
				if( beforeLevelInfo.costArms != afterLevelInfo.costArms )
					m_statusList.Add( new UpStatus( UpStatus.Type.costArms, beforeLevelInfo.costArms, afterLevelInfo.costArms ) );
				
				if( beforeLevelInfo.costProtector != afterLevelInfo.costProtector )
					m_statusList.Add( new UpStatus( UpStatus.Type.costProtector, beforeLevelInfo.costProtector, afterLevelInfo.costProtector ) );
			}
		}

		m_layout.GotoAndPlayMovie( "lv_set_base", m_levelupPopup ? "up" : "invisible" );

		// Slots with a changed stat get its label and before/after counters; the rest play
		// "invisible". For example, with three labels and one change, status_up2 and status_up3
		// are hidden.
		for( int i = 0; i < m_statusLabel.Length; ++i )
		{
			string labelName = "invisible";
			if( m_statusList.Count > i )
			{
				UpStatus stat = m_statusList[i];
				labelName = Array.Find( m_statusLabel, x => x.type == stat.type ).label;

				m_layout.SetNumberMovie( string.Format( "_root.get_exp_set.status_up{0}.{1}_counter",i+1,labelName ), stat.before );
				m_layout.SetNumberMovie( string.Format( "_root.get_exp_set.status_up{0}.{1}_after_counter",i+1,labelName ), stat.after );
			}
			m_layout.GotoAndPlayMovie( string.Format( "status_up{0}", i+1 ), labelName );
		}

		m_step = Step.In;
		m_layout.GotoAndPlayMovie( "get_exp_set", "in" );
	}

	/// <summary>
	/// Works in two passes: the first picks the next step from the current one, and the second
	/// plays the segment for it. In, LoopExp and Out have no segment here. Loop maps to itself, so
	/// "roop" replays each time it ends until the next button is pressed.
	/// </summary>
	private void OnStepEnd()
	{
		Step nextStep = m_step;
		switch( m_step )
		{
		case Step.In:
			if( m_firstBonus.num > 100 )
				nextStep = Step.first_face;
			else
				nextStep = Step.exp_up;
		break;

		case Step.first_face:
			nextStep = Step.exp_up;
			break;
			
		case Step.exp_up:
			nextStep = Step.LoopExp;
			// Starting from 0 means the first frame in Update never reads as a wrap.
			m_prevGuageRatio = 0;
			m_expGuage.enabled = true;
		break;
			
		case Step.LoopExp:
			// LoopExp is left either through this layout event or through Update once the gauge
			// stops, which happens only after a level gain.
			if( m_followBonus.num > 100 )
				nextStep = Step.master;
			else
				nextStep = m_levelupPopup ? Step.lv_up : Step.Loop;
		break;

		case Step.master:
			nextStep = m_levelupPopup ? Step.lv_up : Step.Loop;
		break;
			
		case Step.lv_up:
			// Status steps play only as many slots as there are changed stats.
			nextStep = m_statusList.Count > 0 ? Step.status_up1 : Step.Loop;
		break;
			
		case Step.status_up1:
			nextStep = m_statusList.Count > 1 ? Step.status_up2 : Step.Loop;
		break;

		case Step.status_up2:
			nextStep = m_statusList.Count > 2 ? Step.status_up3 : Step.Loop;
		break;
		
		case Step.status_up3:
			nextStep = Step.Loop;
		break;

		case Step.Out:
			Close();
		break;
		}

		switch( nextStep )
		{
		case Step.first_face:
			m_layout.GotoAndPlayMovie( "get_exp_set", "first_face" );
		break;

		case Step.exp_up:
			m_layout.GotoAndPlayMovie( "get_exp_set", "exp_up" );
		break;

		case Step.master:
			m_layout.GotoAndPlayMovie( "get_exp_set", "master" );
		break;

		case Step.lv_up:
			m_layout.GotoAndPlayMovie( "get_exp_set", "lv_up" );
		break;

		case Step.status_up1:
			m_layout.GotoAndPlayMovie( "get_exp_set", "status_up1" );
		break;

		case Step.status_up2:
			m_layout.GotoAndPlayMovie( "get_exp_set", "status_up2" );
		break;
		
		case Step.status_up3:
			m_layout.GotoAndPlayMovie( "get_exp_set", "status_up3" );
		break;
		
		case Step.Loop:
			m_layout.GotoAndPlayMovie( "get_exp_set", "roop" );
		break;
		}

		m_step = nextStep;
	}
	
	/// <summary>
	/// Acts only during LoopExp after a level gain. A frame whose ratio is lower than the previous
	/// one shows the level-up popup. When the gauge stops, Update calls OnStepEnd itself to
	/// advance.
	/// </summary>
	private void Update()
	{
		if( m_step == Step.LoopExp )
		{
			if( m_levelupPopup )
			{
				if( m_prevGuageRatio > m_expGuage.currentRatio )
				{
					m_levelUp.gameObject.SetActive(true);
					m_levelUp.GotoAndPlayMovie( "result_lv_pop_base", "start" );
				}
				m_prevGuageRatio = m_expGuage.currentRatio;

				if( !m_expGuage.isPlaying )
					OnStepEnd();
			}
		}
	}
	
	private void OnDestroy()
	{
		// Whatever waits on this screen is notified only once the object is destroyed, after the
		// popup chain in Close.
		m_endInvoke.Invoke();
	}
	
	public void Open()
	{
		gameObject.SetActive( true );
	}
	
	/// <summary>
	/// Each call hides the layout and handles the first pending popup. That popup's callback calls
	/// Close again, so a level gain with a rank rise runs level up, then stamina, then rank up,
	/// then destruction.
	/// </summary>
	public void Close()
	{
		m_layout.SetAlpha( 0.0f );

		if( m_levelupPopup )
		{
			m_levelupPopup = false;
			MessagePopup.Check( Lang.Format(Lang.Result.Levelup, Work.userData.level), Close,
			                   Lang.Get(Lang.Result.LevelupTitle),
			                   false, true );
		}
		else if( m_staminaPopup )
		{
			m_staminaPopup = false;
			MessagePopup.Check( Lang.Get(Lang.Result.StaminaFull), Close,
			                   Lang.Get(Lang.Result.StaminaFullTitle),
			                   false, true );
		}
		else if( m_rankupPopup )
		{
			m_rankupPopup = false;
			m_rankUp.Load(m_rankUp.lwfName);
			// The OK button plays "out"; the "vanish" event calls Close to continue the chain.
			m_rankUp.AddEventHandler( "vanish", (m,b) => Close() );
			m_rankUp.AddButtonReleaseHandler( "in_hit_btn_ok", () => {
				m_rankUp.GotoAndPlayMovie( "_root", "out" );
			});
			m_rankUp.GotoAndPlayMovie( "_root", "in" );
			m_rankUp.SetText( "txt_content", Lang.Format(Lang.Result.UnlockBoss,Work.userData.rank) );
			m_rankUp.gameObject.SetActive(true);
		}
		else
		{
			Destroy( gameObject );
		}
	}
}
