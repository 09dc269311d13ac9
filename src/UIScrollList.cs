/*
 * Lays out UIListItem objects along one axis under a generated root transform and scrolls them by
 * touch drag, inertia, edge rebound, optional snapping to items, or timed automatic moves. The
 * scroll position is normalized: 0 shows the start of the content and 1 shows the content moved by
 * m_overExtents, the part longer than the viewable area. Each frame Update runs UpdateInput, which
 * claims or follows a touch, and then UpdateScroll, which steps a Stop/Touch/Decel/Auto state
 * machine and ends in SetScrollPos moving the root. LateUpdate on a list with no parent fits its
 * camera to the visible rectangle, passes the clipped rectangle down to nested lists, and turns
 * items on or off by an enlarged visibility test. Adding, inserting or removing items always goes
 * through RepositionItem, which recomputes positions and extents. A static counter shared by every
 * instance records how many lists are being dragged at the moment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スクロールリスト
/// </summary>
public class UIScrollList : MonoBehaviour, IEnumerable, IEnumerable<UIListItem>
{
	/// <summary>
	/// リストアイテムの揃え方
	/// </summary>
	public enum Alignment
	{
		/// <summary>
		/// Cross-axis placement used by RepositionItem: for vertical orientations TopLeft is the
		/// left edge, for horizontal ones the top edge; BottomRight is the opposite edge and Center
		/// centres the item on its own size.
		/// </summary>
		TopLeft,
		Center,
		BottomRight,
	}

	/// <summary>
	/// リストアイテムの並び方
	/// </summary>
	public enum Orientation
	{
		/// <summary>
		/// Vertical stacks items down from the top edge and Horizontal stacks them rightward from
		/// the left edge; the Inv variants start from the bottom and right edges. The orientation
		/// also picks the axis and sign used for drag deltas and for the root offset in
		/// SetScrollPos.
		/// </summary>
		Vertical,
		Horizontal,
		InvVertical,
		InvHorizontal,
	}

	/// <summary>
	/// スクロール状態
	/// </summary>
	private enum ScrollMode
	{
		/// <summary>
		/// Stop is idle, though it can still snap; Touch follows a finger; Decel coasts on the last
		/// drag velocity and rebounds into [0,1]; Auto tweens linearly toward a target set by
		/// ScrollToItem.
		/// </summary>
		Stop,
		Touch,
		Decel,
		Auto,
	}

	/// <summary>
	/// 有効エリア拡大率
	/// </summary>
	private const float AREA_RATE = 3.0f;

	/// <summary>
	/// 不明なフィンガーIDの定義
	/// </summary>
	private const int kUnknownFingerID = -1;

	/// <summary>
	/// マウスフィンガーIDの定義
	/// </summary>
	private const int kMouseFingerID = 999;

	/// <summary>
	///  コントロール
	/// </summary>
	[SerializeField]
	private UIControl m_control;

	/// <summary>
	///  スクロールに使用するカメラ
	/// </summary>
	[SerializeField]
	private Camera m_camera;

	/// <summary>
	/// スクロールに使用するカメラのTransform
	/// </summary>
	private Transform m_camTrans;

	/// <summary>
	/// スクロールカメラのプレハブ
	/// </summary>
	[SerializeField]
	private GameObject m_scrollCameraPref;

	/// <summary>
	/// スクロールカメラ
	/// </summary>
	[SerializeField]
	private UIScrollCamera m_scrollCamera;

	/// <summary>
	/// タッチ位置から自身の中心に変更するフラグ
	/// </summary>
	public bool isTouchFromSelfCenter = false;

	/// <summary>
	///  スナップするフラグ
	/// </summary>
	public bool adjustScroll = false;

	/// <summary>
	///  リストアイテムの並び方
	/// </summary>
	[SerializeField]
	private Orientation m_orientation;

	/// <summary>
	///  リストアイテムの揃え方
	/// </summary>
	[SerializeField]
	private Alignment m_alignment;

	/// <summary>
	///  可視領域のサイズ
	/// </summary>
	[SerializeField]
	private Vector2 m_viewableArea;

	/// <summary>
	/// スクロールバー
	/// </summary>
	[SerializeField]
	private UIScrollBar m_scrollBar;

	/// <summary>
	/// 範囲制限の再適用処理フラグ
	/// </summary>
	public bool reapScroll = false;

	/// <summary>
	///  リストアイテム間の余白サイズ
	/// </summary>
	public float itemSpace = 0.0f;

	/// <summary>
	///  リストアイテムの深度
	/// </summary>
	[SerializeField]
	private float itemDepth = 0.0f;

	/// <summary>
	///  先頭の余白サイズ
	/// </summary>
	public float spaceAtStart = 0.0f;

	/// <summary>
	///  最後尾の余白サイズ
	/// </summary>
	public float spaceAtEnd = 0.0f;

	/// <summary>
	/// シーン内アイテム
	/// </summary>
	[SerializeField]
	private List<UIListItem> m_sceneItem;

	/// <summary>
	/// タッチによるスクロールを行うかどうか
	/// </summary>
	[SerializeField]
	private bool m_touchScroll = true;

	/// <summary>
	///  スクロール減衰の強さ
	/// </summary>
	[SerializeField]
	private float m_scrollDecel = 0.04f;

	/// <summary>
	///  端に達した際の減衰の強さ
	/// </summary>
	[SerializeField]
	private float m_scrollOverDecel = 0.5f;

	/// <summary>
	///  端に達した際の補正の強さ
	/// </summary>
	[SerializeField]
	private float m_reboundSpeed = 1.0f;

	/// <summary>
	/// スナップの発動する移動量の割合
	/// </summary>
	[SerializeField]
	private float m_adjustThresholdRate = 0.2f;

	/// <summary>
	/// 親スクロールリスト
	/// </summary>
	private UIScrollList m_parentScroll;

	/// <summary>
	/// 子スクロールリスト
	/// </summary>
	private List<UIScrollList> m_childScroll;

	/// <summary>
	///  Transformのキャッシュ
	/// </summary>
	private Transform m_transform;

	/// <summary>
	///  スクロールカウントを増やした
	/// </summary>
	private bool m_addScrollCount = false;

	/// <summary>
	/// 停止時のコールバック
	/// </summary>
	public System.Action m_stopCallback = null;

	/// <summary>
	///  スクロールカウント
	/// </summary>
	private static int s_touchScrollingCount = 0;

	/// <summary>
	///  フィンガーID
	/// </summary>
	private int m_fingerID = kUnknownFingerID;

	/// <summary>
	///  スクロール状態
	/// </summary>
	private ScrollMode m_scrollMode = ScrollMode.Stop;

	/// <summary>
	///  タッチ開始位置
	/// </summary>
	private Vector3 m_beginPosition;

	/// <summary>
	///  タッチ位置
	/// </summary>
	private Vector3 m_touchPosition;

	/// <summary>
	///  １つ前のタッチ位置
	/// </summary>
	private Vector3 m_touchPrevious;

	/// <summary>
	///  スクロール位置
	/// </summary>
	private float m_scrollPos = 0.0f;

	/// <summary>
	///  スクロール位置の差分
	/// </summary>
	private float m_scrollDelta = 0.0f;

	/// <summary>
	/// スナップによる補正
	/// </summary>
	private float m_adjustDelta = 0.0f;

	/// <summary>
	///  スクロール時間
	/// </summary>
	private float m_autoDuration;

	/// <summary>
	///  経過時間
	/// </summary>
	private float m_autoTime;

	/// <summary>
	///  開始位置
	/// </summary>
	private float m_autoStart;

	/// <summary>
	///  終了位置
	/// </summary>
	private float m_autoEnd;

	/// <summary>
	///  リストアイテムのルートTransform
	/// </summary>
	private Transform m_itemRoot;

	/// <summary>
	///  リストアイテム群
	/// </summary>
	private List<UIListItem> m_itemList;

	/// <summary>
	///  リストアイテムのサイズ
	/// </summary>
	private float m_contentExtents = 0.0f;

	/// <summary>
	///  可視エリアと比較したリストアイテムのオーバーサイズ
	/// </summary>
	private float m_overExtents = 0.0f;

	/// <summary>
	/// Non-generic enumeration over the registered items in layout order; the List enumerator is
	/// boxed to satisfy the interface.
	/// </summary>
	IEnumerator IEnumerable.GetEnumerator()
	{
		return (IEnumerator)m_itemList.GetEnumerator();
	}

	/// <summary>
	/// タッチによるスクロールを許可するかどうか
	/// </summary>
	public bool touchScroll
	{
		get
		{
			// With a UIControl assigned, touch scrolling also requires that control's hasControl,
			// so the getter can return false even after the setter stored true.
			if(m_control != null) return m_control.hasControl && m_touchScroll;
			return m_touchScroll;
		}
		set
		{
			m_touchScroll = value;
		}
	}

	/// <summary>
	/// どこかのスクロールでタッチが行われているかの参照プロパティ
	/// </summary>
	public static int touchScrollingCount
	{
		get
		{
			// Counts lists currently in Touch mode across every instance. SetScrollMode increments
			// it on entering Touch and decrements it on leaving, and OnDisable also decrements it.
			return s_touchScrollingCount;
		}
	}


	/// <summary>
	/// どこかのスクロールでタッチが行われているかを確認
	/// </summary>
	/// <returns></returns>
	public static bool IsTouchAnyInstance()
	{
		// True while at least one list in the scene is being dragged.
		return (s_touchScrollingCount > 0);
	}


	/// <summary>
	/// Awake is called once before Start.
	/// </summary>
	private void Awake()
	{
		// Public methods call Awake themselves when m_transform is still null, so this guard stops
		// Unity's later call from creating a second root and new item lists.
		if(unawake==false)
		{
			return;
		}
		// キャッシュ
		m_transform = this.transform;

		// インスタンス作成
		m_itemList = new List<UIListItem>();
		// Holds nested scroll lists found inside added items; CheckTouch and UpdateCamera walk it.
		m_childScroll = new List<UIScrollList>();

		// スクロールカメラ
		if(m_scrollCamera)
		{
			// An assigned scroll camera is sized to the viewable area. Otherwise one is created
			// from the prefab under this transform. With neither, m_camera stays as serialized,
			// and if that is null Update searches for one.
			m_scrollCamera.Init(m_viewableArea.x, m_viewableArea.y);
			m_camera = m_scrollCamera.camera;
			m_camTrans = m_camera.transform;
		}
		else if(m_scrollCameraPref != null)
		{
			m_scrollCamera = UIScrollCamera.Create(m_scrollCameraPref, this.transform, m_viewableArea.x, m_viewableArea.y);
			m_camera = m_scrollCamera.camera;
			m_camTrans = m_camera.transform;
		}

		// アイテム初期化
		InitItem();

		// タッチイベント初期化
		InitTouch();
	}


	/// <summary>
	/// まだ Awake や OnEnable が呼ばれていないかを確認する
	/// </summary>
	/// <value></value>
	bool unawake
	{
		get
		{
			return (m_transform==null);
		}
	}


	/// <summary>
	/// Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
	/// </summary>
	private void Start()
	{
		// カメラを設定する
		if(m_camera)
		{
			m_camTrans = m_camera.transform;	// 注意：位置を変える前のTransformでキャッシュ
			// Parenting the camera to the list lets UpdateCamera place it in world space relative
			// to the list each frame, while only the item root moves during scrolling.
			m_camTrans.parent = m_transform;
		}

		// シーンに存在するアイテムを登録する
		foreach (UIListItem item in m_sceneItem)
		{
			// Scene items are registered in list order and null entries are skipped. Each AddItem
			// runs a full RepositionItem, so n items cause n layouts.
			if(item)
			{
				AddItem(item);
			}
		}

		// スクロールバーの初期化
		if(m_scrollBar != null)
		{
			if(m_camera != null)
			{
				// The scroll bar is anchored to the camera's local position when a camera exists,
				// otherwise to the list's own.
				m_scrollBar.Init( m_camTrans.localPosition, m_viewableArea );
			}
			else
			{
				m_scrollBar.Init( m_transform.localPosition, m_viewableArea );
			}
			m_scrollBar.gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// This function is called when the behaviour becomes disabled or inactive.
	/// </summary>
	private void OnDisable()
	{
		// Releases this list's share of the shared drag counter if it is disabled mid-drag, so
		// IsTouchAnyInstance does not stay true.
		if(m_addScrollCount)
		{
			s_touchScrollingCount--;
			m_addScrollCount = false;
		}
	}


	/// <summary>
	/// カメラが外れたなど、カメラを取り直す必要があるか 
	/// </summary>
	/// <returns></returns>
	private void Update()
	{
		// Input handling needs a camera to convert screen points, so without one the frame only
		// searches for a camera that renders this object's layer.
		if(m_camera==null)
		{
			// アクティブなカメラの参照
			m_camera = FindCamera();
			return;
		}
		////////////////////////////////

		UpdateInput();
		// Runs after UpdateInput, so a drag delta or release handled this frame is acted on by the
		// state machine in the same frame.
		UpdateScroll();
	}

	/// <summary>
	/// LateUpdate is called every frame, if the Behaviour is enabled.
	/// </summary>
	private void LateUpdate()
	{
		// 自身のカメラだけ動かす
		if (m_parentScroll == null)
		{
			// 定義した表示範囲
			Rect maskArea = new Rect(UIScreen.width * -0.5f, UIScreen.height * -0.5f, UIScreen.width, UIScreen.height);
			// Only a list with no parent fits cameras itself, clipping to the full screen centred
			// on the origin; nested lists get their clipped rectangles through this call's
			// recursion.
			UpdateCamera(maskArea);
		}

		////////////////////////////////

		float x = 1.0f;
		float y = 1.0f;
		if (m_orientation == Orientation.Vertical || m_orientation == Orientation.InvVertical)
		{
			x = AREA_RATE;
		}
		else
		{
			y = AREA_RATE;
		}

		// 処理拡大した可視エリア取得
		Rect rect = new Rect((m_transform.position.x - m_viewableArea.x * 0.5f), (m_transform.position.y - m_viewableArea.y * 0.5f), (m_viewableArea.x * x), (m_viewableArea.y * y));
		// 内外の表示判定
		foreach (UIListItem item in m_itemList)
		{
			// An item whose viewRect intersects the rectangle is activated, and any other item is
			// deactivated; SetActive is only called when the state actually changes.
			bool visible = Utility.Intersect(rect, item.viewRect);
			if (visible != item.gameObject.activeSelf)
			{
				// Before the state flips, every non-null transition on the item is set to skip.
				if (item.transitionList != null)
				{
					foreach (UITransition tr in item.transitionList)
					{
						if(tr != null) tr.skip = true;
					}
				}
				item.gameObject.SetActive(visible);
			}
		}
	}

	/// <summary>
	/// スクロールオブジェクトを可視化
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		// Draws the viewable area in the editor as a world-space quad, with the half-extents
		// scaled by lossyScale and rotated through TransformDirection.
		Transform t = base.transform;
		Vector3 p00 = t.position - t.TransformDirection(Vector3.right * m_viewableArea.x * 0.5f * t.lossyScale.x) + t.TransformDirection(Vector3.up * m_viewableArea.y * 0.5f * t.lossyScale.y);
		Vector3 p01 = t.position - t.TransformDirection(Vector3.right * m_viewableArea.x * 0.5f * t.lossyScale.x) - t.TransformDirection(Vector3.up * m_viewableArea.y * 0.5f * t.lossyScale.y);
		Vector3 p10 = t.position + t.TransformDirection(Vector3.right * m_viewableArea.x * 0.5f * t.lossyScale.x) - t.TransformDirection(Vector3.up * m_viewableArea.y * 0.5f * t.lossyScale.y);
		Vector3 p11 = t.position + t.TransformDirection(Vector3.right * m_viewableArea.x * 0.5f * t.lossyScale.x) + t.TransformDirection(Vector3.up * m_viewableArea.y * 0.5f * t.lossyScale.y);
		Gizmos.color = new Color(1.0f, 0.0f, 0.5f, 1.0f);
		Gizmos.DrawLine(p00, p01);
		Gizmos.DrawLine(p01, p10);
		Gizmos.DrawLine(p10, p11);
		Gizmos.DrawLine(p11, p00);
	}

	/// <summary>
	/// タッチの初期化
	/// </summary>
	private void InitTouch()
	{
		// kUnknownFingerID marks that no touch is bound to this list.
		m_fingerID = kUnknownFingerID;
	}

	/// <summary>
	/// タッチ検知
	/// </summary>
	private void UpdateInput()
	{
		// スクロール中
		if (m_fingerID != kUnknownFingerID)
		{
			// A tracked drag is cancelled unless the mouse finger ID is still pressed, and Dragged
			// gets that point converted to world space through this list's camera.
			bool cancel = true;

			// touch
			if (m_fingerID == kMouseFingerID && InputEvent.IsTouch)
			{
				Dragged(m_camera.ScreenToWorldPoint(InputEvent.mousePosition));
				cancel = false;
			}

			// マルチタッチしたらスクロール終了
			cancel = cancel || (Input.touchCount > 1);

			// The drag also ends on multi-touch or when touchScroll turns false, for example while
			// yMoveFocus runs or when the UIControl loses control. DragEnded then switches to
			// Decel.
			if (cancel || !touchScroll)
			{
				m_fingerID = kUnknownFingerID;
				DragEnded();
			}
		}

		// 自身のスクロールで判定
		if (m_parentScroll == null)
		{
			// Only lists with no parent poll for new presses. Nested lists are reached through
			// CheckTouch's recursion, so one press is claimed by one list.
			if (InputEvent.IsTouchBegin)
			{
				CheckTouch(kMouseFingerID, InputEvent.mousePosition);
			}
		}
	}

	/// <summary>
	/// タッチ検知
	/// </summary>
	private bool CheckTouch(int fingerID, Vector2 position)
	{
		// 子のリストから調べる
		foreach (UIScrollList _scroll in m_childScroll)
		{
			// Children are asked first, so the innermost list that accepts a press wins. A moving
			// parent is then switched to Decel, so it stops following the finger and coasts
			// instead.
			if (_scroll.CheckTouch(fingerID, position))
			{
				if (m_scrollMode != ScrollMode.Stop)
				{
					SetScrollMode(ScrollMode.Decel);
				}
				return true;
			}
		}

		// タッチ
		if (m_fingerID == kUnknownFingerID && touchScroll)
		{
			// With isTouchFromSelfCenter, the press is converted to world space and tested against
			// the list's own rectangle. Otherwise it is tested in screen pixels against the
			// camera's viewport.
			if (isTouchFromSelfCenter)
			{
				// ワールド座標算出
				Vector3 worldPos = m_camera.ScreenToWorldPoint(position);

				// 領域内にオブジェクトを表示しているか
				if (this.Contains(worldPos))
				{
					m_fingerID = fingerID;

					// ドラッグ開始
					DragBegan(worldPos);

					return true;
				}
			}
			// スクロールさせる領域内にタッチしたか
			else if (m_camera.pixelRect.Contains(position))
			{
				m_fingerID = fingerID;

				// ドラッグ開始
				DragBegan( m_camera.ScreenToWorldPoint(position) );

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// フィンガーIDの参照プロパティ
	/// </summary>
	public int fingerID
	{
		get
		{
			return m_fingerID;
		}
	}

	/// <summary>
	/// 含んでいるか
	/// </summary>
	/// <param name="uiPosition"></param>
	/// <returns></returns>
	public bool Contains(Vector2 uiPosition)
	{
		// Uses the world position and the unscaled viewable size, with no lossyScale or rotation
		// applied, unlike the gizmo outline.
		Rect rect = new Rect((m_transform.position.x - m_viewableArea.x * 0.5f), (m_transform.position.y - m_viewableArea.y * 0.5f), m_viewableArea.x, m_viewableArea.y);
		return rect.Contains(uiPosition);
	}

	/// <summary>
	/// スクロールモードを設定
	/// </summary>
	/// <param name="mode"></param>
	private void SetScrollMode(ScrollMode mode)
	{
		// Setting the current mode does nothing. m_addScrollCount makes each instance add at most
		// one to the shared counter, and only while it is in Touch mode.
		if (m_scrollMode == mode)
		{
			return;
		}

		if (m_scrollMode == ScrollMode.Touch && m_addScrollCount)
		{
			s_touchScrollingCount--;
			m_addScrollCount = false;
		}

		m_scrollMode = mode;

		if (m_scrollMode == ScrollMode.Touch && !m_addScrollCount)
		{
			s_touchScrollingCount++;
			m_addScrollCount = true;
		}
	}

	/// <summary>
	/// ドラッグ開始
	/// </summary>
	/// <param name="position"></param>
	private void DragBegan(Vector3 position)
	{
		// A repeat call during a drag keeps the first anchor; otherwise the positions and the drag
		// and snap deltas reset to the new touch.
		if (m_scrollMode != ScrollMode.Touch)
		{
			SetScrollMode(ScrollMode.Touch);
			m_beginPosition = position;
			m_touchPosition = position;
			m_touchPrevious = position;
			m_scrollDelta = 0.0f;
			m_adjustDelta = 0.0f;
		}
	}

	/// <summary>
	/// ドラッグ中
	/// </summary>
	/// <param name="position"></param>
	private void Dragged(Vector3 position)
	{
		if (m_scrollMode != ScrollMode.Touch)
		{
			return;
		}

		// delta is the movement since the previous frame and drives the scroll velocity. A zero
		// lossyScale component is replaced with 1 so the divisions below stay finite.
		Vector3 delta = position - m_touchPosition;
		Vector3 scale = m_transform.lossyScale;
		if (scale.x == 0.0f) scale.x = 1.0f;
		if (scale.y == 0.0f) scale.y = 1.0f;

		m_touchPrevious = m_touchPosition;
		m_touchPosition = position;

		// スクロールデータを作る
		if (m_overExtents > 0)
		{
			//CtrlLine上での最初のタッチ位置からの移動距離を調べる
			float moveLength = 0.0f;
			// Displacement from the drag's start point is measured on the scroll axis. The list
			// only scrolls while that displacement is at least 30 units, so moving back within 30
			// units of the start stops scrolling again. The touch positions above are still
			// updated either way.
			Vector3 moveDist = position - m_beginPosition;
			switch (m_orientation)
			{
				case Orientation.Vertical:
					moveLength =   moveDist.y / scale.y;
					break;
				case Orientation.Horizontal:
					moveLength = - moveDist.x / scale.x;
					break;
				case Orientation.InvVertical:
					moveLength = - moveDist.y / scale.y;
					break;
				case Orientation.InvHorizontal:
					moveLength =   moveDist.x / scale.x;
					break;
			}

			//CtrlLineの腕の長さである閾値を超えた時だけスクロールさせる
			if (Mathf.Abs(moveLength) < 30.0f)
			{
				return;//通常時は閾値超えまでスクロールはさせない
			}

			//重要！！　スワイプandドラッグを開始してスクロールを開始した場合はStack登録してあるPRESSEDアニメーションの設定を解除する
			LWFObjectEx.ClearPressButtonForScroll();

			// Apply drag fingertip movement on the axis to scroll list.
			switch (m_orientation)
			{
				case Orientation.Vertical:
					m_scrollDelta = delta.y / scale.y;
					break;
				case Orientation.Horizontal:
					m_scrollDelta = -delta.x / scale.x;
					break;
				case Orientation.InvVertical:
					m_scrollDelta = -delta.y / scale.y;
					break;
				case Orientation.InvHorizontal:
					m_scrollDelta = delta.x / scale.x;
					break;
			}
			// Converts the frame delta to normalized units. Example: with m_overExtents 1000, a 50
			// unit finger move gives 0.05. The value stays in m_scrollDelta as the release
			// velocity for Decel.
			m_scrollDelta /= m_overExtents;

			SetScrollPos(m_scrollPos + m_scrollDelta);
		}
		else
		{
			// Content that fits the viewable area does not scroll and leaves no velocity.
			m_scrollDelta = 0.0f;
		}
	}

	/// <summary>
	/// ドラッグ終了
	/// </summary>
	private void DragEnded()
	{
		if (m_scrollMode == ScrollMode.Touch)
		{
			if (adjustScroll)
			{
				// The snap direction comes first from the last frame's movement on the scroll
				// axis, with the same signs as Dragged.
				Vector3 delta = m_touchPosition - m_touchPrevious;
				Vector3 scale = m_transform.lossyScale;
				if (scale.x == 0.0f) scale.x = 1.0f;
				if (scale.y == 0.0f) scale.y = 1.0f;

				switch (m_orientation)
				{
					case Orientation.Vertical:
						m_adjustDelta = delta.y / scale.y;
						break;
					case Orientation.Horizontal:
						m_adjustDelta = -delta.x / scale.x;
						break;
					case Orientation.InvVertical:
						m_adjustDelta = -delta.y / scale.y;
						break;
					case Orientation.InvHorizontal:
						m_adjustDelta = delta.x / scale.x;
						break;
				}
				// Scales the last step to a 30 fps frame. Example: 20 units at a 0.0167 s frame
				// becomes about 10, which falls under the 30 unit cut below.
				m_adjustDelta *= Time.deltaTime / 0.033f;

				// 小さいものは省略
				if (Mathf.Abs(m_adjustDelta) < 30.0f)
				{
					m_adjustDelta = 0.0f;
				}

				// 上のifで補正量が0の場合、もう一度補正をかける
				if (m_adjustDelta == 0.0f)
				{
					// Fallback when the last step was too small: the total drag from the start
					// counts if it is at least m_adjustThresholdRate of the viewable length.
					// Example: 0.2 of 600 means at least 120 units. Its sign then chooses the
					// upper or lower snap point in AdjustScrollPos.
					Vector3 move = m_touchPosition - m_beginPosition;

					float moveLength = 0.0f;
					float scrollLen = 0.0f;

					switch (m_orientation)
					{
						case Orientation.Vertical:
							moveLength = move.y / scale.y;
							scrollLen = viewableArea.y;
							break;
						case Orientation.Horizontal:
							moveLength = -move.x / scale.x;
							scrollLen = viewableArea.x;
							break;
						case Orientation.InvVertical:
							moveLength = -move.y / scale.y;
							scrollLen = viewableArea.y;
							break;
						case Orientation.InvHorizontal:
							moveLength = move.x / scale.x;
							scrollLen = viewableArea.x;
							break;
					}

					//開始位置からの移動量が可視領域に対する閾値の割合を超えた時は
					//終了時にその移動量を補正量として与える
					if (Mathf.Abs(moveLength) >= scrollLen * m_adjustThresholdRate)
					{
						m_adjustDelta = moveLength;
					}
				}

			}
			// モード変更
			SetScrollMode(ScrollMode.Decel);
		}
	}

	/// <summary>
	/// スクロール
	/// </summary>
	private void UpdateScroll()
	{
		switch (m_scrollMode)
		{
			// When stopped with snapping on, the position keeps being pulled toward the nearest
			// snap point every frame. Residues under 0.0001 are zeroed so it settles exactly.
			case ScrollMode.Stop:
				if (adjustScroll)
				{
					// タッチの終わった位置
					AdjustScrollPos();

					// わずかに値が大きい場合に補正する
					if (Mathf.Abs(m_scrollDelta) < 0.0001f)
					{
						m_scrollDelta = 0.0f;
						m_adjustDelta = 0.0f;
						if (Mathf.Abs(m_scrollPos) < 0.0001f)
						{
							m_scrollPos = 0.0f;
						}
					}

					SetScrollPos(m_scrollPos + m_scrollDelta);
				}

				break;

			case ScrollMode.Decel:
				// Friction uses m_scrollOverDecel outside [0,1] and m_scrollDecel inside, scaled
				// to a 30 fps frame. Example: velocity 0.05 with decel 0.04 at 30 fps becomes
				// 0.048.
				float scale = m_scrollDecel;
				if (m_scrollPos < 0.0f || m_scrollPos > 1.0f)
				{
					scale = m_scrollOverDecel;
				}

				// 減速
				m_scrollDelta -= m_scrollDelta * scale * (Time.deltaTime / 0.033f);

				// Outside the range, the position is pulled back toward the nearest end by
				// reboundSpeed times dt/0.166 of the overshoot. Example: position -0.1, speed 1,
				// dt 0.0166 gives -0.09. The velocity is also scaled down by the Clamp01 factor.
				if (m_scrollPos < 0.0f)
				{
					// 範囲制限を調整
					m_scrollPos -= m_scrollPos * m_reboundSpeed * (Time.deltaTime / 0.166f);
					m_scrollDelta *= Mathf.Clamp01(1.0f + m_scrollPos / m_contentExtents);
				}
				else if (m_scrollPos > 1.0f)
				{
					// 範囲制限を調整
					m_scrollPos -= (m_scrollPos - 1.0f) * m_reboundSpeed * (Time.deltaTime / 0.166f);
					m_scrollDelta *= Mathf.Clamp01(1.0f - (m_scrollPos - 1.0f) / m_contentExtents);
				}

				// 座標を調整
				if (adjustScroll)
				{
					AdjustScrollPos();
				}

				// わずかに値が大きい場合に補正する
				if (Mathf.Abs(m_scrollDelta) < 0.0001f)
				{
					m_scrollDelta = 0.0f;
					m_adjustDelta = 0.0f;
					if (Mathf.Abs(m_scrollPos) < 0.0001f)
					{
						m_scrollPos = 0.0f;
					}
					// 停止時のコールバックを呼び出す
					if (m_stopCallback != null)
					{
						m_stopCallback();
					}
				}

				SetScrollPos(m_scrollPos + m_scrollDelta);

				// 停止する
				if (m_scrollDelta == 0.0f && m_scrollPos >= 0.0f && m_scrollPos <= 1.0f)
				{
					SetScrollMode(ScrollMode.Stop);
				}
				break;

			case ScrollMode.Auto:
				m_autoTime += Time.deltaTime;
				// Lerp clamps its factor, so the frame that passes m_autoDuration lands exactly on
				// m_autoEnd. ScrollToItem routes durations of zero or less to ScrollTo, so the
				// division has a positive divisor.
				SetScrollPos(Mathf.Lerp(m_autoStart, m_autoEnd, m_autoTime / m_autoDuration));;
				if (m_autoTime >= m_autoDuration)
				{
					SetScrollMode(ScrollMode.Stop);
				}
				break;

			case ScrollMode.Touch:
				// While dragging, the scroll bar is told each frame that a touch is in progress.
				if (m_scrollBar != null)
				{
					m_scrollBar.Touch();
				}
				break;
		}

		// スクロールバーの制御
		if (m_scrollBar != null)
		{
			// The bar is synced to the normalized position every frame in every mode.
			m_scrollBar.SetScrollPos(m_scrollPos);
		}
	}

	/// <summary>
	///  スクロールの座標補正
	/// </summary>
	private void AdjustScrollPos()
	{
		// Snap points are spaced evenly from 0 to 1, one per item. Example: 5 items give 0, 0.25,
		// 0.5, 0.75 and 1. The loop finds the segment holding the position; the first and last
		// segments also take positions below 0 and above 1. With fewer than two items the loop
		// body never runs.
		int max = m_itemList.Count - 1;
		float unitPos = 1.0f / (max);
		for (int i = 0; i < max; ++i)
		{
			float min = unitPos * i;
			float maxx = unitPos * (i+1);
			if (i == 0 || min <= m_scrollPos)
			{
				if (i == max-1 || m_scrollPos < maxx)
				{
					// A negative m_adjustDelta pulls toward the segment's lower point, a positive
					// one toward the upper, and zero toward the nearer. Example: 5 items, position
					// 0.3, delta 0, speed 1, dt 0.0166 gives 0.3 - 0.05*0.1 = 0.295. The velocity
					// also gets a small push toward the target.
					if (m_adjustDelta != 0.0f)
					{
						if (m_adjustDelta < 0.0f)
						{
							//上向きにスクロールする時は下の値に戻す
							m_scrollPos -= (m_scrollPos - min) * m_reboundSpeed * (Time.deltaTime / 0.166f);
							m_scrollDelta += (min - m_scrollPos) * 0.001f * (Time.deltaTime / 0.033f);
						}
						else
						{
							//下向きにスクロールする時は上の値に戻す
							m_scrollPos -= (m_scrollPos - maxx) * m_reboundSpeed * (Time.deltaTime / 0.166f);
							m_scrollDelta += (maxx - m_scrollPos) * 0.001f * (Time.deltaTime / 0.033f);
						}
					}
					else
					{
						if (Mathf.Abs(min - m_scrollPos)<Mathf.Abs(maxx - m_scrollPos))
						{
							//上向きにスクロールする時は下の値に戻す
							m_scrollPos -= (m_scrollPos - min) * m_reboundSpeed * (Time.deltaTime / 0.166f);
							m_scrollDelta += (min - m_scrollPos) * 0.001f * (Time.deltaTime / 0.033f);
						}
						else
						{
							//下向きにスクロールする時は上の値に戻す
							m_scrollPos -= (m_scrollPos - maxx) * m_reboundSpeed * (Time.deltaTime / 0.166f);
							m_scrollDelta += (maxx - m_scrollPos) * 0.001f * (Time.deltaTime / 0.033f);
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// スクロール位置を設定
	/// </summary>
	/// <param name="pos"></param>
	private void SetScrollPos(float pos)
	{
		// With reapScroll set, the position is clamped to [0,1] and the list cannot overscroll;
		// otherwise any value is kept and Decel pulls it back.
		if(reapScroll)
		{
			m_scrollPos = Mathf.Clamp01(pos);
		}
		else
		{
			m_scrollPos = pos;
		}
		Vector3 orientation = Vector3.zero;
		switch(m_orientation)
		{
			case Orientation.Vertical:
				orientation = Vector3.up;
				break;
			case Orientation.Horizontal:
				orientation = -Vector3.right;
				break;
			case Orientation.InvVertical:
				orientation = -Vector3.up;
				break;
			case Orientation.InvHorizontal:
				orientation = Vector3.right;
				break;
		}
		// Root offset is the direction times the overflow times the position. Example: a vertical
		// list with overflow 1000 at 0.5 puts the root at y=500. Content that fits leaves the root
		// at the origin.
		m_itemRoot.localPosition = orientation * Mathf.Max(m_overExtents, 0.0f) * m_scrollPos;
		m_itemRoot.SetLocalZ(itemDepth);
	}

	/// <summary>
	/// スクロール位置を指定
	/// </summary>
	/// <param name="pos"></param>
	public void ScrollTo(float pos)
	{
		// Jumps immediately and drops any Touch, Decel or Auto mode. A drag still bound to a
		// finger then stops moving the list, because Dragged requires Touch mode.
		if(unawake)Awake();
		SetScrollPos(pos);
		if (m_scrollMode != ScrollMode.Stop) SetScrollMode(ScrollMode.Stop);
	}

	/// <summary>
	/// スクロール位置を指定
	/// </summary>
	/// <param name="pos"></param>
	public void ScrollToItem(UIListItem item, float duration)
	{
		if(unawake) Awake();
		// Target is the content distance to the item's leading edge, taken from the layout
		// RepositionItem stored. Example: vertical, 700 units of content before the item, overflow
		// 1000, gives 0.7. It is not clamped here; SetScrollPos clamps only when reapScroll is
		// set.
		switch(m_orientation)
		{
			case Orientation.Vertical:
				m_autoEnd = item.offset.y + m_viewableArea.y * 0.5f - item.transform.localPosition.y;
				break;
			case Orientation.Horizontal:
				m_autoEnd = item.offset.x - m_viewableArea.x * 0.5f + item.transform.localPosition.x;
				break;
			case Orientation.InvVertical:
				m_autoEnd = item.offset.y - m_viewableArea.y * 0.5f + item.transform.localPosition.y;
				break;
			case Orientation.InvHorizontal:
				m_autoEnd = item.offset.x + m_viewableArea.x * 0.5f - item.transform.localPosition.x;
				break;
		}
		if (m_overExtents > 0)
		{
			m_autoEnd /= m_overExtents;
		}

		// 即時
		if (duration <= 0)
		{
			ScrollTo(m_autoEnd);
			return;
		}

		// Auto mode tweens from the current position; m_autoDuration is set before the next
		// UpdateScroll reads it.
		SetScrollMode(ScrollMode.Auto);
		m_autoDuration = duration;
		m_autoTime = 0.0f;
		m_autoStart = m_scrollPos;
	}

	///<summary>
	/// 指定インデックスにスクロールする
	/// index: 移動先インデックス
	/// sec: 1アイテムに対しての移動時間(秒)
	/// </summary>
	public void ScrollToIndex(int index, float sec)
	{
		// An index past the end wraps to 0. The speed is in normalized units per frame, not per
		// second. Example: 5 items and sec 0.3 give 1/5 * 1 = 0.2 per frame, signed toward the
		// goal.
		int max = Count - 1;
		if (index > max) index = 0;
		float goal = max > 0 ? 1f * index / max : 0f;
		float speed = (1f / (max + 1)) * (0.3f / sec) * (goal < CurrentPos ? -1 : 1);
		StartCoroutine(yMoveFocus(speed, goal));
	}

	///<summary>
	/// フォーカスを動かしてスクロールさせる
	/// </summary>
	private IEnumerator yMoveFocus(float speed,float goal)
	{
		// Touch scrolling and snapping are turned off for the move and restored afterwards. The
		// raw m_touchScroll field is saved, not the control-gated getter. Each step clamps to the
		// goal, so the loop always ends with next equal to goal, and it starts from CurrentPos
		// every frame.
		bool tmpTouch = m_touchScroll;
		bool tmpAdjust = adjustScroll;
		touchScroll = false;
		adjustScroll = false;
		m_adjustDelta = 0f;
		float next = -1;
		while (next != goal)
		{
			next = CurrentPos + speed;
			if (speed > 0)
			{
				if (goal < next) next = goal;
			}
			else if (goal > next)
			{
				next = goal;
			}
			ScrollTo(next);
			yield return null;
		}
		touchScroll = tmpTouch;
		adjustScroll = tmpAdjust;
		yield break;
	}

	/// <summary>
	/// 可視領域の設定
	/// </summary>
	public Vector2 viewableArea
	{
		get {return m_viewableArea;}
		set
		{
			// Changing the size re-anchors the scroll bar and resizes the scroll camera.
			// UpdateCamera is skipped before Awake has cached the transform; this call passes no
			// clipping rectangle.
			m_viewableArea = value;
			// スクロールバーの制御
			if(m_scrollBar!=null)
			{
				if(m_camera!=null)
				{
					m_scrollBar.Init( m_camera.transform.localPosition, m_viewableArea );
				}
				else
				{
					m_scrollBar.Init( this.transform.localPosition, m_viewableArea );
				}
			}
			// カメラも更新
			if(m_scrollCamera!=null)
			{
				// Transformが設定されていなければ設定しない
				if(m_transform != null)
				{
					UpdateCamera();
				}
				m_scrollCamera.Init( viewableArea.x, viewableArea.y );
			}
		}
	}

	/// <summary>
	/// アイテムの初期化
	/// </summary>
	private void InitItem()
	{
		// Every item is parented to this root, so moving its local position in SetScrollPos
		// scrolls all items together.
		GameObject go = new GameObject("_root");
		m_itemRoot = go.transform;
		m_itemRoot.parent = this.transform;
		m_itemRoot.localPosition = Vector3.zero;
		m_itemRoot.SetLocalZ(itemDepth);
		m_itemRoot.localScale = Vector3.one;
	}

	/// <summary>
	/// リストの削除
	/// </summary>
	public void ClearList(bool destroy = false)
	{
		// キャッシュ
		if(unawake)Awake();

		// アイテムを削除
		foreach (UIListItem item in m_itemList)
		{
			// Destroyed objects go away at the end of the frame, but the list is cleared at once.
			// The relayout of an empty list leaves content equal to spaceAtStart plus spaceAtEnd.
			if(destroy)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		m_itemList.Clear();
		m_childScroll.Clear();

		// 再配置
		RepositionItem();
	}

	/// <summary>
	/// リストにアイテムを追加
	/// </summary>
	/// <param name="item"></param>
	public void AddItem(UIListItem item)
	{
		// キャッシュ
		if(unawake)Awake();

		// 位置調整
		Transform trans = item.trans;
		// Reparenting keeps world transforms, so the local scale is saved and restored and the
		// rotation reset so the item keeps its authored size aligned with the list.
		Vector3 scale = trans.localScale;
		trans.parent = m_itemRoot;
		trans.localScale = scale;
		trans.localRotation = Quaternion.identity;

		// TransitionにScrollCameraを指定する
		if((m_scrollCamera != null) && item.transitionList.Count>0)
		{
			foreach(UITransition mt in item.transitionList)
			{
				mt.scrollCamera = m_scrollCamera;
			}
		}

		// 子リスト
		UIScrollList[] scrollList = item.GetComponentsInChildren<UIScrollList>();
		// Nested lists in the item's hierarchy, at any depth, get this list as their parent and
		// join m_childScroll. GetComponentsInChildren without includeInactive only returns lists
		// on active objects.
		foreach (UIScrollList scroll in scrollList)
		{
			scroll.m_parentScroll = this;
			m_childScroll.Add(scroll);
		}

		// リストに追加
		m_itemList.Add(item);

		// 再配置
		RepositionItem();
	}

	/// <summary>
	/// リストにアイテムを追加
	/// </summary>
	/// <param name="item"></param>
	public void AddItem(GameObject go)
	{
		// The UIListItem must sit on the object itself; otherwise a warning is logged and nothing
		// is added.
		UIListItem item = go.GetComponent<UIListItem>();
		if(item == null)
		{
			Debug.LogWarning("UIListItem not found.");
			return;
		}

		AddItem(item);
	}

	/// <summary>
	/// リストにアイテムを挿入
	/// </summary>
	/// <param name="item"></param>
	public void InsertItem(int index, UIListItem item)
	{
		// キャッシュ
		if(unawake)Awake();

		// 位置調整
		Transform trans = item.trans;
		// Same registration as AddItem, but List.Insert places the item at index; the index must
		// lie in 0..Count or List throws.
		Vector3 scale = trans.localScale;
		trans.parent = m_itemRoot;
		trans.localScale = scale;
		trans.localRotation = Quaternion.identity;

		// TransitionにScrollCameraを指定する
		if((m_scrollCamera != null) && item.transitionList.Count>0)
		{
			foreach(UITransition mt in item.transitionList)
			{
				mt.scrollCamera = m_scrollCamera;
			}
		}

		// 子リスト
		UIScrollList[] scrollList = item.GetComponentsInChildren<UIScrollList>();
		foreach (UIScrollList scroll in scrollList)
		{
			scroll.m_parentScroll = this;
			m_childScroll.Add(scroll);
		}

		// リストに追加
		m_itemList.Insert(index,item);

		// 再配置
		RepositionItem();
	}

	/// <summary>
	/// リストからアイテムを削除
	/// </summary>
	/// <param name="item"></param>
	public void RemoveItem(UIListItem item, bool destroy=false)
	{
		// An item not in the list is ignored.
		int index = m_itemList.IndexOf(item);
		if(index < 0) return;

		RemoveItem(index, destroy);
	}

	/// <summary>
	/// リストにアイテムを削除
	/// </summary>
	/// <param name="item"></param>
	public void RemoveItem(int index, bool destroy=false)
	{
		// Indices at or past Count are rejected with a warning before anything changes.
		if(index>=m_itemList.Count)
		{
			Debug.LogWarning("ScrollList itemCount erorr.");
			return;
		}

		// キャッシュ
		if(unawake)Awake();

		// 削除するアイテムのリストを削除
		UIListItem item = m_itemList[index];
		UIScrollList[] scrollList = item.GetComponentsInChildren<UIScrollList>();
		foreach (UIScrollList scroll in scrollList)
		{
			// Nested lists are unlinked only when this list is their parent. The item also loses
			// the scroll camera from its transitions and is detached to the scene root, keeping
			// its world position.
			if (scroll.m_parentScroll == this)
			{
				scroll.m_parentScroll = null;
			}
			m_childScroll.Remove(scroll);
		}

		// リストから削除
		m_itemList.RemoveAt(index);

		// TransitionからScrollCameraを解除する
		if((m_scrollCamera != null) && item.transitionList.Count>0)
		{
			foreach(UITransition mt in item.transitionList)
			{
				mt.scrollCamera = null;
			}
		}

		// ルートからの削除
		Transform trans = item.transform;
		trans.parent = null;

		if(destroy)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}

		// 再配置
		RepositionItem();
	}

	/// <summary>
	/// リストからアイテムを削除
	/// </summary>
	/// <param name="item"></param>
	public void RemoveAll(System.Predicate<UIListItem> func, bool destroy=false)
	{
		// With destroy, matching items are gathered before removal so their nested lists can be
		// unregistered and their objects destroyed. Without destroy, they are only dropped from
		// m_itemList.
		if(destroy)
		{
			List<UIListItem> items = m_itemList.FindAll(func);
			m_itemList.RemoveAll(func);
			foreach(UIListItem item in items)
			{
				if(item)
				{
					foreach (UIScrollList scroll in item.GetComponentsInChildren<UIScrollList>())
					{
						m_childScroll.Remove(scroll);
					}
					UnityEngine.Object.Destroy(item.gameObject);
				}
			}
		}
		else
		{
			m_itemList.RemoveAll(func);
		}

		// 再配置
		RepositionItem();
	}

	/// <summary>
	/// リストアイテムの参照インデクサ
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public UIListItem this[int index]
	{
		// Indices at or beyond Count give null instead of throwing.
		get { return index < m_itemList.Count ? m_itemList[index] : null; }
	}

	/// <summary>
	/// リストアイテムを再配置
	/// </summary>
	public void RepositionItem()
	{
		// キャッシュ
		if(unawake)Awake();

		// The extent grows by spaceAtStart, then by itemSpace plus each item's size, then
		// spaceAtEnd. Example, vertical with view height 150, start and end 10, space 5 and two
		// 100-high items: the y values are 75-15=60 and 75-120=-45, and the total is 230.
		m_contentExtents = spaceAtStart;

		// 登録されているアイテム群を整列させて配置し直す
		foreach (UIListItem item in m_itemList)
		{
			if (m_itemList.Count > 0)
			{
				m_contentExtents += itemSpace;
			}

			float x = 0.0f;
			float y = 0.0f;

			switch (m_orientation)
			{
				case Orientation.Vertical:
					// Calculate item position
					y = m_viewableArea.y * 0.5f - m_contentExtents;

					// Calculate item horizontal position
					switch (m_alignment)
					{
						case Alignment.TopLeft:
							x = m_viewableArea.x * -0.5f;
							break;
						case Alignment.Center:
							x = item.width * -0.5f;
							break;
						case Alignment.BottomRight:
							x = (m_viewableArea.x - item.width) * 0.5f;
							break;
					}
					m_contentExtents += item.height;
					break;
				// Stacks upward from the bottom edge, adding the item's height to its y so it uses
				// the same reference point as Vertical.
				case Orientation.InvVertical:
					// Calculate  item position
					y = m_viewableArea.y * -0.5f + m_contentExtents + item.height;

					// Calculate item horizontal position
					switch (m_alignment)
					{
						case Alignment.TopLeft:
							x = m_viewableArea.x * -0.5f;
							break;
						case Alignment.Center:
							x = item.width * -0.5f;
							break;
						case Alignment.BottomRight:
							x = (m_viewableArea.x - item.width) * 0.5f;
							break;
					}
					m_contentExtents += item.height;
					break;
				case Orientation.Horizontal:
					// Calculate item position
					x = m_contentExtents - m_viewableArea.x * 0.5f;

					// Calculate item vertical position
					switch (m_alignment)
					{
						case Alignment.TopLeft:
							y = m_viewableArea.y * 0.5f;
							break;
						case Alignment.Center:
							y = item.height * 0.5f;
							break;
						case Alignment.BottomRight:
							y = (m_viewableArea.y - item.height) * -0.5f;
							break;
					}
					m_contentExtents += item.width;
					break;
				// Stacks leftward from the right edge, subtracting the item's width from its x.
				case Orientation.InvHorizontal:
					// Calculate item position
					x = m_viewableArea.x * 0.5f - m_contentExtents - item.width;

					// Calculate item vertical position
					switch (m_alignment)
					{
						case Alignment.TopLeft:
							y = m_viewableArea.y * 0.5f;
							break;
						case Alignment.Center:
							y = item.height * 0.5f;
							break;
						case Alignment.BottomRight:
							y = (m_viewableArea.y - item.height) * -0.5f;
							break;
					}
					m_contentExtents += item.width;
					break;
			}

			// Apply offset
			x += item.offset.x;
			y += item.offset.y;

			// The per-item offset is added after layout and does not change the accumulated
			// extent.
			item.trans.localPosition = new Vector3(x, y, 0.0f);
		}

		m_contentExtents += spaceAtEnd;

		// Calculate over extents
		switch (m_orientation)
		{
			// Overflow is the content length minus the viewable length; in the example above it is
			// 230-150 = 80. Zero or less disables drag scrolling and hides the bar. The root is
			// only moved on the next SetScrollPos call.
			case Orientation.Vertical:
				m_overExtents = m_contentExtents - m_viewableArea.y;
				break;
			case Orientation.Horizontal:
				m_overExtents = m_contentExtents - m_viewableArea.x;
				break;
			case Orientation.InvVertical:
				m_overExtents = m_contentExtents - m_viewableArea.y;
				break;
			case Orientation.InvHorizontal:
				m_overExtents = m_contentExtents - m_viewableArea.x;
				break;
		}

		// スクロールバーの制御
		if (m_scrollBar != null)
		{
			m_scrollBar.SetVisible(m_overExtents > 0);
		}
	}

	/// <summary>
	/// 登録アイテムサイズの参照
	/// </summary>
	public int Count
	{
		get
		{
			return m_itemList.Count;
		}
	}

	/// <summary>
	/// 現在地取得
	/// </summary>
	/// <returns></returns>
	public int Current
	{
		get
		{
			// Maps the position to the nearest item index. Example: 5 items at 0.4 lie between
			// 0.25 and 0.5 and are closer to 0.5, so the result is 2. Below 0 or with no items it
			// is 0, and at 1 or above it is the last index.
			int max = m_itemList.Count - 1;
			if (m_scrollPos < 0 || max < 0) return 0;
			if (m_scrollPos >= 1) return max;
			float unitPos = 1.0f / max;
			for (int i = 0; i < max; ++i)
			{
				float min = unitPos * i;
				float maxx = unitPos * (i + 1);
				if (min <= m_scrollPos && m_scrollPos < maxx)
				{
					if (Mathf.Abs(min - m_scrollPos) < Mathf.Abs(maxx - m_scrollPos))
					{
						return i;
					}
					return i+1;
				}
			}
			return max;
		}
	}

	/// <summary>
	/// UIのスクロールバー取得用
	/// </summary>
	/// <returns></returns>
	public float CurrentPos
	{
		get
		{
			return m_scrollPos;
		}
	}

	/// <summary>
	/// リストアイテムのサイズ
	/// </summary>
	public float contentExtents
	{
		get { return m_contentExtents; }
	}

	/// <summary>
	/// 可視エリアと比較したリストアイテムのオーバーサイズ
	/// </summary>
	public float overExtents
	{
		get { return m_overExtents; }
	}

	/// <summary>
	/// リストアイテムの列挙子
	/// </summary>
	/// <returns></returns>
	public IEnumerator<UIListItem> GetEnumerator()
	{
		// Generic enumeration over the items in layout order.
		return (IEnumerator<UIListItem>)m_itemList.GetEnumerator();
	}

	/// <summary>
	/// カメラの参照
	/// </summary>
	/// <returns></returns>
	private Camera FindCamera()
	{
		// Bit mask of this object's layer. Camera.main is preferred when its culling mask includes
		// the layer; otherwise the first enabled camera whose mask includes it is used. Null makes
		// Update retry next frame.
		int mask = 1 << this.gameObject.layer;

		// カメラ探す
		Camera _camera = Camera.main;
		if(_camera && (_camera.cullingMask & mask)!=0)
		{
			return _camera;
		}

		Camera[] cameras = Camera.allCameras;
		foreach(Camera cam in cameras)
		{
			if((cam.cullingMask & mask)!=0)
			{
				return cam;
			}
		}

		return null;
	}

	/// <summary>
	/// カメラの更新
	/// </summary>
	private void UpdateCamera(Rect? maskArea=null)
	{
		// World rectangle of the viewable area scaled by lossyScale, clipped to maskArea: the
		// screen for a list with no parent, or the parent's clipped rectangle. Example: x -600 and
		// width 400 against mask x -540 become x -540 and width 340.
		float sx = m_viewableArea.x * m_transform.lossyScale.x;
		float sy = m_viewableArea.y * m_transform.lossyScale.y;
		Rect rect = new Rect(m_transform.position.x - sx * 0.5f, m_transform.position.y - sy * 0.5f, sx, sy);
		if(maskArea != null)
		{
			Rect _maskArea = maskArea.Value;
			if(rect.x < _maskArea.x)
			{
				rect.width += (rect.x - _maskArea.x);
				rect.x = _maskArea.x;
			}
			if(rect.y < _maskArea.y)
			{
				rect.height += (rect.y - _maskArea.y);
				rect.y = _maskArea.y;
			}
			if(rect.xMax > _maskArea.xMax)
			{
				rect.width -= (rect.xMax - _maskArea.xMax);
			}
			if(rect.yMax > _maskArea.yMax)
			{
				rect.height -= (rect.yMax - _maskArea.yMax);
			}
		}

		if(m_camTrans)
		{
			// カメラのレンダー位置を調整
			m_camTrans.position = new Vector3(rect.x+rect.width*0.5f, rect.y+rect.height*0.5f, m_camTrans.position.z);

			if(m_scrollCamera)
			{
				// With a scroll camera, the viewport width is screen height over the viewable
				// height, and the orthographic size is half the larger side of the area.
				m_camera.rect = new Rect(0,0,UIScreen.height / m_viewableArea.y, 1.0f);
				m_camera.orthographic = true;
				if(m_viewableArea.x <= m_viewableArea.y)
				{
					m_camera.orthographicSize = m_viewableArea.y * 0.5f;
				}
				else
				{
					m_camera.orthographicSize = m_viewableArea.x * 0.5f;
				}
			}
			else
			{
				// カメラのレンダー範囲を調整
				Rect cameraRect = UIScreen.viewport;

				// Maps the clipped rectangle from UI coordinates centred on the origin into a
				// fraction of UIScreen.viewport.
				m_camera.rect = new Rect((rect.x + UIScreen.width*0.5f)/UIScreen.width  * cameraRect.width  + cameraRect.x, 
				                         (rect.y + UIScreen.height*0.5f)/UIScreen.height * cameraRect.height + cameraRect.y,
				                          rect.width  / UIScreen.width  * cameraRect.width,
				                          rect.height / UIScreen.height * cameraRect.height);
				m_camera.orthographic = true;
				// Ties the orthographic size to the viewport's share of the screen height so one
				// UI unit keeps its full-screen size. Example: a 300-high rectangle on a 600-high
				// screen gives size 150.
				m_camera.orthographicSize = (UIScreen.height * 0.5f) * (m_camera.rect.height / cameraRect.height);
			}
		}
		foreach (UIScrollList scroll in m_childScroll)
		{
			// Nested lists clip against this list's clipped rectangle, so they can never show
			// outside their parent.
			scroll.UpdateCamera(rect);
		}
	}
}
