/*
 * Describes one fort on the battle map: its flag color and flag anchors, its start and vanguard
 * transforms, its weapon anchors, and avatar and boss positions for each round. Its id comes from
 * Init, which the map calls in array order. Point lookups pick a set from _avaterPoints by rounds
 * remaining, roundNumberMax minus roundNumber with a floor of zero, so set 0 serves the final
 * round. MakeFlag attaches a flag sprite animation, in the chosen color, to every flag anchor.
 */
using System;
using UnityEngine;

/// <summary>
/// バトル砦
/// </summary>
public class BattleWall : MonoBehaviour
{
    [Serializable]
    protected class AvaterPoint
    {
        [SerializeField]
        Vector3[] _pointData;
        [SerializeField]
        Vector3[] _bossPoint;

        public Vector3[] pointData { get { return _pointData; } }
        public Vector3[] bossPoint { get { return _bossPoint; } }
    }

    [SerializeField]
    BATTLE_FLAG_COLOR _flagColor;
    [SerializeField]
    Transform[] _flagPoints;
    [SerializeField]
    Transform _startPoint;
    [SerializeField]
    Transform _vanguardPoint;
    [SerializeField]
    AvaterPoint[] _avaterPoints;
    [SerializeField]
    Vector3 _BossAttackCameraPoint;
    [SerializeField]
    Transform[] _weaponPoint;

    int _fortId;

	public void Init( int fortId )
    {
        _fortId = fortId;
    }

    public BATTLE_FLAG_COLOR flagColor { get { return _flagColor; } }
    public int fortId { get { return _fortId; } }
    public Transform startPoint { get { return _startPoint; } }
    public Transform vanguardPoint { get { return _vanguardPoint; } }
    public Vector3 bossAttackCameraPoint { get { return _BossAttackCameraPoint; } set { _BossAttackCameraPoint = value; } }

    public Vector3 GetAvaterPoint( int index  )
    {
        // For example, roundNumberMax 3 and roundNumber 1 select set 2, and a roundNumber past the
        // max selects set 0. An index past the end of the set returns the fort's own position and
        // logs a warning.
        if( index >= _avaterPoints[System.Math.Max(0, Work.battleData.roundNumberMax - Work.battleData.roundNumber)].pointData.Length )
        {
            Debug.LogWarning( "GetAvaterPoint error." );
            return this.transform.position;
        }

        return _avaterPoints[System.Math.Max(0, Work.battleData.roundNumberMax - Work.battleData.roundNumber)].pointData[ index ];
    }

    public int GetAvaterPointCount()
    {
        return _avaterPoints[System.Math.Max(0, Work.battleData.roundNumberMax - Work.battleData.roundNumber)].pointData.Length;
    }

    public Vector3 GetBossPoint( int index_id = 0 )
    {
        // An index past the end of the boss points falls back to the set's first boss point.
        if (_avaterPoints[System.Math.Max(0, Work.battleData.roundNumberMax - Work.battleData.roundNumber)].bossPoint.Length > index_id) {
            return _avaterPoints[System.Math.Max(0, Work.battleData.roundNumberMax - Work.battleData.roundNumber)].bossPoint[index_id];
        }
        return _avaterPoints[System.Math.Max(0, Work.battleData.roundNumberMax - Work.battleData.roundNumber)].bossPoint[0];
    }

    public Vector3 GetBossPoint(int index_id, int round_number)
    {
        // Here the caller gives the set index directly; a negative value selects set 0.
        return _avaterPoints[System.Math.Max(0, round_number)].bossPoint[index_id];
    }

    /// <summary>
    /// デフォルトカメラ用パラメタを取得する
    /// </summary>
    public DefaultCameraParameter cameraParam
    {
        get
        {
            // The child search runs on every access. The result may be null, in which case a
            // warning is logged and null is returned.
            DefaultCameraParameter cameraParam = GetComponentInChildren<DefaultCameraParameter>();

            if( cameraParam == null )
            {
                Debug.LogWarning( "DefaultCameraParameter not found. " + gameObject );
            }

            return cameraParam;
        }
    }

    /// <summary>
    /// フラグ表示
    /// </summary>
    public void MakeFlag( BATTLE_FLAG_COLOR flag_color )
    {
        SsSpriteContext ssEffect = new SsSpriteContext();		// SpriteManagerコンテキストを準備
        ssEffect.name = "flags";								// このコンテキストの名前を設定（複数のオブジェクトで同じコンテキストを使い回すと管理が紛らわしくなるので）
         
        switch (flag_color) {
            default:
            // Any color not listed falls through to blue through the default label.
            case BATTLE_FLAG_COLOR.BLUE: ssEffect.anim[0].name = "Ssa/ef_flag_blue_ssa"; break;
            case BATTLE_FLAG_COLOR.RED: ssEffect.anim[0].name = "Ssa/ef_flag_red_ssa"; break;
            case BATTLE_FLAG_COLOR.GREEN: ssEffect.anim[0].name = "Ssa/ef_flag_green_ssa"; break;
        }

        // 砦旗の数だけ繰り返し
        foreach( Transform transPoint in _flagPoints )
        {
            transPoint.gameObject.SetActive( true );
            Sprite sprite = SpriteManager.Attach<Sprite>(transPoint.gameObject, ssEffect, true, true);
            // Each flag gets a random start delay of 0 to 2.
            sprite.dispWait = UnityEngine.Random.Range(0f, 2f);
        }
    }
    public Vector3 GetWeaponPoint(int weaponID)
    {
        // Weapon ids start at 1: id 1 reads _weaponPoint[0], and id 0 returns the world origin.
        if (weaponID == 0) { return new Vector3(0, 0, 0); }
        return _weaponPoint[weaponID - 1].position;
    }
}
