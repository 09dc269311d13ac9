// Stand-in for the LWF library (gree LWF, Flash-animation player), namespace LWF: the core types the game
// uses (LWF, Movie, Button, Object, Point, ColorTransform, Data). The .lwf files are missing art, so a
// loaded LWF has an empty movie tree that grows by the instance names the code asks for and keeps what is
// set on it (labels played, texts, position, scale, alpha, colour); of the art only the places of named
// movies that Resources/<path>.json gives (LWFObject.Load).
// Label timing: a movie told to play an animation label finishes it after PlayFrames advancing updates
// and then raises the events that label ends with (see EventsOf); the root movie plays from its start
// after Load/Init and raises "end" and "vanish" unless an animation label is played in the meantime.
// A button clicked (pressed and released) raises the events named after it and "guid_end".
// A number movie set (its digits digit_01..NN at labels numD) is told to the host (LWFObject.numberSet).
// A text set is drawn by the system-font renderer the game gives (ISystemFontRenderer, one per text name).
using System;
using System.Collections.Generic;

namespace LWF
{
	public class Point
	{
		public float x;
		public float y;

		public Point(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public class ColorTransform
	{
		public float multiRed, multiGreen, multiBlue, multiAlpha;
		public float addRed, addGreen, addBlue, addAlpha;

		public ColorTransform(float mr, float mg, float mb, float ma, float ar, float ag, float ab, float aa)
		{
			multiRed = mr; multiGreen = mg; multiBlue = mb; multiAlpha = ma;
			addRed = ar; addGreen = ag; addBlue = ab; addAlpha = aa;
		}
	}

	public class Data
	{
		// Every string of the data (labels, event names...); the art is missing, so there are none.
		public string[] strings = new string[0];
		// Where the art places named movies (instance path from _root -> x, y): only those the resources give.
		internal Dictionary<string, float[]> places = new Dictionary<string, float[]>();
	}

	/// <summary>Base of Movie and Button: a placed instance with its parent movie.</summary>
	public class Object
	{
		internal LWF m_lwf;
		internal string m_name;
		internal int m_instanceId;

		public Movie parent { get; internal set; }
		public int instanceId { get { return m_instanceId; } }

		internal string path { get { return parent == null ? m_name : parent.path + "." + m_name; } }
	}

	internal class HandlerList<T>
	{
		List<KeyValuePair<int, T>> m_list = new List<KeyValuePair<int, T>>();

		public bool Any { get { return m_list.Count > 0; } }
		public void Add(int id, T h) { if (h != null) m_list.Add(new KeyValuePair<int, T>(id, h)); }
		public void Remove(int id) { m_list.RemoveAll(p => p.Key == id); }
		public void Clear() { m_list.Clear(); }
		// A copy, so handlers may add or remove handlers while they run.
		public T[] Items()
		{
			var a = new T[m_list.Count];
			for (int i = 0; i < a.Length; i++) a[i] = m_list[i].Value;
			return a;
		}
	}

	public class Movie : Object
	{
		internal List<Movie> m_movies = new List<Movie>();
		internal List<Button> m_buttons = new List<Button>();
		internal string m_label;
		internal int m_frame;
		internal bool m_playing;
		internal string[] m_pending;	// events raised when the label being played finishes
		internal int m_playedFrames;
		internal ColorTransform m_colorTransform;
		float m_x, m_y, m_scaleX = 1f, m_scaleY = 1f, m_alpha = 1f;

		internal HandlerList<Action<Movie>> onLoad = new HandlerList<Action<Movie>>();
		internal HandlerList<Action<Movie>> onPostLoad = new HandlerList<Action<Movie>>();
		internal HandlerList<Action<Movie>> onUnload = new HandlerList<Action<Movie>>();
		internal HandlerList<Action<Movie>> onEnterFrame = new HandlerList<Action<Movie>>();
		internal HandlerList<Action<Movie>> onUpdate = new HandlerList<Action<Movie>>();
		internal HandlerList<Action<Movie>> onRender = new HandlerList<Action<Movie>>();

		internal Movie(LWF lwf, Movie parent, string name)
		{
			m_lwf = lwf;
			this.parent = parent;
			m_name = name;
			m_instanceId = lwf.NextId();
		}

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float scaleX { get { return m_scaleX; } set { m_scaleX = value; } }
		public float scaleY { get { return m_scaleY; } set { m_scaleY = value; } }
		public float alpha { get { return m_alpha; } set { m_alpha = value; } }

		internal void Reset()
		{
			m_x = m_y = 0f;
			m_scaleX = m_scaleY = m_alpha = 1f;
			m_colorTransform = null;
			m_label = null;
			m_frame = 0;
			m_playing = false;
			m_pending = null;
		}

		public Movie GotoAndPlay(string label)
		{
			m_label = label;
			m_frame = 0;
			m_playing = true;
			m_pending = LWF.EventsOf(label);
			m_playedFrames = 0;
			if (m_pending != null) m_lwf.CancelRootStart(this);
			if (parent != null && m_name.StartsWith("digit_") && label.Length == 4 && label.StartsWith("num") && char.IsDigit(label[3]))
				m_lwf.DigitSet(this);
			return this;
		}

		internal Movie GotoAndPlay(int frame)
		{
			m_label = null;
			m_frame = frame;
			m_playing = true;
			m_pending = null;
			return this;
		}

		public Movie GotoAndStop(string label)
		{
			m_label = label;
			m_frame = 0;
			m_playing = false;
			m_pending = null;
			return this;
		}

		public Movie Play()
		{
			m_playing = true;
			return this;
		}

		public Movie Move(float vx, float vy)
		{
			m_x += vx;
			m_y += vy;
			return this;
		}

		public Movie SetAlpha(float v)
		{
			m_alpha = v;
			return this;
		}

		public Movie SetColorTransform(ColorTransform c)
		{
			m_colorTransform = c;
			return this;
		}

		public Point LocalToGlobal(Point p)
		{
			float px = p.x, py = p.y;
			for (Movie m = this; m != null; m = m.parent) {
				px = px * m.m_scaleX + m.m_x;
				py = py * m.m_scaleY + m.m_y;
			}
			return new Point(px, py);
		}

		public Point GlobalToLocal(Point p)
		{
			var chain = new List<Movie>();
			for (Movie m = this; m != null; m = m.parent) chain.Add(m);
			float px = p.x, py = p.y;
			for (int i = chain.Count - 1; i >= 0; i--) {
				px = (px - chain[i].m_x) / chain[i].m_scaleX;
				py = (py - chain[i].m_y) / chain[i].m_scaleY;
			}
			return new Point(px, py);
		}

		// Runs the movie once; the stand-in applies every change at once, so there is nothing left to run.
		public void Exec(int matrixId = 0, int colorTransformId = 0) { }
		public void PostExec(bool progressing) { }
	}

	public class Button : Object
	{
		internal HandlerList<Action<Button>> onLoad = new HandlerList<Action<Button>>();
		internal HandlerList<Action<Button>> onUnload = new HandlerList<Action<Button>>();
		internal HandlerList<Action<Button>> onEnterFrame = new HandlerList<Action<Button>>();
		internal HandlerList<Action<Button>> onUpdate = new HandlerList<Action<Button>>();
		internal HandlerList<Action<Button>> onRender = new HandlerList<Action<Button>>();
		internal HandlerList<Action<Button>> onPress = new HandlerList<Action<Button>>();
		internal HandlerList<Action<Button>> onRelease = new HandlerList<Action<Button>>();
		internal HandlerList<Action<Button>> onRollOver = new HandlerList<Action<Button>>();
		internal HandlerList<Action<Button>> onRollOut = new HandlerList<Action<Button>>();
		internal HandlerList<Action<Button, int>> onKeyPress = new HandlerList<Action<Button, int>>();

		internal Button(LWF lwf, Movie parent, string name)
		{
			m_lwf = lwf;
			this.parent = parent;
			m_name = name;
			m_instanceId = lwf.NextId();
		}

		internal bool hasHandler { get { return onPress.Any || onRelease.Any || onRollOut.Any; } }
	}

	public class LWF
	{
		// Advancing updates (tick > 0) that a played label lasts before it raises its events.
		public const int PlayFrames = 10;

		static readonly string[] s_end = { "end" };
		static readonly string[] s_endVanish = { "end", "vanish" };

		Movie m_root;
		Data m_data;
		int m_lastId;
		int m_handlerId;
		int m_frameRate = 30;
		int m_buttonCount;
		bool m_destroyed;
		Button m_hover;
		Button m_focus;
		Dictionary<string, HandlerList<Action<Movie, Button>>> m_events = new Dictionary<string, HandlerList<Action<Movie, Button>>>();
		Dictionary<string, string> m_texts = new Dictionary<string, string>();
		Dictionary<string, UnityRenderer.ISystemFontRenderer> m_fonts = new Dictionary<string, UnityRenderer.ISystemFontRenderer>();
		internal object owner;

		internal LWF(object owner, Data data)
		{
			this.owner = owner;
			m_data = data;
			m_root = new Movie(this, null, "_root");
			Init();
		}

		public Movie rootMovie { get { return m_root; } }
		public Data data { get { return m_data; } }
		// The stage size comes from the missing data: a unit square, so that rows of a list have an extent
		// (a list shows the rows whose area meets its view).
		public float width { get { return 1f; } }
		public float height { get { return 1f; } }
		// Interactive when it has buttons.
		public bool interactive { get { return m_buttonCount > 0; } }

		public Movie this[string instanceName] { get { return SearchMovie(instanceName); } }

		internal int NextId() { return ++m_lastId; }

		/// <summary>Starts over: every movie back to its first frame, the root playing from its start.</summary>
		public void Init()
		{
			foreach (Movie m in AllMovies()) m.Reset();
			foreach (var p in m_data.places) { Movie m = SearchMovie(p.Key); m.x = p.Value[0]; m.y = p.Value[1]; }
			m_root.m_playing = true;
			m_root.m_pending = s_endVanish;
			m_root.m_playedFrames = 0;
		}

		internal void CancelRootStart(Movie by)
		{
			if (by != m_root && m_root.m_label == null && m_root.m_pending != null) m_root.m_pending = null;
		}

		/// <summary>
		/// The events a label raises when it has played: intros raise "end"; outros and one-shot effects
		/// raise "end" and "vanish"; any other label is a state that holds (visible, on, normal, digits...).
		/// </summary>
		internal static string[] EventsOf(string label)
		{
			if (string.IsNullOrEmpty(label)) return null;
			if (label == "out" || label == "start" || label == "miss" || label == "release_effect" ||
				label.StartsWith("digit_hit_") || label.StartsWith("bal_") || IsNumbered(label, "out") || IsNumbered(label, "start"))
				return s_endVanish;
			if (label == "in" || IsNumbered(label, "in") || label == "play" || label == "back" ||
				label == "first_face" || label == "exp_up" || label == "master" || label == "lv_up" ||
				IsNumbered(label, "status_up") || label.EndsWith("_start") || label.EndsWith("_front_light"))
				return s_end;
			return null;
		}

		static bool IsNumbered(string label, string head)
		{
			if (label.Length <= head.Length || !label.StartsWith(head)) return false;
			for (int i = head.Length; i < label.Length; i++)
				if (!char.IsDigit(label[i])) return false;
			return true;
		}

		public void SetPreferredFrameRate(int rate) { m_frameRate = rate; }

		// ---- events ----
		public int AddEventHandler(string eventName, Action<Movie, Button> handler)
		{
			HandlerList<Action<Movie, Button>> list;
			if (!m_events.TryGetValue(eventName, out list)) m_events[eventName] = list = new HandlerList<Action<Movie, Button>>();
			int id = ++m_handlerId;
			list.Add(id, handler);
			return id;
		}

		public int SetEventHandler(string eventName, Action<Movie, Button> handler)
		{
			ClearEventHandler(eventName);
			return AddEventHandler(eventName, handler);
		}

		internal void RemoveEventHandler(string eventName, int id)
		{
			HandlerList<Action<Movie, Button>> list;
			if (m_events.TryGetValue(eventName, out list)) list.Remove(id);
		}

		internal void ClearEventHandler(string eventName)
		{
			m_events.Remove(eventName);
		}

		internal bool HasEventHandler(string eventName)
		{
			HandlerList<Action<Movie, Button>> list;
			return m_events.TryGetValue(eventName, out list) && list.Any;
		}

		internal void DispatchEvent(string eventName, Movie movie, Button button)
		{
			HandlerList<Action<Movie, Button>> list;
			if (m_destroyed || !m_events.TryGetValue(eventName, out list)) return;
			foreach (var h in list.Items()) h(movie, button);
		}

		internal int NextHandlerId() { return ++m_handlerId; }

		// ---- texts ----
		public void SetText(string textName, string text, bool richText = true)
		{
			m_texts[textName] = text;
			var o = owner as LWFObject;
			if (o == null) return;
			// A text is drawn by the system-font renderer the game gives (made on its first use; the text box's
			// size and font come from the missing data: a 24-point line of the UI's width).
			UnityRenderer.ISystemFontRenderer font;
			if (!m_fonts.TryGetValue(textName, out font) && (font = UnityRenderer.ISystemFontRenderer.Create(o.gameObject, textName, string.Empty)) != null) {
				font.Init(1f, 24f, 640f, 0f, UnityRenderer.ISystemFontRenderer.Style.NORMAL, UnityRenderer.ISystemFontRenderer.Align.LEFT,
					UnityRenderer.ISystemFontRenderer.VerticalAlign.TOP, 0f, 0f, 0f, 0f);
				m_fonts[textName] = font;
			}
			if (font != null) {
				font.SetRichText(richText);
				font.SetText(text ?? string.Empty, UnityEngine.Color.white);
			}
			LWFObject.OnTextSet(o, textName, text);
		}

		/// <summary>
		/// A digit of a number movie played (digit_KK at label numD). When it is the highest, the last one set, the
		/// number movie (at label digit_NN, or named digit_hit_NN as the damage numbers) is told to the host.
		/// </summary>
		internal void DigitSet(Movie digit)
		{
			Movie movie = digit.parent;
			string count = movie.m_label != null && movie.m_label.StartsWith("digit_") ? movie.m_label.Substring(6) :
				movie.m_name.StartsWith("digit_hit_") ? movie.m_name.Substring(10) : null;
			int digits, number = 0;
			if (digit.m_name != "digit_" + count || !int.TryParse(count, out digits)) return;
			for (int i = digits; i >= 1; i--) {
				Movie d = movie.m_movies.Find(c => c.m_name == "digit_" + i.ToString("00"));
				number = number * 10 + (d != null && d.m_label != null && d.m_label.Length == 4 ? d.m_label[3] - '0' : 0);
			}
			var o = owner as LWFObject;
			if (o != null) LWFObject.OnNumberSet(o, movie.path, number);
		}

		internal string GetText(string textName)
		{
			string text;
			return m_texts.TryGetValue(textName, out text) ? text : string.Empty;
		}

		// ---- tree ----
		internal List<Movie> AllMovies()
		{
			var list = new List<Movie>();
			Collect(m_root, list);
			return list;
		}

		static void Collect(Movie m, List<Movie> list)
		{
			list.Add(m);
			foreach (Movie c in m.m_movies) Collect(c, list);
		}

		Movie FindMovieByName(string name)
		{
			foreach (Movie m in AllMovies()) if (m.m_name == name) return m;
			return null;
		}

		Movie Child(Movie parent, string name)
		{
			Movie m = parent.m_movies.Find(c => c.m_name == name);
			if (m == null) {
				m = new Movie(this, parent, name);
				parent.m_movies.Add(m);
			}
			return m;
		}

		/// <summary>
		/// The movie of an instance name: "_root", a path from "_root", or a name (found anywhere in the
		/// tree) optionally followed by a path; missing movies are made under the root.
		/// </summary>
		internal Movie SearchMovie(string instanceName)
		{
			if (string.IsNullOrEmpty(instanceName)) return m_root;
			string[] names = instanceName.Split('.');
			Movie m;
			if (names[0] == "_root") m = m_root;
			else m = FindMovieByName(names[0]) ?? Child(m_root, names[0]);
			for (int i = 1; i < names.Length; i++) m = Child(m, names[i]);
			return m;
		}

		internal Button FindButton(string instanceName)
		{
			foreach (Movie m in AllMovies())
				foreach (Button b in m.m_buttons)
					if (b.path == instanceName || b.path.EndsWith("." + instanceName)) return b;
			return null;
		}

		internal Button SearchButton(string instanceName)
		{
			Button b = FindButton(instanceName);
			if (b != null) return b;
			int dot = instanceName.LastIndexOf('.');
			Movie parent = dot < 0 ? m_root : SearchMovie(instanceName.Substring(0, dot));
			b = new Button(this, parent, instanceName.Substring(dot + 1));
			parent.m_buttons.Add(b);
			m_buttonCount++;
			return b;
		}

		internal List<Button> AllButtons()
		{
			var list = new List<Button>();
			foreach (Movie m in AllMovies()) list.AddRange(m.m_buttons);
			return list;
		}

		// ---- input ----
		public void ClearFocus(Button button)
		{
			if (m_focus == button) m_focus = null;
		}

		/// <summary>
		/// Pointer input of one update: hit is the button under the pointer (when moved is set), then the
		/// press and the release. A release on the pressed button clicks it.
		/// </summary>
		internal void Input(bool moved, Button hit, bool press, bool release)
		{
			if (moved && hit != m_hover) {
				Button old = m_hover;
				m_hover = hit;
				if (old != null) Fire(old.onRollOut, old);
				if (hit != null) Fire(hit.onRollOver, hit);
			}
			if (press && m_hover != null) {
				m_focus = m_hover;
				Fire(m_focus.onPress, m_focus);
			}
			if (release && m_focus != null) {
				Button b = m_focus;
				m_focus = null;
				if (b == m_hover) {
					Fire(b.onRelease, b);
					DispatchEvent(b.m_name, b.parent, b);
					DispatchEvent("guid_end", b.parent, b);
				} else {
					Fire(b.onRollOut, b);
				}
			}
		}

		internal void ClearHover() { m_hover = null; }

		static void Fire(HandlerList<Action<Button>> list, Button b)
		{
			foreach (var h in list.Items()) h(b);
		}

		static void Fire(HandlerList<Action<Movie>> list, Movie m)
		{
			foreach (var h in list.Items()) h(m);
		}

		// ---- time ----
		/// <summary>One update: plays labels on by one frame when tick is positive, then runs the handlers.</summary>
		internal void Exec(float tick)
		{
			bool advance = tick > 0f;
			foreach (Movie m in AllMovies()) {
				if (m_destroyed) return;
				if (advance && m.m_playing && m.m_pending != null && ++m.m_playedFrames >= PlayFrames) {
					string[] events = m.m_pending;
					m.m_pending = null;
					foreach (string e in events) DispatchEvent(e, m, null);
				}
				if (advance) Fire(m.onEnterFrame, m);
				Fire(m.onUpdate, m);
				Fire(m.onRender, m);
				foreach (Button b in m.m_buttons.ToArray()) {
					if (advance) Fire(b.onEnterFrame, b);
					Fire(b.onUpdate, b);
					Fire(b.onRender, b);
				}
			}
		}

		internal void Destroy()
		{
			if (m_destroyed) return;
			foreach (Movie m in AllMovies()) {
				Fire(m.onUnload, m);
				foreach (Button b in m.m_buttons) Fire(b.onUnload, b);
			}
			foreach (var font in m_fonts.Values) font.Destruct();
			m_fonts.Clear();
			m_destroyed = true;
		}
	}
}
