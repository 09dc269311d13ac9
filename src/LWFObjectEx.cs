/*
 * Extends the LWF Unity component with shared button-press tracking, mouse input routing, sound
 * playback on labelled events, and helpers that drive digit, rank and page-marker movies. Static
 * fields hold at most one pressed button and its owning component across all instances:
 * OnButtonPress sets them, and roll-out, release, disabling, losing control or prohibition clear
 * them through ClearPressButton, which also clears focus on the owner's lwf. Each Update reads
 * Fire1, converts the mouse position into this object's local space with y negated and passes it
 * to UpdateLWF, sending int.MinValue when there is no point. The Load overloads force ZRate, a
 * camera, a 30 fps preferred rate and sound handlers, while the helpers hand their work as
 * closures to AddLoadCallback or AddMovieLoadHandler.
 */
using UnityEngine;
using System;
using LWF;
using LWF.UnityRenderer;

[AddComponentMenu("LWF/LWFObjectEx")]
public class LWFObjectEx : LWFObject {
	/// <summary>
	/// Passed to the base Load in place of any zRate argument, so a caller's zRate value has no
	/// effect.
	/// </summary>
	public const float ZRate = 0.01f;

	/// <summary>
	/// Strings in lwf.data.strings that start with this prefix get a sound event handler; the
	/// prefix is removed before the label reaches the handler.
	/// </summary>
	private const string EventPrefixSound = "_sound_";

	/// <summary>
	/// Static, so the recorded press is shared by every LWFObjectEx instance rather than kept per
	/// object.
	/// </summary>
	protected static Button s_pressButton = null;
	protected static LWFObjectEx s_pressButtonOwner = null;

	/// <summary>
	/// While true, OnButtonPress returns early, and setting it to true also drops any press already
	/// recorded.
	/// </summary>
	private static bool s_prohibitButton = false;
	public static bool IsPressAnyButton() {
		return (s_pressButtonOwner != null && s_pressButton != null);
	}
	public static bool IsPressButton( Button btn ) {
		return (s_pressButton == btn);
	}
	public static void ClearPressButton() {
		// Unity's object truth test is also false for a destroyed owner, so ClearFocus is skipped
		// in that case while the fields are still reset.
		if ( s_pressButtonOwner ) {
			s_pressButtonOwner.lwf.ClearFocus( s_pressButton );
		}

		s_pressButton = null;
		s_pressButtonOwner = null;
	}
	public static void ClearPressButtonForScroll() {
		if ( s_pressButtonOwner ) {
			// Feeds the owner one more update at point (-1, -1) with no press or release before
			// the press is cleared.
			s_pressButtonOwner.UpdateLWF( Time.deltaTime, -1, -1, false, false );
		}
		ClearPressButton();
	}
	public static LWFObjectEx GetButtonOwner() {
		return s_pressButtonOwner;
	}
	public static bool prohibitButton {
		get { return s_prohibitButton; }
		set {
			s_prohibitButton = value;
			if ( s_prohibitButton == true ) {
				ClearPressButton();
			}
		}
	}
	
	public override void OnDisable() {
		base.OnDisable();
		// Clears the shared press when the owning component is disabled so the static fields do
		// not keep pointing at it.
		if ( s_pressButtonOwner == this ) {
			ClearPressButton();
		}
	}

