/*
 * Album entry that reuses equipment master data: Import fills the base fields first and then reads
 * the open and done flags, and CompareByAlbumNo sorts entries by albumNo.
 */
using UnityEngine;
using System;

public class AlbumData : EquipMaster
{
    public bool register;   // 所持
    public bool read;       // NEW!表示

    /// <summary>
    /// Keeps the last four decimal digits of the equipment ID, e.g. 123456 gives 3456.
    /// </summary>
    public int albumNo{get{return m_equipID % 10000;}}

    public override void Import(CommandResult param)
    {
        base.Import(param);
        foreach (var v in param)
        {
            switch (v.Key)
            {
                case "open": register = v.GetBool(); break;
                case "done": read = v.GetBool(); break;
            }
        }
    }

    public static int CompareByAlbumNo(AlbumData x, AlbumData y){return x.albumNo.CompareTo(y.albumNo);}
}
