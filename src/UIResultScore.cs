/*
 * Shows the battle score breakdown. Start fills the numbers, rank and blow-up badge, then plays
 * "in" with the next button off. The first "end" event moves to Loop and turns the button on. The
 * button plays "out" once, and its "end" closes the screen, which fires m_endInvoke on
 * destruction.
 */
using UnityEngine;

public class UIResultScore : MonoBehaviour
{
	[SerializeField]
	private LWFObjectEx m_layout;
	[SerializeField]
	private LWFNumber m_damagePoint;
	[SerializeField]
	private LWFNumber m_tensionPoint;
	[SerializeField]
	private LWFNumber m_blowBonus;
	[SerializeField]
	private LWFNumber m_rankTotalPoint;
	
	enum Step
	{
		In,
		Loop,
		Out,
	}
	
	private Step m_step;

	[SerializeField]
	private InvokeObject m_endInvoke;
	
	private void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.AddEventHandler( "end", OnStepEnd );
		
		m_layout.GotoAndPlayMovie( "_root", "pt" );
		
		var score = Work.result.score;
		m_layout.SetText( "txt_subhead_tittle", Work.battleInfo.name );

		m_damagePoint.Init( m_layout );
		m_tensionPoint.Init( m_layout );
		m_blowBonus.Init( m_layout );
		m_rankTotalPoint.Init( m_layout );
		
		m_damagePoint.num = score.damageBonus;
		m_tensionPoint.num = score.tensionBonus;
		// Shown modulo 100 while the badge shows above 100; for example 150 displays 50 and shows
		// the badge.
		m_blowBonus.num = score.blowBonus % 100;
		m_rankTotalPoint.num = score.totalScore;

		m_layout.SetRankMovie( "_root.result_pt_set.result_lank", score.resultRank );
		m_layout.GotoAndPlayMovie( "_root.result_pt_set.blow_up", score.blowBonus > 100 ? "visible" : "invisible" );
		
		m_layout.GotoAndPlayMovie( "_root.result_pt_set", "in" );
		m_layout.GotoAndPlayMovie( "btn_next", "off" );
		
		// The handler checks only for Out, so pressing during "in" also jumps to "out".
		m_layout.AddButtonReleaseHandler( "in_hit_btn_next", () => {

			if( m_step != Step.Out ) {
				m_step = Step.Out;
				m_layout.GotoAndPlayMovie( "_root.result_pt_set", "out" );
			}
		} );
	}
	
	private void OnDestroy()
	{
		m_endInvoke.Invoke();
	}
	
	/// <summary>
	/// Events in Loop do nothing; only In and Out react.
	/// </summary>
	private void OnStepEnd( LWF.Movie m, LWF.Button b )
	{
		switch( m_step )
		{
		case Step.In:
			m_step = Step.Loop;
			m_layout.GotoAndPlayMovie( "btn_next", "normal" );
		break;
		
		case Step.Out:
			Close();
			break;
		}
	}
	
	public void Open()
	{
		gameObject.SetActive( true );
	}
	
	public void Close()
	{
		Destroy( gameObject );
	}
}