	public override void Update() {
		if ( callUpdate == false ) return;
		if ( lwf == null ) return;


		// int.MinValue marks "no pointer this frame"; it is replaced only while Fire1 is held, a
		// camera exists and the point passes the view check.
		int x = int.MinValue;
		int y = int.MinValue;
		bool mPressed = false;
		bool mReleased = false;
		if ( lwf.interactive && hasControl ) {
			bool mDown = Input.GetButton("Fire1");
			mPressed = Input.GetButtonDown("Fire1");
			mReleased = Input.GetButtonUp("Fire1");

			// The camera is fetched again whenever it is missing or its object is inactive in the
			// hierarchy.
			if ( factory.camera == null || !factory.camera.gameObject.activeInHierarchy ) {
				factory.camera = GetCamera();
			}
			if ( mDown && factory.camera != null ) {
				var v = (Vector3)InputEvent.mousePosition;
				var p = factory.camera.ScreenToWorldPoint(v);

				// With interactiveInView on, a world point outside the camera's view is dropped
				// together with this frame's press and release flags.
				if ( m_interactiveInView == false || viewArea.Contains( p ) ) {
					Matrix4x4 matrix = gameObject.transform.worldToLocalMatrix;
					var cache = matrix.MultiplyPoint( p );
					x = (int)cache.x;
					// Each coordinate is truncated toward zero and y is then negated, e.g. local
					// (12.7, 30.2) gives x = 12, y = -30.
					y = -(int)cache.y;
				} else {
					mPressed  = false;
					mReleased = false;
					x = y = int.MinValue;
				}
			}
		}
		// An owner that has lost control drops its press even when no input was read this frame.
		if ( s_pressButtonOwner == this && hasControl == false ) {
			ClearPressButton();
		}
		UpdateLWF( Time.deltaTime, x, y, mPressed, mReleased );
	}

	/// <summary>
	/// In the editor, outlines viewArea when the object is selected, only while interactiveInView
	/// is on.
	/// </summary>
	void OnDrawGizmosSelected() {
		if ( m_interactiveInView ) {
			var rect     = viewArea;
			var tl       = new Vector3( rect.xMin, rect.yMax );
			var tr       = new Vector3( rect.xMin, rect.yMin );
			var br       = new Vector3( rect.xMax, rect.yMin );
			var bl       = new Vector3( rect.xMax, rect.yMax );
			Gizmos.color = new Color( 1f, 0f, 0.5f, 1f );
			Gizmos.DrawLine( tl, tr );
			Gizmos.DrawLine( tr, br );
			Gizmos.DrawLine( br, bl );
			Gizmos.DrawLine( bl, tl );
		}
	}

	public override bool Load(string path, string texturePrefix="", string fontPrefix="",
						   float zOffset=0, float zRate=1, int renderQueueOffset=0,
						   Camera camera=null, bool autoUpdate=true,
						   bool useAdditionalColor=false,
						   Func<Data, bool> lwfDataCallback=null,
						   Action<LWFObject> lwfLoadCallback=null,
						   Action<LWFObject> lwfDestroyCallback=null,
						   Func<string, byte[]> lwfDataLoader=null,
						   Func<string, Texture2D> textureLoader=null,
						   Action<Texture2D> textureUnloader=null) {
		// The caller's zRate is replaced by ZRate, and a null camera falls back to GetCamera.
		bool result = base.Load( path, texturePrefix, fontPrefix, zOffset, ZRate, renderQueueOffset, camera ?? GetCamera(), autoUpdate, useAdditionalColor, lwfDataCallback, lwfLoadCallback, lwfDestroyCallback, lwfDataLoader, textureLoader, textureUnloader );

		if ( result == true ) {
			// The frame rate is always set to 30.
			lwf.SetPreferredFrameRate( 30 );
			// Sound is enabled on every successful load, so enableSound must be set after Load to
			// keep it off.
			m_enableSound = true;

			// SEのイベントハンドラを追加
			AddSoundEventHandler(
				(LWF.Movie movie, LWF.Button button, string label) => {
					OnPlaySound( movie, button, label );
				} );
		}

		return result;
	}
	/// <summary>
	/// Forwards to the main Load with empty texture and font prefixes and the loader's data,
	/// texture and unload callbacks.
	/// </summary>
	public bool Load(string path, ILWFLoader loader, float zOffset=0, int renderQueueOffset=0,
						   Camera camera=null, bool autoUpdate=true,
						   bool useAdditionalColor=false,
						   Func<Data, bool> lwfDataCallback=null,
						   Action<LWFObject> lwfLoadCallback=null,
						   Action<LWFObject> lwfDestroyCallback=null) {
		return Load(path, string.Empty, string.Empty,
				    zOffset, ZRate, renderQueueOffset,
					camera ?? GetCamera(), autoUpdate,
					useAdditionalColor,
					lwfDataCallback,
					lwfLoadCallback,
					lwfDestroyCallback,
					loader.LwfDataLoader,
					loader.TextureLoader,
					loader.TextureUnloader);
	}
	public bool Load(string path, bool useAdditionalColor = false) {
		// Camera is passed as null, so the main Load picks GetCamera.
		return Load(path, string.Empty, string.Empty, 0f, ZRate, 0, null, true, useAdditionalColor);
	}

