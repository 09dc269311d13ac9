/*
 * Gives a boss part one outline material shared by its skinned mesh renderers, then swaps that
 * material's shader for glow effects. Awake builds the material and assigns it to every renderer.
 * OnEnable destroys any existing material and rebuilds it, and OnDestroy releases it. SetLighting
 * enters the glowing state, SyncBeat changes rim power only while glowing, and UnsetLighting
 * leaves that state. SetTexture needs a material, so it must follow Awake or OnEnable.
 */
using UnityEngine;

[System.Serializable]
public class BossPart {
	public string name;
	/// body,l_arm,l_leg,r_arm,r_legの5パーツ分
	[SerializeField]
	private SkinnedMeshRenderer[] smrs;
	/// パーツを狙うための目印用トランスフォーム
	public Transform ViewPoint;
	enum State{
		Normal,
		Brinking,
		Broken
	}
	private Material _material;
	private State _state;
	
	public void Awake () {
		Shader shader = Shader.Find("Custom/mobile_outline");
		_material = new Material (shader);
		_material.name = "enemy";
		_material.SetColor ("_Color", Color.white);
		foreach(var smr in smrs) {
			// All renderers share this one instance, so texture and shader changes reach every
			// listed mesh together.
			smr.material = _material;
		}
	}
	public void OnDestroy (){
		if (_material != null) {
			GameObject.DestroyImmediate (_material,true);
		}
	}
	public void OnEnable () {
		if (_material != null) {
			GameObject.DestroyImmediate (_material,true);
		}
		Awake ();
	}
	/// <summary>
	/// テクスチャを更新
	/// </summary>
	/// <param name="texture">Texture.</param>
	public void SetTexture(Texture texture){
		_material.mainTexture = texture;
	}
	/// <summary>
	/// シェーダーを発光に変更
	/// </summary>
	/// <param name="color">Color.</param>
	/// <param name="power">Power.</param>
	public void SetLighting(Color color,float power){
		_state = State.Brinking;
		_material.shader = Shader.Find("Custom/RimLighting");
		_material.SetColor ("_RimColor", color);
		_material.SetFloat ("_RimPower", power);
	}
	/// <summary>
	/// シェーダーを元の状態に復帰
	/// </summary>
	public void UnsetLighting(){
		if (_state == State.Brinking) {
			_state = State.Normal;
			// Switches to the texture-only shader rather than the outline shader Awake used.
			_material.shader = Shader.Find("Custom/only_texture");
		}
	}
	/// <summary>
	/// シェーダーのパワーを更新
	/// </summary>
	/// <param name="power">Power.</param>
	public void SyncBeat(float power){
		if (_state == State.Brinking) {
			_material.SetFloat ("_RimPower", power);
		}
	}
	/// <summary>
	/// Sets the mesh rendrer.
	/// </summary>
	/// <param name="meshdata">Meshdata.</param>
	public void SetMeshRendrer(Transform meshdata){
		// This sets no material, so a renderer replaced after Awake only gets one at the next
		// OnEnable.
		smrs = new SkinnedMeshRenderer[1];
		smrs[0] = new SkinnedMeshRenderer();
		smrs[0] = meshdata.gameObject.GetComponent<SkinnedMeshRenderer>();
	}
}
