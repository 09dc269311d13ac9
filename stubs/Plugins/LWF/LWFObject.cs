// Stand-in for LWFObject of the LWF library (the MonoBehaviour that loads one LWF and plays it on its
// GameObject), in the form of this project's customised copy: virtual Load/Activate/Update/OnDisable,
// UpdateLWF without arguments, handler-id callbacks on the Add*Handler methods.
// For the host: Touch(button) clicks an LWF button through the real input path (Aim only aims the touch), and
// textSet and numberSet report every text and number movie the screens set.
using System;
using System.Collections.Generic;
using UnityEngine;
using LWF;
using LWF.UnityRenderer;

public class LWFObject : MonoBehaviour
{
	[NonSerialized] public LWF.LWF lwf;
	[NonSerialized] public Factory factory;
	[NonSerialized] public bool callUpdate;
	public string lwfName;

	/// <summary>Raised on every text set on a loaded LWF: (object, text name, text).</summary>
	public static event Action<LWFObject, string, string> textSet;
	/// <summary>Raised on every number movie set on a loaded LWF (digit_NN, its digits numD from the lowest): (object, movie, number).</summary>
	public static event Action<LWFObject, string, int> numberSet;

	List<Action<LWFObject>> m_loadCallbacks = new List<Action<LWFObject>>();
	Action<LWFObject> m_destroyCallback;
	int m_loadOrder;

	static List<LWFObject> s_loaded = new List<LWFObject>();
	static int s_loadCount;

	class TouchState
	{
		public LWFObject target;
		public LWF.Button button;
		public int updates;
		public bool pressed;
	}
	static TouchState s_touch;

	internal static void OnTextSet(LWFObject o, string textName, string text)
	{
		if (textSet != null) textSet(o, textName, text);
	}

	internal static void OnNumberSet(LWFObject o, string movie, int number)
	{
		if (numberSet != null) numberSet(o, movie, number);
	}

	public virtual bool Load(string path, string texturePrefix = "", string fontPrefix = "",
		float zOffset = 0, float zRate = 1, int renderQueueOffset = 0,
		Camera camera = null, bool autoUpdate = true,
		bool useAdditionalColor = false,
		Func<Data, bool> lwfDataCallback = null,
		Action<LWFObject> lwfLoadCallback = null,
		Action<LWFObject> lwfDestroyCallback = null,
		Func<string, byte[]> lwfDataLoader = null,
		Func<string, Texture2D> textureLoader = null,
		Action<Texture2D> textureUnloader = null)
	{
		DestroyLWF();
		// The data of path is missing art: an empty movie for any path, with the places of named movies that
		// Resources/<path>.json gives, if any (instance path from _root -> [x, y]).
		var data = new Data();
		var places = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		if (places != null) data.places = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, float[]>>(places.text);
		if (lwfDataCallback != null && !lwfDataCallback(data)) return false;

		lwf = new LWF.LWF(this, data);
		factory = new Factory();
		factory.camera = camera;
		factory.zOffset = zOffset;
		factory.zRate = zRate;
		callUpdate = autoUpdate;
		m_destroyCallback = lwfDestroyCallback;
		m_loadOrder = ++s_loadCount;
		if (!s_loaded.Contains(this)) s_loaded.Add(this);

		if (lwfLoadCallback != null) lwfLoadCallback(this);
		var callbacks = m_loadCallbacks.ToArray();
		m_loadCallbacks.Clear();
		foreach (var cb in callbacks) cb(this);
		return true;
	}

	/// <summary>Runs callback at once when loaded, else right after the load.</summary>
	public void AddLoadCallback(Action<LWFObject> callback)
	{
		if (lwf != null) callback(this);
		else m_loadCallbacks.Add(callback);
	}

	public void Init()
	{
		if (lwf != null) lwf.Init();
	}

	public virtual void Activate()
	{
		gameObject.SetActive(true);
	}

