/*
 * Sets a particle system's start color through its main module.
 */
using UnityEngine;

namespace LanreTec
{
	public static class ABParticleExt
	{
		public static void SetStartColor(this ParticleSystem.MainModule main, Color col)
		{
			main.startColor = col;
		}
	}
}
