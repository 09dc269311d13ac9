/*
 * Holds one inspector-set boss action record, pairing a name and animation with demo data, exposed
 * read-only through action.
 */
using UnityEngine;


public class BattleBossActionData : MonoBehaviour
{
	[SerializeField]
	Data m_action;
	public Data action { get{ return m_action; } }

	[System.Serializable]
	public class Data
	{
        public string       _name;
        public AnimationList _animationName;
		public DemoData      _demoData;
		public BattleDemo    _battledemoData;
	}
}