	public virtual void Update()
	{
		if (callUpdate && lwf != null) UpdateLWF(Time.deltaTime);
	}

	public virtual void OnDisable()
	{
		EndTouch();
	}

	public virtual void OnDestroy()
	{
		EndTouch();
		DestroyLWF();
		s_loaded.Remove(this);
	}

	void DestroyLWF()
	{
		if (lwf == null) return;
		var old = lwf;
		old.Destroy();
		if (m_destroyCallback != null) m_destroyCallback(this);
		m_destroyCallback = null;
		if (lwf == old) lwf = null;
	}

	/// <summary>
	/// One update of the LWF: pointer at (pointX, pointY) in LWF coordinates (int.MinValue: no pointer),
	/// press/release of this frame, then tick seconds of play.
	/// </summary>
	public void UpdateLWF(float tick = 0f, int pointX = int.MinValue, int pointY = int.MinValue, bool press = false, bool release = false)
	{
		if (lwf == null) return;
		bool moved = pointX != int.MinValue;
		TouchState touch = (s_touch != null && s_touch.target == this) ? s_touch : null;
		LWF.Button hit = null;
		if (touch != null) {
			// The host's touch lands on its button whatever the point.
			hit = touch.button;
			moved = moved || press;
		}
		lwf.Input(moved, hit, press, release);
		if (touch != null) touch.pressed |= press;
		if (touch != null && s_touch == touch && (release || (touch.pressed ? pointX == int.MinValue && !press : ++touch.updates > 10))) {
			// Clicked, the finger lifted with no release reaching the LWF, or the press never reached it (control locked, out of view...).
			s_touch = null;
			lwf.ClearHover();
		}
		if (lwf != null) lwf.Exec(tick);
	}

	void EndTouch()
	{
		if (s_touch == null || s_touch.target != this) return;
		s_touch = null;
		if (lwf != null) lwf.ClearHover();
	}

	/// <summary>
	/// Clicks the LWF button buttonInstanceName (its instance name, or a path ending with it) as a user
	/// would: aims at it (Aim), presses the pointer on the next frame and releases it on the frame after
	/// (EngineHost.Press/Release), so its press/release handlers run through Update -> UpdateLWF. False when
	/// no such button exists. Run at least two frames before the next Touch. dragTo: the finger moves there
	/// (screen point) on the frame after the press and is lifted on the next (a slider's handle dragged).
	/// </summary>
	public static bool Touch(string buttonInstanceName, GameObject within = null, Vector2? dragTo = null, int nth = 0)
	{
		Vector2? pos = Aim(buttonInstanceName, within, nth);
		if (pos == null) return false;
		EngineHost.Press(pos.Value);
		if (dragTo != null) EngineHost.Press(dragTo.Value);
		EngineHost.Release();
		return true;
	}

	/// <summary>
	/// Aims the next touch at the LWF button buttonInstanceName: finds the active, loaded LWFObject that
	/// handles such a button (front-most: smallest world z, then the newest; nth > 0: the nth of them in the
	/// order they were made) and makes that object's hit test land on the button until the release (or for
	/// 10 updates if no press comes). A button that only raises an event (an event handler of that name)
	/// counts too. within: only the LWFObjects on that object or below it (one row of a list whose rows have
	/// the same buttons). Returns the screen point where a finger on the button would be (the caller presses
	/// and releases), or null when no such button exists.
	/// </summary>
	public static Vector2? Aim(string buttonInstanceName, GameObject within = null, int nth = 0)
	{
		LWFObject best = null;
		var found = new List<LWFObject>();
		foreach (LWFObject o in s_loaded.ToArray()) {
			if (o == null || o.lwf == null || !o.enabled || !o.gameObject.activeInHierarchy) continue;
			if (within != null && !o.transform.IsChildOf(within.transform)) continue;
			LWF.Button b = o.lwf.FindButton(buttonInstanceName);
			if (b == null || !b.hasHandler) b = null;
			if (b == null && !o.lwf.HasEventHandler(buttonInstanceName)) continue;
			found.Add(o);
			if (best != null) {
				float z = o.transform.position.z, bz = best.transform.position.z;
				if (z > bz || (z == bz && o.m_loadOrder < best.m_loadOrder)) continue;
			}
			best = o;
		}
		if (nth > 0) {
			found.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
			best = nth <= found.Count ? found[nth - 1] : null;
		}
		if (best == null) return null;
		LWF.Button bestButton = best.lwf.SearchButton(buttonInstanceName);

		if (s_touch != null) s_touch.target.EndTouch();
		s_touch = new TouchState { target = best, button = bestButton };
		Vector2 pos = Vector2.zero;
		// the centre of the stage (LWF y points down), where a finger on the button would be
		LWF.Movie root = best.lwf.rootMovie;
		Vector3 at = best.transform.TransformPoint(new Vector3(root.x + best.lwf.width * 0.5f, -(root.y + best.lwf.height * 0.5f), 0f));
		if (best.factory != null && best.factory.camera != null) pos = best.factory.camera.WorldToScreenPoint(at);
		return pos;
	}

