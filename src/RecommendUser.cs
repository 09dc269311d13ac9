/*
 * Describes a recommended user: the base user data plus a recommendation type and two values.
 * Import reads the base fields and then these three, and message turns them into a localized
 * sentence chosen by type.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RecommendUser : UserBase
{
	//----------------------------------------------
	// public
	//----------------------------------------------
	public int type;
	public int value1;
	public int value2;

	//----------------------------------------------
	// constructor
	//----------------------------------------------
	public RecommendUser() {}
	
	public RecommendUser(int userID)
	{
		m_userID = userID;
		// Name and comment start empty rather than null.
		m_name = m_comment = string.Empty;
	}
	
	public override void Clear ()
	{
		base.Clear ();
	}
	
	public void CopyTo(RecommendUser dst)
	{
		base.CopyTo(dst);
		dst.type = this.type;
		dst.value1 = this.value1;
		dst.value2 = this.value2;
	}
	
	public override void Import(CommandResult param)
	{
		base.Import (param);
		
		foreach (ComValue v in param)
		{
			switch (v.Key)
			{
				case "type":
					this.type = v.GetInt();
					break;
				case "value1":
					this.value1 = v.GetInt();
					break;
				case "value2":
					this.value2 = v.GetInt();
					break;
			}
		}
	}

	public string message
	{
		get
		{
			string retStr = string.Empty;
			string value1Str = this.value1.ToString();
			string value2Str = this.value2.ToString();
			// Each known type picks its own format and receives value1 and value2 as text; a type
			// not listed leaves the message empty.
			switch((UserRecommendType)this.type)
			{
				case UserRecommendType.TOTAL_KILL_TOP:
					retStr = Lang.Format(Lang.User.RECOMMEND_USER_TOTAL_KILL_TOP, value1Str, value2Str);
					break;

				case UserRecommendType.ENTRY_TOP:
					retStr = Lang.Format(Lang.User.RECOMMEND_USER_ENTRY_TOP, value1Str, value2Str);
					break;

				case UserRecommendType.MAX_DAMAGE:
					retStr = Lang.Format(Lang.User.RECOMMEND_USER_MAX_DAMAGE, value1Str, value2Str);
					break;

				case UserRecommendType.AREA_KILL_TOP:
					// For area ranking value2 is an area ID and is shown as that area's name when
					// the master area table has it, otherwise as the number.
					if (Work.db_master.area.ContainsKey(value2)) { value2Str= Work.db_master.area[value2].name; }
					retStr = Lang.Format(Lang.User.RECOMMEND_USER_AREA_KILL_TOP, value1Str, value2Str);
					break;

				case UserRecommendType.FOLLOW:
					retStr = Lang.Format(Lang.User.RECOMMEND_USER_FOLLOW, value1Str, value2Str);
					break;

				case UserRecommendType.FRIEND:
					retStr = Lang.Format(Lang.User.RECOMMEND_USER_FRIEND, value1Str, value2Str);
					break;
			}
			return retStr;
		}
	}

	/// <summary>
	/// type の区分 (type は int なので定数). 認識外ユーザー = フォローをすすめられたユーザー
	/// </summary>
	public static class Type
	{
		/// <summary>
		/// Shares the value of CSDEF.USER.RECOMMEND_USER_FOLLOW, so the int type field can be
		/// compared against this constant.
		/// </summary>
		public const int Unrecognized = CSDEF.USER.RECOMMEND_USER_FOLLOW;
	}
}
