// Stand-in for iTween (pixelplacement tweening library, global class iTween): the tweens the game starts
// (move, local move, scale, scale-from, colour, position shake), each a real iTween component on the target
// that runs over the frames with time/delay/easetype/islocal and on completion sends "oncomplete" (with
// "oncompleteparams") by SendMessage to "oncompletetarget" (default: the target). A new tween replaces a
// running one of the same kind on the same object.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeOutElastic,
	}

	enum Kind { Move, Scale, Color, Shake }

	Kind m_kind;
	Hashtable m_args;
	bool m_started;
	float m_elapsed, m_time = 1f, m_delay;
	EaseType m_ease;
	bool m_local;
	Vector3 m_from, m_to;
	Color m_fromColor, m_toColor;
	int m_shakeSign = 1;
	bool m_done;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args);
	}

	public static void MoveLocalTo(GameObject target, Vector3 position, float time)
	{
		Launch(target, Kind.Move, Hash("position", position, "time", time, "islocal", true));
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, Kind.Scale, Hash("scale", scale, "time", time));
	}

	/// <summary>Sets the scale given at once and tweens back to the current scale.</summary>
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Vector3 current = target.transform.localScale;
		iTween t = Launch(target, Kind.Scale, args);
		t.m_from = t.Vector("scale", current);
		t.m_to = current;
		t.m_started = true;
		target.transform.localScale = t.m_from;
	}

	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
		ScaleFrom(target, Hash("scale", scale, "time", time));
	}

	/// <summary>Tweens the colour of the target's renderer material.</summary>
	public static void ColorTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Color, args);
	}

	/// <summary>Shakes the position by "amount" (or "x"/"y"/"z"), fading out over the time, then puts it back.</summary>
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Shake, args);
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.Shake, Hash("amount", amount, "time", time));
	}

	/// <summary>Stops every tween of the target.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.Finish();
	}

	static iTween Launch(GameObject target, Kind kind, Hashtable args)
	{
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.m_kind == kind) old.Finish();
		iTween t = target.AddComponent<iTween>();
		t.m_kind = kind;
		t.m_args = args;
		if (args.Contains("time")) t.m_time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) t.m_delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype")) {
			object e = args["easetype"];
			t.m_ease = e is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)e) : (EaseType)e;
		}
		if (args.Contains("islocal")) t.m_local = (bool)args["islocal"];
		return t;
	}

	Vector3 Vector(string key, Vector3 def)
	{
		Vector3 v = m_args.Contains(key) ? (Vector3)m_args[key] : def;
		if (m_args.Contains("x")) v.x = Convert.ToSingle(m_args["x"]);
		if (m_args.Contains("y")) v.y = Convert.ToSingle(m_args["y"]);
		if (m_args.Contains("z")) v.z = Convert.ToSingle(m_args["z"]);
		return v;
	}

	Vector3 position
	{
		get { return m_local ? transform.localPosition : transform.position; }
		set { if (m_local) transform.localPosition = value; else transform.position = value; }
	}

	void Begin()
	{
		m_started = true;
		switch (m_kind) {
		case Kind.Move:
			m_from = position;
			m_to = Vector("position", m_from);
			break;
		case Kind.Scale:
			m_from = transform.localScale;
			m_to = Vector("scale", m_from);
			break;
		case Kind.Color:
			Renderer r = gameObject.renderer;
			m_fromColor = (r != null && r.material != null) ? r.material.color : Color.white;
			m_toColor = m_args.Contains("color") ? (Color)m_args["color"] : m_fromColor;
			break;
		case Kind.Shake:
			m_from = position;
			m_to = Vector("amount", Vector3.zero);
			break;
		}
	}

	void Finish()
	{
		m_done = true;
		Destroy(this);
	}

	void Update()
	{
		if (m_done) return;
		m_elapsed += Time.deltaTime;
		if (m_elapsed < m_delay) return;
		if (!m_started) Begin();
		float t = m_time > 0f ? Math.Min(1f, (m_elapsed - m_delay) / m_time) : 1f;
		Apply(t);
		if (t >= 1f) Complete();
	}

	void Apply(float t)
	{
		float e = t >= 1f ? 1f : Ease(m_ease, t);
		switch (m_kind) {
		case Kind.Move:
			position = m_from + (m_to - m_from) * e;
			break;
		case Kind.Scale:
			transform.localScale = m_from + (m_to - m_from) * e;
			break;
		case Kind.Color:
			Renderer r = gameObject.renderer;
			if (r != null && r.material != null) {
				r.material.color = new Color(
					m_fromColor.r + (m_toColor.r - m_fromColor.r) * e,
					m_fromColor.g + (m_toColor.g - m_fromColor.g) * e,
					m_fromColor.b + (m_toColor.b - m_fromColor.b) * e,
					m_fromColor.a + (m_toColor.a - m_fromColor.a) * e);
			}
			break;
		case Kind.Shake:
			// Deterministic shake: the offset swings side to side each frame and fades out.
			m_shakeSign = -m_shakeSign;
			position = t >= 1f ? m_from : m_from + m_to * ((1f - t) * m_shakeSign);
			break;
		}
	}

	static float Ease(EaseType type, float t)
	{
		switch (type) {
		case EaseType.easeOutElastic:
			if (t <= 0f) return 0f;
			const float p = 0.3f;
			return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * (2 * Math.PI) / p) + 1);
		default:
			return t;
		}
	}

	void Complete()
	{
		Finish();
		if (!m_args.Contains("oncomplete")) return;
		string method = (string)m_args["oncomplete"];
		GameObject target = m_args.Contains("oncompletetarget") ? (GameObject)m_args["oncompletetarget"] : gameObject;
		if (target == null) return;
		if (m_args.Contains("oncompleteparams")) target.SendMessage(method, m_args["oncompleteparams"]);
		else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}
}
