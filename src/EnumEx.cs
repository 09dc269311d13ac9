/*
 * Tests whether a value equals any member of enum T by scanning every member in turn.
 */
using System;

public static class EnumEx
{
	public static bool IsDefined<T> (object value)
	{
		foreach (T e in Enum.GetValues (typeof(T))) {
			if (e.Equals ((T)value)) {
				return true;
			}
		}
		return false;
	}
}
