/*
 * Keeps one shared dimming mesh while any filter is registered, placing it at the depth and layer
 * of the filter with the smallest depth. Filters register on Start and on later enables, and
 * unregister on disable or level load; once the last one leaves, the mesh fades out and the
 * reference is dropped.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[AddComponentMenu("UI/Filter")]
public class UIFilter : MonoBehaviour
{
	public enum Location {
		Relative,
		Absolute,
	}

	public Location			m_location;
	public float			m_depth;
	
	private	bool			m_start;

	// static members /////////////////////////////////////////////////////////
	
	private static	UIFilterMesh		s_mesh;
	private	static	List<UIFilter>		s_list		= new List<UIFilter>();

	private void Start()
	{
		m_start = true;
		Register(this);
	}

	private void OnEnable()
	{
		if (m_start)
			Register(this);
	}
	
	private void OnDisable()
	{
		Unregister(this);
	}

	private void OnLevelWasLoaded()
	{
		Unregister(this);
	}

	public float depth
	{
		// Absolute uses m_depth as it is; Relative adds it to world z, e.g. z 10 and m_depth -1
		// give 9.
		get { return (m_location == Location.Absolute) ? m_depth : transform.position.z + m_depth; }
	}

	private static void Register(UIFilter instance)
	{
		// Stops duplicates, so an enable that follows Start does not register the same filter
		// twice.
		if (s_list.Contains(instance))
			return;
		
		s_list.Add(instance);
		
		if (s_mesh == null)
			s_mesh	= UIFilterMesh.Create();
		
		var top		= GetTop();
		s_mesh.SetDepth(top.depth, top.gameObject.layer);
		s_mesh.FadeIn();
	}
	
	private static void Unregister(UIFilter instance)
	{
		s_list.Remove(instance);
		
		if (s_mesh != null) {
			var top	= GetTop();
			if (top == null) {
				s_mesh.FadeOut();
				s_mesh = null;
			} else {
				s_mesh.SetDepth(top.depth, top.gameObject.layer);
				s_mesh.FadeIn();
			}
		}
	}
	
	private static UIFilter GetTop()
	{
		UIFilter	top			= null;
		
		int count				= 0;
		// Destroyed entries are removed during the scan, and the index moves on only when nothing
		// was removed.
		while (count < s_list.Count) {
			UIFilter inst		= s_list[count];
			
			if (inst == null) {
				s_list.RemoveAt(count);
			} else {
				if (top == null || top.depth > inst.depth)
					top			= inst;
				++count;
			}
		}
		
		return top;
	}

	public static bool isExist
	{
		get { return s_mesh != null; }
	}

	public static void Inspect(Action<UIFilter> func)
	{
		s_list.ForEach(i => func(i));
	}
}