	// ---- texts ----
	public void SetText(string textName, string text)
	{
		AddLoadCallback(o => lwf.SetText(textName, text, true));
	}

	public string GetText(string textName)
	{
		return lwf != null ? lwf.GetText(textName) : string.Empty;
	}

	// ---- movies ----
	public void AddMovieLoadHandler(string instanceName, Action<Movie> handler)
	{
		AddLoadCallback(o => handler(lwf.SearchMovie(instanceName)));
	}

	public void GotoAndPlayMovie(string instanceName, string label, bool immortal = true)
	{
		AddMovieLoadHandler(instanceName, m => m.GotoAndPlay(label));
	}

	public void GotoAndPlayMovie(string instanceName, int frame, bool immortal = true)
	{
		AddMovieLoadHandler(instanceName, m => m.GotoAndPlay(frame));
	}

	public void Move(float x, float y)
	{
		AddLoadCallback(o => lwf.rootMovie.Move(x, y));
	}

	public void MoveTo(float x, float y)
	{
		AddLoadCallback(o => { lwf.rootMovie.x = x; lwf.rootMovie.y = y; });
	}

	public void MoveMovie(string instanceName, float x, float y)
	{
		AddMovieLoadHandler(instanceName, m => m.Move(x, y));
	}

	public void MoveToMovie(string instanceName, float x, float y)
	{
		AddMovieLoadHandler(instanceName, m => { m.x = x; m.y = y; });
	}

	public void ScaleToMovie(string instanceName, float x, float y)
	{
		AddMovieLoadHandler(instanceName, m => { m.scaleX = x; m.scaleY = y; });
	}

	public void SetAlpha(float alpha)
	{
		AddLoadCallback(o => lwf.rootMovie.SetAlpha(alpha));
	}

	public void SetAlphaMovie(string instanceName, float alpha)
	{
		AddMovieLoadHandler(instanceName, m => m.SetAlpha(alpha));
	}

	public void SetColorTransform(ColorTransform colorTransform)
	{
		AddLoadCallback(o => lwf.rootMovie.SetColorTransform(colorTransform));
	}

	public void SetColorTransformMovie(string instanceName, ColorTransform colorTransform)
	{
		AddMovieLoadHandler(instanceName, m => m.SetColorTransform(colorTransform));
	}

	// ---- handlers ----
	/// <summary>Handler of the event eventName raised by the movies; handlerId gets its id.</summary>
	public void AddEventHandler(string eventName, Action<Movie, LWF.Button> handler, Action<int> handlerId = null)
	{
		AddLoadCallback(o => {
			int id = lwf.AddEventHandler(eventName, handler);
			if (handlerId != null) handlerId(id);
		});
	}

	public void SetEventHandler(string eventName, Action<Movie, LWF.Button> handler)
	{
		AddLoadCallback(o => lwf.SetEventHandler(eventName, handler));
	}

