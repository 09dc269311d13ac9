/*
 * Avatar appearance plus the serial numbers of the equipped weapon, head and body items; copying,
 * clearing and importing handle the base appearance first and the three serials after it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EquipStyle : AvatarContext
{
    public int ArmsSerial = 0;
    public int HeadSerial = 0;
    public int BodySerial = 0;

    public EquipStyle() : base(){}
    public EquipStyle(EquipStyle src) : base(src)
    {
        ArmsSerial = src.ArmsSerial;
        HeadSerial = src.HeadSerial;
        BodySerial = src.BodySerial;
    }

    public void CopyTo(EquipStyle dst)
    {
        base.CopyTo(dst);
        dst.ArmsSerial = ArmsSerial;
        dst.HeadSerial = HeadSerial;
        dst.BodySerial = BodySerial;
    }

    public override void Clear()
    {
        base.Clear();
        ArmsSerial = HeadSerial = BodySerial = 0;
    }

    public override void Import(CommandResult param)
    {
        base.Import(param);
        // The weapon serial is read from hand_serial, and a missing key gives 0.
        ArmsSerial = param.GetInt("hand_serial", 0);
        HeadSerial = param.GetInt("head_serial", 0);
        BodySerial = param.GetInt("body_serial", 0);
    }

    /// <summary>
    /// Takes only appearance fields from another context and zeroes all three serials, so this
    /// style no longer refers to any owned item.
    /// </summary>
    public void SetStyle(AvatarContext style)
    {
        Body = style.Body;
        Face = style.Face;
        Head = style.Head;
        Arms = style.Arms;
        ArmsType = style.ArmsType;
        BodyType = style.BodyType;
        ArmsSerial = HeadSerial = BodySerial = 0;
    }
}
