/*
 * Inspector hint: the field is shown only while the named bool field is true.
 */
using System;
using UnityEngine;

namespace LanreTec
{
	[AttributeUsage(AttributeTargets.Field)]
	public class ConditionalAttribute : PropertyAttribute
	{
		public ConditionalAttribute(string boolFieldName)
		{
		}
	}
}
