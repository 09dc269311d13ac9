using UnityEngine;

public class SkitPlayerLauncher : MonoBehaviour
{
	[SerializeField]
	private string m_label;

	[SerializeField]
	private LWFObjectEx m_layout;

	public SkitPlayer skitPlayer { get; private set; }

	public LWFObjectEx layout
	{
		get
		{
			return m_layout;
		}
		set
		{
			m_layout = value;
		}
	}

	public string label
	{
		get
		{
			return m_label;
		}
		set
		{
			m_label = value;
		}
	}

	private void Start()
	{
		// Created in Start, so label and layout set after instantiation take effect.
		skitPlayer = SkitPlayer.Create(m_label, null, m_layout);
	}

	/// <summary>
	/// Closes the skit when this object is disabled. A later enable does not create it again.
	/// </summary>
	private void OnDisable()
	{
		if (skitPlayer != null)
		{
			skitPlayer.Close();
		}
	}
}
