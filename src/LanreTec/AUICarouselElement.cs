/*
 * Concrete UI element with the base show, hide and fade behaviour and nothing added.
 */
using UnityEngine;

namespace LanreTec
{
	public class AUICarouselElement : AUIBehaviour
	{

	}
}
