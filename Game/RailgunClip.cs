/*
 * A Loadable whose empty Update stands in for the base one, so the base proximity loading doesn't
 * run for this component.
 */
using UnityEngine;

public class RailgunClip : Loadable
{
	private void Update()
	{
	}
}