	public void RemoveEventHandler(string eventName, int id)
	{
		AddLoadCallback(o => lwf.RemoveEventHandler(eventName, id));
	}

	public void ClearEventHandler(string eventName)
	{
		AddLoadCallback(o => lwf.ClearEventHandler(eventName));
	}

	/// <summary>
	/// Handlers of the movie instanceName: load and postLoad run at once (the movie is there when the
	/// LWF is), unload when the LWF goes, enterFrame on each frame played, update and render on each update.
	/// </summary>
	public void AddMovieEventHandler(string instanceName,
		Action<Movie> load = null, Action<Movie> postLoad = null, Action<Movie> unload = null,
		Action<Movie> enterFrame = null, Action<Movie> update = null, Action<Movie> render = null,
		Action<int> handlerId = null)
	{
		AddMovieLoadHandler(instanceName, m => {
			int id = lwf.NextHandlerId();
			m.onLoad.Add(id, load);
			m.onPostLoad.Add(id, postLoad);
			m.onUnload.Add(id, unload);
			m.onEnterFrame.Add(id, enterFrame);
			m.onUpdate.Add(id, update);
			m.onRender.Add(id, render);
			if (handlerId != null) handlerId(id);
			if (load != null) load(m);
			if (postLoad != null) postLoad(m);
		});
	}

	public void SetMovieEventHandler(string instanceName,
		Action<Movie> load = null, Action<Movie> postLoad = null, Action<Movie> unload = null,
		Action<Movie> enterFrame = null, Action<Movie> update = null, Action<Movie> render = null,
		Action<int> handlerId = null)
	{
		ClearMovieEventHandler(instanceName);
		AddMovieEventHandler(instanceName, load, postLoad, unload, enterFrame, update, render, handlerId);
	}

	public void RemoveMovieEventHandler(string instanceName, int id)
	{
		AddMovieLoadHandler(instanceName, m => {
			m.onLoad.Remove(id); m.onPostLoad.Remove(id); m.onUnload.Remove(id);
			m.onEnterFrame.Remove(id); m.onUpdate.Remove(id); m.onRender.Remove(id);
		});
	}

	public void ClearMovieEventHandler(string instanceName)
	{
		AddMovieLoadHandler(instanceName, m => {
			m.onLoad.Clear(); m.onPostLoad.Clear(); m.onUnload.Clear();
			m.onEnterFrame.Clear(); m.onUpdate.Clear(); m.onRender.Clear();
		});
	}

	/// <summary>
	/// Handlers of the button instanceName: load runs at once, press/release/rollOver/rollOut on the
	/// pointer (see Touch), enterFrame/update/render with the movies.
	/// </summary>
	public void AddButtonEventHandler(string instanceName,
		Action<LWF.Button> load = null, Action<LWF.Button> unload = null, Action<LWF.Button> enterFrame = null,
		Action<LWF.Button> update = null, Action<LWF.Button> render = null, Action<LWF.Button> press = null,
		Action<LWF.Button> release = null, Action<LWF.Button> rollOver = null, Action<LWF.Button> rollOut = null,
		Action<LWF.Button, int> keyPress = null, Action<int> handlerId = null)
	{
		AddLoadCallback(o => {
			LWF.Button b = lwf.SearchButton(instanceName);
			int id = lwf.NextHandlerId();
			b.onLoad.Add(id, load);
			b.onUnload.Add(id, unload);
			b.onEnterFrame.Add(id, enterFrame);
			b.onUpdate.Add(id, update);
			b.onRender.Add(id, render);
			b.onPress.Add(id, press);
			b.onRelease.Add(id, release);
			b.onRollOver.Add(id, rollOver);
			b.onRollOut.Add(id, rollOut);
			b.onKeyPress.Add(id, keyPress);
			if (handlerId != null) handlerId(id);
			if (load != null) load(b);
		});
	}
}
