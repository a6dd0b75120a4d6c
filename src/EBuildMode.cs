/*
 * Building modes Select, Place, Destroy and Unplaceable, numbered from zero.
 */
using UnityEngine;

public enum EBuildMode : int
{
	Select,
	Place,
	Destroy,
	Unplaceable
}