	//読み込んでいるかどうか
	public bool isLoaded {
		get { return ( lwf != null ); }
	}

	/// <summary>
	/// The UI camera singleton; it is the default for Load and the reference camera that
	/// OnButtonPress compares against.
	/// </summary>
	protected virtual Camera GetCamera() {
		return UICamera.instance.camera;
	}

	/// <summary>
	/// Returns Camera.main when it renders this object's layer, otherwise the first camera in
	/// Camera.allCameras whose cullingMask has the layer bit (layer 5 gives bit 32), and falls back
	/// to Camera.main, which may be null, when none matches.
	/// </summary>
	protected virtual Camera GetSelfCamera() {
		int layer = 1 << gameObject.layer;
		var camera = Camera.main;
		if ( camera == null || ( camera.cullingMask & layer ) == 0 ) {
			foreach ( var c in Camera.allCameras ) {
				if ( c == null ) continue;
				if ( ( c.cullingMask & layer ) != 0 ) {
					return c;
				}
			}
		}
		return camera;
	}

	/// <summary>
	/// Registers OnButtonPress, a release handler and OnButtonRollOut for the named instance; the
	/// release handler always ends by clearing the press through OnButtonRollOut.
	/// </summary>
	public void AddButtonReleaseHandler(string instanceName, Action callback) {
		AddButtonEventHandler(instanceName, null, null, null, null, null,
			new Action<Button>(this.OnButtonPress),
			new Action<Button>((btn) => {
			    // The callback fires only if the released button is the one recorded as pressed
			    // and control is still held.
			    if ( s_pressButton == btn && hasControl ) {
					callback();
				}
				OnButtonRollOut(btn);
			}),
			null,
			new Action<Button>(this.OnButtonRollOut), // rollOutでボタンを返却
			null, null);
	}

	public void OnButtonPress(Button btn) {
		if ( s_prohibitButton == true || hasControl == false ) {
			return;
		}
		if ( s_pressButtonOwner != null ) {
			// A press already held by an owner with a smaller z blocks this one, e.g. owner z = -1
			// and this z = 0; equal z lets the new press replace it.
			if ( s_pressButtonOwner.transform.position.z < this.transform.position.z ) {
				Debug.Log( "ignore button press. name:"+this.name );
				return;
			}
		}
		Camera camera = GetSelfCamera();
		// For an object seen by another camera, the mouse is mapped to world space by the UI
		// camera and then to that camera's viewport, and a press outside 0 to 1 on either axis is
		// rejected.
		if ( camera != GetCamera() ) {
			var screen = UICamera.instance.ScreenToWorldPoint( (Vector3)InputEvent.mousePosition );
			var point  = camera.WorldToViewportPoint( screen );
			if ( point.x < 0f || 1f < point.x || point.y < 0f || 1f < point.y ) {
				Debug.Log( "camera out button press. name:"+this.name );
				return;
			}
		}

		s_pressButton      = btn;
		s_pressButtonOwner = this;
	}
	public void OnButtonRollOut(Button btn) {
		// Buttons are matched by instanceId rather than by reference.
		if ( s_pressButton != null && s_pressButton.instanceId == btn.instanceId ) {
			ClearPressButton();
		}
	}

