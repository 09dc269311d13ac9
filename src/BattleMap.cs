/*
 * Holds the setup for one battle location: its forts, skybox, battle sound labels, environment
 * effect objects and a saved set of fog values. On Awake each fort is given its position in the
 * _Forts array as its id, so Forts[i].fortId ends up equal to i. CopyFogParam copies Unity's
 * global RenderSettings fog into the serialized fields, and SetFogParam writes those fields back,
 * so a map can carry its own fog and apply it later.
 */
using UnityEngine;

/// <summary>
/// バトル背景物の定義
/// ロケーション
/// </summary>
public class BattleMap : MonoBehaviour
{
    [SerializeField]
    BattleWall[] _Forts;
    [SerializeField]
    Material _skybox;
    [SerializeField]
    public string[] SoundLabelBattle;
    [SerializeField]
    public GameObject[] EnvironmentEffects;

    //  きり
    [SerializeField]
    bool _fogUse;
    [SerializeField]
    Color _fogColor;
    [SerializeField]
    FogMode _fogMode;
    [SerializeField]
    float _fogDensity;
    [SerializeField]
    float _fogStart;
    [SerializeField]
    float _fogEnd;

    /// <summary>
    /// 起動
    /// </summary>
    private void Awake( )
    {
        // The order of the inspector array decides each fort's id, so reordering _Forts changes
        // which id each fort gets.
        for( int iLoop = 0; iLoop < _Forts.Length; ++iLoop )
        {
            _Forts[ iLoop ].Init( iLoop );
        }
    }

    //  きり
    public void CopyFogParam()
    {
        _fogUse = RenderSettings.fog;
        _fogColor = RenderSettings.fogColor;
        _fogMode = RenderSettings.fogMode;
        _fogDensity = RenderSettings.fogDensity;
        _fogStart = RenderSettings.fogStartDistance;
        _fogEnd = RenderSettings.fogEndDistance;
    }

    //  きり
    public void SetFogParam()
    {
        RenderSettings.fog = _fogUse;
        RenderSettings.fogColor = _fogColor;
        RenderSettings.fogMode = _fogMode;
        RenderSettings.fogDensity = _fogDensity;
        RenderSettings.fogStartDistance = _fogStart;
        RenderSettings.fogEndDistance = _fogEnd;
    }

    public BattleWall[] Forts { get { return _Forts; } }
    public Material skybox { get { return _skybox; } }
}
