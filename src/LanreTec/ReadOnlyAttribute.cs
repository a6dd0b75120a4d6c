/*
 * Inspector hint: the field is shown but cannot be edited.
 */
using System;
using UnityEngine;

namespace LanreTec
{
	[AttributeUsage(AttributeTargets.Field)]
	public class ReadOnlyAttribute : PropertyAttribute
	{
	}
}