	public void AddSoundEventHandler( Action<LWF.Movie, LWF.Button, string> eventHandler) {
		// Once loaded, every string in the data starting with the prefix gets a handler, e.g.
		// "_sound_click" calls eventHandler with "click".
		AddLoadCallback((o)=>{
			// 全てのラベルを駆け回ってイベント呼び出しの為のラベルを探麿。
			foreach ( string name in lwf.data.strings ) {
				if ( name.StartsWith(EventPrefixSound) ) {
					// Copied into a local so each closure keeps its own event name.
					string eventName = name;
					lwf.AddEventHandler(
						eventName,
						(LWF.Movie movie, LWF.Button button) => {
							eventHandler( movie, button, eventName.Substring( EventPrefixSound.Length ) );
						}
					);
				}
			}
		});
	}

	// 協定発動音再生用リスナー登録
	public void SetSoundEventHandler(Action<LWF.Movie, LWF.Button, string> eventHandler) {
		// Same scan as AddSoundEventHandler, but registers through lwf.SetEventHandler instead of
		// AddEventHandler.
		AddLoadCallback((o) => {
			// 全てのラベルを駆け回ってイベント呼び出しの為のラベルを探麿。
			foreach (string name in lwf.data.strings) {
				if (name.StartsWith(EventPrefixSound)) {
					string eventName = name;
					lwf.SetEventHandler(
						eventName,
						(LWF.Movie movie, LWF.Button button) => {
							eventHandler(movie, button, eventName.Substring(EventPrefixSound.Length));
						}
					);
				}
			}
		});
	}

	private void OnPlaySound(LWF.Movie movie, LWF.Button button, string label) {
		// Plays only while sound is enabled; Load turns it on.
		if ( m_enableSound ) {
			SoundManager.Instance.Se.PlayWithName( label, true );
		}
	}
	// Play Event SE flag.
	private bool m_enableSound = false;
	public bool enableSound {
		get { return m_enableSound; }
		set { m_enableSound = value; }
	}
	// InteractiveInView
	private bool m_interactiveInView = false;
	public bool interactiveInView {
		get { return m_interactiveInView; }
		set { m_interactiveInView = value; }
	}

	/// <summary>
	/// World-space rectangle between the camera's viewport corners (0,0) and (1,1), e.g. corners
	/// (-2,-1) and (2,1) give Rect(-2, -1, 4, 2); without a camera it logs a warning and returns an
	/// empty rect.
	/// </summary>
	protected Rect viewArea {
		get {
			if ( factory != null && factory.camera != null ) {
				var min = (Vector2)factory.camera.ViewportToWorldPoint(Vector2.zero);
				var max = (Vector2)factory.camera.ViewportToWorldPoint(Vector2.one);
				return new Rect( min.x, min.y, max.x-min.x, max.y-min.y );
			}
			Debug.LogWarning("LWFObjectEx isnt Loaded.");
			return new Rect(0f,0f,0f,0f);
		}
	}
	/// <summary>
	/// The overload of GameObject#SetActive
	/// </summary>
	/// <description>
	/// It is needed.
	/// </description>
	public override void Activate() {
		base.Activate();
		// Runs one zero-time update with no pointer right after activation.
		UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
	}

	// Owner
	[SerializeField]
	private UIControl m_control = null;
	public UIControl control {
		get { return m_control; }
		set { m_control = value; }
	}
	/// <summary>
	/// 操作を受け付けられるか.
	/// </summary>
	public bool hasControl {
		// True when no UIControl is assigned or it has control, and only while TransitionManager
		// reports no transition.
		get { return ( m_control == null || m_control.hasControl ) && TransitionManager.Inst.isTransition == false; }
	}

