/*
 * Draws a horizontal gauge as one mesh of textured quads cut from a UI atlas: a background, a
 * trailing damage bar, the main bar and an optional flash strip. SetGuageData, also run from Awake
 * when data is serialized, creates the mesh, sizes the vertex, UV and color arrays and writes the
 * triangle list. UpdateMesh then rewrites positions, UVs and colors whenever values change. Init
 * sets values at once, while SetRatio fills the from/to pairs in m_main and m_prev and starts a
 * timed animation. Update advances that animation with the remaining time and disables the
 * component when the time runs out, which is what isPlaying reports.
 */
using UnityEngine;

/// <summary>
/// ゲージ
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class UIGuage : MonoBehaviour {
	/// <summary>
	/// アニメーション情報
	/// </summary>
	private struct Anim {
		/// <summary>
		/// 現在の値
		/// </summary>
		public float current;

		/// <summary>
		/// 変化前の値
		/// </summary>
		public float from;

		/// <summary>
		/// 変化後の値
		/// </summary>
		public float to;

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init(float r) {
			// Collapsing all three values onto one ratio makes Calc return that ratio for any
			// progress, so the bar stays still.
			current = from = to = r;
		}

		/// <summary>
		/// 現在の値を計算
		/// </summary>
		/// <param name="ratio">進行度</param>
		/// <returns>現在の値</returns>
		public float Calc(float ratio) {
			// Mathf.Lerp clamps progress to 0..1, so once the remaining time goes negative Calc
			// settles on to instead of overshooting.
			return Mathf.Lerp(from, to, ratio);
		}
	}

	/// <summary>
	/// データ
	/// </summary>
	[SerializeField]
	private UIGuageData m_data = null;

	/// <summary>
	/// メインゲージ減算アニメーション時間
	/// </summary>
	[SerializeField]
	private float m_decreaseDuration;

	/// <summary>
	/// 変化フラッシュ時間
	/// </summary>
	[SerializeField]
	private float m_flashDuration;

	/// <summary>
	/// ゲージループ
	/// </summary>
	[SerializeField]
	private bool m_loop;

	/// <summary>
	/// ゲージ値を逐一アニメーションさせる
	/// </summary>
	[SerializeField]
	private bool m_animation;

	/// <summary>
	/// メインアニメーション情報
	/// </summary>
	private Anim m_main;

	/// <summary>
	/// 前回のアニメーション情報
	/// </summary>
	private Anim m_prev;

	/// <summary>
	/// アニメーション残り時間
	/// </summary>
	private float m_animationTime;

	/// <summary>
	/// アニメーション時間
	/// </summary>
	private float m_animationDuration;

	/// <summary>
	/// ゲージ値
	/// </summary>
	private float m_ratio;

	/// <summary>
	/// 前回のゲージ値
	/// </summary>
	private float m_ratioPrev;

	/// <summary>
	/// メッシュフィルタ
	/// </summary>
	private Mesh m_mesh;

	/// <summary>
	/// 頂点情報
	/// </summary>
	private Vector3[] m_vertices;

	/// <summary>
	/// UV情報
	/// </summary>
	private Vector2[] m_uv;

	/// <summary>
	/// 頂点カラー
	/// </summary>
	private Color[] m_colors;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake() {
		if (m_data) {
			// Builds the mesh at load when the data asset is set in the inspector; otherwise
			// nothing is drawn until SetGuageData is called.
			SetGuageData(m_data);
		}
	}

	/// <summary>
	/// 有効
	/// </summary>
	void OnEnable() {
		// Re-enabling from outside does not start Update unless data is set and an animation still
		// has time left.
		enabled = m_data != null && m_animationTime > 0f;
	}

	/// <summary>
	/// リソース破棄
	/// </summary>
	void OnDestroy() {
		// The mesh is created by SetGuageData and belongs to this component, so it is destroyed
		// with it.
		Object.Destroy(m_mesh);
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update() {
		// Progress runs from 0 to 1 as the remaining time reaches zero: a 0.5 s duration with 0.2
		// s left gives 1 - 0.2/0.5 = 0.6. The flash uses elapsed time over m_flashDuration
		// instead, so 0.3 s elapsed with a 0.2 s flash gives 1.5, which Color.Lerp treats as fully
		// clear.
		m_animationTime -= Time.deltaTime;

		// 現在の値を計算
		float ratio = 1f - (m_animationTime / m_animationDuration);
		m_main.current = m_main.Calc(ratio);
		m_prev.current = m_prev.Calc(ratio);
		if (m_loop)
		{
			// Loop gauges may hold values outside 0..1, so they are wrapped: 1.3 becomes 0.3 and
			// -0.2 becomes 0.8.
			m_main.current = Mathf.Repeat(m_main.current, 1f);
			m_prev.current = Mathf.Repeat(m_prev.current, 1f);
		}

		// フラッシュ値を計算
		float flashRatio = m_flashDuration <= 0f ? 0f : (m_animationDuration - m_animationTime) / m_flashDuration;

		// メッシュを更新
		UpdateMesh(flashRatio);

		// The last frame has already drawn the end values, because Lerp clamped progress to 1.
		enabled = m_data != null && m_animationTime > 0f;
	}

	/// <summary>
	/// メッシュ更新
	/// </summary>
	/// <param name="flashRatio">フラッシュ値</param>
	private void UpdateMesh(float flashRatio = 0) {
		// Quad slot counter; each layer that is drawn advances it, so skipped layers leave no gap.
		int index = 0;

		// ゲージ背景更新
		if (!m_data.bg.isEmpty) {
			UIAtlasData.Placement map = m_data.mapBg;
			// The background is always drawn at full width (ratio 1) and sits farthest in z, at
			// 0.5, against 0.2 for damage and 0 for main.
			SetVertics(index, map, m_data.bg, +0.5f, 1);
			SetUV(index, map.uv, 1);
			SetColor(index, Color.clear);
			++index;
		}

		// ゲージ減算更新
		if (!m_data.damage.isEmpty) {
			UIAtlasData.Placement map = m_data.mapDamage;
			// The damage bar follows m_prev, which lags behind m_main after a decrease and so
			// shows the amount just lost.
			SetVertics(index, map, m_data.damage, +0.2f, m_prev.current);
			SetUV(index, map.uv, m_prev.current);
			SetColor(index, Color.clear);
			++index;
		}

		// ゲージメイン更新
		if (!m_data.main.isEmpty) {
			UIAtlasData.Placement map = m_data.mapMain;
			SetVertics(index, map, m_data.main, 0f, m_main.current);
			SetUV(index, map.uv, m_main.current);
			SetColor(index, Color.clear);
			++index;

			// The flash quad covers the strip between the target m_ratio and the animating main
			// value, fading from white to clear; with width 100, main at 0.8 and target 0.5 it
			// spans local x 0 to 30.
			if (m_data.flash) {
				// ゲージメインフラッシュ更新
				float r = Mathf.Clamp01(m_ratio);
				SetVertics(index, map, m_data.main, 0f, m_main.current, r);
				SetUV(index, map.uv, m_main.current, r);
				SetColor(index, Color.Lerp(Color.white, Color.clear, flashRatio));
				++index;
			}
		}

		// Pushing the edited arrays back to the mesh makes the changes visible; bounds are
		// recalculated because bar widths change.
		m_mesh.vertices = m_vertices;
		m_mesh.uv = m_uv;
		m_mesh.colors = m_colors;
		m_mesh.RecalculateBounds();
	}

	/// <summary>
	/// 頂点情報設定
	/// </summary>
	/// <param name="index">情報配列インデックス</param>
	/// <param name="map">マップ情報</param>
	/// <param name="info">テクスチャ情報</param>
	/// <param name="depth">深度</param>
	/// <param name="ratio">割合</param>
	/// <param name="ratioLeft">割合オフセット</param>
	/// <returns>情報配列次インデックス</returns>
	private int SetVertics(int index, UIAtlasData.Placement map, UIGuageData.TextureInfo info, float depth, float ratio, float ratioLeft = 0) {
		// Each slot owns four consecutive vertices, so slot 2 writes vertices 8 to 11, in the
		// top-left, top-right, bottom-left, bottom-right order that the triangle list expects.
		index *= 4;
		ratio = ratio - ratioLeft;
		// The quad begins at the left edge of the atlas piece, centred on the origin, and moves
		// right by ratioLeft of the width; width 100, ratioLeft 0 and ratio 0.6 give left -50 and
		// right 10.
		float left = map.width * -0.5f + map.width * ratioLeft + info.offsetX;
		float right = left + map.width * ratio;
		float top = map.height * 0.5f;
		m_vertices[index++] = new Vector3(left, top + info.offsetY, depth);
		m_vertices[index++] = new Vector3(right, top + info.offsetY, depth);
		m_vertices[index++] = new Vector3(left, -top + info.offsetY, depth);
		m_vertices[index++] = new Vector3(right, -top + info.offsetY, depth);
		return index;
	}

	/// <summary>
	/// UV情報設定
	/// </summary>
	/// <param name="index">情報配列インデックス</param>
	/// <param name="uv">UV情報</param>
	/// <param name="ratio">割合</param>
	/// <param name="ratioLeft">割合オフセット</param>
	/// <returns>情報配列次インデックス</returns>
	private int SetUV(int index, Rect uv, float ratio, float ratioLeft = 0) {
		// UVs are trimmed in step with SetVertics, so the texture is cropped rather than squashed:
		// a ratio of 0.6 keeps the left 60% of the atlas rect.
		index *= 4;
		ratio = ratio - ratioLeft;

		uv.x += uv.width * ratioLeft;

		uv.width *= ratio;

		m_uv[index++] = new Vector2(uv.xMin, uv.yMax);
		m_uv[index++] = new Vector2(uv.xMax, uv.yMax);
		m_uv[index++] = new Vector2(uv.xMin, uv.yMin);
		m_uv[index++] = new Vector2(uv.xMax, uv.yMin);
		return index;
	}

	/// <summary>
	/// 頂点カラー設定
	/// </summary>
	/// <param name="index">情報配列インデックス</param>
	/// <param name="color">カラー</param>
	/// <returns>情報配列次インデックス</returns>
	private int SetColor(int index, Color color) {
		index *= 4;

		m_colors[index++] =
		m_colors[index++] =
		m_colors[index++] =
		m_colors[index++] = color;

		return index;
	}

	/// <summary>
	/// ゲージ情報設定
	/// </summary>
	/// <param name="data">ゲージ情報</param>
	public void SetGuageData(UIGuageData data) {
		if (data == null) {
			Debug.LogWarning("data is null");
			return;
		}

		m_data = data;

		// マテリアル更新
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		// Every quad is drawn with the atlas material, so all layers must come from that one
		// atlas.
		renderer.material = m_data.atlas.material;

		// メッシュフィルター更新
		if (m_mesh == null) {
			m_mesh = new Mesh();
			MeshFilter filter = GetComponent<MeshFilter>();
			filter.mesh = m_mesh;
		}

		// メッシュの情報配列の要素数が合っていなかったら新しく生成する
		int vertexCount = GetVertexCount(m_data);
		// Arrays, normals and triangles are rebuilt only when the quad count changes; data of the
		// same size reuses them, and only UpdateMesh rewrites their contents.
		if (m_vertices == null || m_vertices.Length != vertexCount) {
			m_vertices = new Vector3[vertexCount];
			m_uv = new Vector2[vertexCount];
			m_colors = new Color[vertexCount];
			for (int i = 0; i < m_colors.Length; ++i) {
				m_colors[i].r =
				m_colors[i].g =
				m_colors[i].b =
				m_colors[i].a = 0;
			}
			Vector3[] normals = new Vector3[vertexCount];
			for (int i = 0; i < normals.Length; ++i) {
				normals[i] = Vector3.forward;
			}
			// Two triangles per quad; the pattern is shifted by 4 after each copy, so two quads
			// give 0,1,2,2,1,3,4,5,6,6,5,7.
			int[] triangles = new int[]
			{
				0,1,2,
				2,1,3,
			};
			int[] indices = new int[vertexCount / 4 * triangles.Length];
			{
				int index = 0;
				while (index < indices.Length) {
					for (int ii = 0; ii < triangles.Length; ++ii) {
						indices[index++] = triangles[ii];
						triangles[ii] += 4;
					}
				}
			}
			m_mesh.vertices = m_vertices;
			m_mesh.uv = m_uv;
			m_mesh.colors = m_colors;
			m_mesh.normals = normals;
			m_mesh.triangles = indices;
		}

		// 初期化
		UpdateMesh();

		// 更新判定
		enabled = m_data != null && m_animationTime > 0f;
	}

	/// <summary>
	/// ゲージ情報取得
	/// </summary>
	/// <param name="data">ゲージ情報</param>
	/// <returns>頂点数</returns>
	private static int GetVertexCount(UIGuageData data) {
		int count = 0;
		if (!data.main.isEmpty) {
			++count;
		}
		if (!data.damage.isEmpty) {
			++count;
		}
		if (!data.bg.isEmpty) {
			++count;
		}
		if (data.flash) {
			++count;
		}
		return count * 4;
	}

	/// <summary>
	/// ゲージ値を初期化する
	/// </summary>
	/// <param name="ratio">ゲージ値</param>
	public void Init(float ratio) {
		// Loop gauges keep values outside 0..1 so that Update can wrap them; all others are
		// clamped.
		if (!m_loop) {
			ratio = Mathf.Clamp01(ratio);
		}
		m_main.Init(ratio);
		m_prev.Init(ratio);
		m_ratio = m_ratioPrev = ratio;
		// Zero remaining time means no animation, so Update stays off.
		m_animationDuration = m_animationTime = 0;
		// Init may run before any data is assigned, when there is no mesh to write yet.
		if (m_mesh) {
			UpdateMesh();
		}
		enabled = false;
	}

	/// <summary>
	/// ゲージ値を初期化する
	/// </summary>
	/// <param name="value">現在のゲージ値</param>
	/// <param name="max">最大ゲージ値</param>
	public void Init(int value, int max) {
		// A max of zero or less gives 0 instead of dividing by zero; 30 of 120 gives 0.25.
		Init(max > 0 ? (float)value / max : 0);
	}

	/// <summary>
	/// ゲージ値を設定する
	/// </summary>
	/// <param name="ratio">ゲージ値</param>
	public void SetRatio(float ratio) {
		// ゲージの割合を計算
		if (!m_loop) {
			ratio = Mathf.Clamp01(ratio);
		}

		// With per-change animation or flash, the main bar slides from where it is now, while the
		// damage bar is held at m_ratioPrev, which this path leaves unchanged.
		if (m_animation || (m_data != null && m_data.flash)) {
			// ループか演出が設定されていたら現在のバグゲージを引き継いでアニメーション
			m_main.from = m_main.current;
			m_main.to = ratio;

			m_prev.Init(m_ratioPrev);

		} else {
			// 初期化
			m_main.Init(ratio);

			// Otherwise the main bar jumps and the damage bar slides down to it; going from 0.8 to
			// 0.5 leaves a 0.3 strip that shrinks.
			m_prev.from = m_prev.current;
			m_prev.to = ratio;

			m_ratioPrev = ratio;
		}

		// An increase never leaves the damage bar behind: it snaps up to the new value.
		if (m_ratioPrev < ratio) {
			m_ratioPrev = ratio;
			m_prev.Init(ratio);
		}

		m_ratio = ratio;
		// In loop mode the time scales with the distance moved, so 2 s per full turn makes a 0.25
		// change take 0.5 s.
		m_animationDuration = m_loop ? m_decreaseDuration * Mathf.Abs(m_main.to - m_main.from) : m_decreaseDuration;
		m_animationTime = m_animationDuration;
		enabled = m_data != null && m_animationTime > 0f;
	}

	/// <summary>
	/// ゲージ値を設定する
	/// </summary>
	/// <param name="value">現在のゲージ量</param>
	/// <param name="max">最大ゲージ量</param>
	public void SetRatio(int value, int max) {
		SetRatio(max > 0 ? (float)value / max : 0);
	}

	/// <summary>
	/// ゲージ補正(ゲージ演出を即時決定する)
	/// </summary>
	public void Fix() {
		if (m_data == null || !m_data.flash) {
			return;
		}
		// Releases the held damage bar, which slides from the old m_ratioPrev to the target while
		// the main bar snaps there. m_ratioPrev then catches up so the next SetRatio starts from
		// here.
		m_prev.from = m_ratioPrev;
		m_prev.to = m_ratio;
		m_main.Init(m_ratio);
		m_animationDuration = m_loop ? m_decreaseDuration * Mathf.Abs(m_main.to - m_main.from) : m_decreaseDuration;
		m_animationTime = m_animationDuration;
		m_ratioPrev = m_ratio;
		enabled = m_data != null && m_animationTime > 0f;
	}

	/// <summary>
	/// 現在のゲージ割合
	/// </summary>
	public float currentRatio { get { return m_main.current; } }

	/// <summary>
	/// アニメーションをスキップします
	/// </summary>
	public void AnimationSkip() {
		// The next Update, if the component is enabled, computes progress 1, draws the end values
		// and disables itself.
		m_animationTime = 0;
	}

	/// <summary>
	/// ゲージアニメーション中?
	/// </summary>
	public bool isPlaying { get { return enabled; } }
}
