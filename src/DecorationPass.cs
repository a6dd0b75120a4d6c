/*
 * Holds weighted decoration entries, each valid over a radius range, and reports which entries and
 * how much total weight apply at a given radius.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class DecorationObject
{
    public float RMin;
    public float RMax = 1f;

    public DecorationPrefab Prefab;

    public int Probability;
}

[Serializable]
public class DecorationPass
{
    public List<DecorationObject> Objects;
    public int Ratio = 1;

    public DecorationObject[] GetObjectsForRadius(float r)
    {
        // Both bounds are inclusive, so with the defaults RMin 0 and RMax 1, r = 0 and r = 1 both
        // match.
        return Objects.Where(d => r >= d.RMin && r <= d.RMax).ToArray();
    }

    public float GetProbabilitySumForRadius(float r)
    {
        return GetObjectsForRadius(r).Sum(d => d.Probability);
    }
}