	public void SetText(string textName, string text, bool richText) {
		AddLoadCallback((o) =>{
			lwf.SetText(textName, text, richText);
		});
	}

	public void SetNumberMovie(string instanceName, int number, bool hasOption = false) {
		// Negative numbers become 0 before the closure captures the value.
		number = Mathf.Max(0,number);
		AddMovieLoadHandler(instanceName, (movie) => {
			// The digit count picks the "digit_NN" layout label and how many slots are filled.
			var digit = Utility.GetDigit(number);
			movie.GotoAndPlay(string.Format("digit_{0:D2}", digit));
			if ( hasOption ) {
				string rank = null;
				// Ordinal suffix from the exact value: 1 st, 2 nd, 3 rd, 0 none, anything else th
				// (so 11 and 21 both get "num_th").
				switch ( number ) {
					case 0: break;
					case 1: rank = "num_st"; break;
					case 2: rank = "num_nd"; break;
					case 3: rank = "num_rd"; break;
					default: rank = "num_th"; break;
				}
				if ( string.IsNullOrEmpty(rank) == false ) {
					GotoAndPlayMovie( instanceName+".rank", rank );
				}
			}
			// Slots fill from the ones digit up: 305 with three digits sets digit_01 to num5,
			// digit_02 to num0 and digit_03 to num3.
			for (int i = 0; i < digit; i++) {
				GotoAndPlayMovie(string.Format("{0}.digit_{1:D2}", instanceName, i + 1), string.Format("num{0}", number % 10));
				number /= 10;
			}
		});
	}
	public void SetNumberMovie(string instanceName, int number, int max) {
		// Clamped to [0, max] before the closure captures it; no ordinal option here.
		number = Mathf.Clamp(number, 0, max);
		AddMovieLoadHandler(instanceName, (movie) => {
			var digit = Utility.GetDigit(number);
			movie.GotoAndPlay(string.Format("digit_{0:D2}", digit));
			for (int i = 0; i < digit; i++) {
				GotoAndPlayMovie(string.Format("{0}.digit_{1:D2}", instanceName, i + 1), string.Format("num{0}", number % 10));
				number /= 10;
			}
		});
	}
	public void SetDigitNumberMovie(string instanceName, int digit, int number) {
		// Sets one slot to the last decimal digit of number, e.g. digit 2 and number 47 set
		// "name.digit_02" to "num7".
		GotoAndPlayMovie(string.Format("{0}.digit_{1:D2}", instanceName, digit), string.Format("num{0}", number % 10));
	}

	public void SetRankMovie(string instanceName, int rank) {
		string label = "invisible";
		// Ranks 1 to 8 map to rank_f up to rank_ss; any other value shows "invisible".
		switch (rank) {
			case  8: label = "rank_ss"; break;
			case  7: label = "rank_s"; break;
			case  6: label = "rank_a"; break;
			case  5: label = "rank_b"; break;
			case  4: label = "rank_c"; break;
			case  3: label = "rank_d"; break;
			case  2: label = "rank_e"; break;
			case  1: label = "rank_f"; break;
			default: break;
		}
		GotoAndPlayMovie(instanceName, label);
	}

	public void SetPageMarker(string instanceName, int current, int max) {
		// current is clamped to [0, max]; current equal to max leaves every slot inactive because
		// slots only run to index max - 1.
		current = Mathf.Clamp(current, 0, max);
		AddMovieLoadHandler(instanceName, (movie) => {
			if (max == 0) {
				movie.GotoAndPlay("invisible");
			}
			else {
				// For max = 3 and current = 1 the label is "marker_03" and only pos_marker_02 is
				// "active".
				movie.GotoAndPlay(string.Format("marker_{0:D2}", max));
				for (int i = 0; i < max; i++) {
					GotoAndPlayMovie(string.Format("{0}.pos_marker_{1:D2}", instanceName, i + 1), (i == current ? "active" : "inactive"));
				}
			}
		});
	}
}
