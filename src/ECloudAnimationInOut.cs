/*
 * Directions by which a cloud animation enters or leaves, numbered from zero.
 */
using UnityEngine;

public enum ECloudAnimationInOut : int
{
	LeftToRight,
	TopToBottom,
	BottomToTop,
	RightToLeft
}
