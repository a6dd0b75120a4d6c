/*
 * Abstract panel type adding nothing to the base show, hide and fade behaviour.
 */
using UnityEngine;

namespace LanreTec
{
	public abstract class AUIPanel : AUIBehaviour
	{

	}
}
