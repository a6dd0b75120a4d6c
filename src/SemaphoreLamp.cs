/*
 * Drives a two-sided signal lamp that blinks red toward waiting cars. Initialize must run first:
 * it collects per-renderer material instances and each lamp's child marker for the fake bloom,
 * then turns everything gray. A red TurnLight picks the half facing the car, or lights both halves
 * when a second car waits on the opposite side. FixedUpdate then alternates red between the two
 * lamps of each lit half, and a green request returns all state to gray.
 */
using System.Collections.Generic;
using UnityEngine;
using static UnityEngine.Mathf;
using static UnityEngine.Vector3;

[System.Serializable]
public class LampMeshRendererList
{
    /// <summary>
    /// Initialize reads indices 0 and 1, so each half needs at least two renderers.
    /// </summary>
    public List <MeshRenderer> MeshRenderers;
}

public class SemaphoreLamp : LanreTec.CachedMonoBehaviour
{
    /// <summary>
    /// These lists are indexed by half, 0 or 1.
    /// </summary>
    public List <LampMeshRendererList> LampHalfRenderers = new List <LampMeshRendererList>();
    public List <Transform>            LampHalfTransforms;
    public List <Transform>            FakeBloomPosition;
    public List <Transform>            FakeBloomTransforms;

    /// <summary>
    /// Filled as [half][lamp]; reading .material gives each renderer its own instance, so color
    /// changes stay on this lamp.
    /// </summary>
    private List<List<Material>> LampHalfMaterialsInstances = new List<List<Material>>();
    private List<List<Transform>> FakeBloomPositions = new List<List<Transform>>();

    /// <summary>
    /// Both at -1 means no half is chosen, and TurnLightsRed then returns early.
    /// </summary>
    private int  m_ActiveHalfIndex   = -1;
    private int  m_InactiveHalfIndex = -1;
    /// <summary>
    /// Becomes true only after the half indices are set, and FixedUpdate blinks only while it is
    /// true.
    /// </summary>
    private bool m_IsCarWaiting      = false;

    public Color GreenColor;
    public Color RedColor;
    public Color GrayColor;

    private float m_Timer;
    /// <summary>
    /// Seconds between switches; m_LampState picks which lamp of a half turns red next.
    /// </summary>
    private float m_LampBlinkLength = .45f;
    private bool  m_LampState;
    /// <summary>
    /// True when cars wait on both sides, lighting both halves in opposite phase.
    /// </summary>
    private bool  m_BothSidesLit = false;

    public void Initialize()
    {
        LampHalfMaterialsInstances.Add(new List<Material>());
        LampHalfMaterialsInstances.Add(new List<Material>());
        LampHalfMaterialsInstances[0].Add(LampHalfRenderers[0].MeshRenderers[0].material);
        LampHalfMaterialsInstances[0].Add(LampHalfRenderers[0].MeshRenderers[1].material);
        LampHalfMaterialsInstances[1].Add(LampHalfRenderers[1].MeshRenderers[0].material);
        LampHalfMaterialsInstances[1].Add(LampHalfRenderers[1].MeshRenderers[1].material);

        FakeBloomPositions.Add(new List<Transform>());
        FakeBloomPositions.Add(new List<Transform>());
        FakeBloomPositions[0].Add(LampHalfRenderers[0].MeshRenderers[0].transform.GetChild(0));
        FakeBloomPositions[0].Add(LampHalfRenderers[0].MeshRenderers[1].transform.GetChild(0));
        FakeBloomPositions[1].Add(LampHalfRenderers[1].MeshRenderers[0].transform.GetChild(0));
        FakeBloomPositions[1].Add(LampHalfRenderers[1].MeshRenderers[1].transform.GetChild(0));

        // y = -20 is the parking spot used throughout to take the bloom objects off the lamp.
        FakeBloomTransforms[0].position = Vector3.up * -20;
        FakeBloomTransforms[1].position = Vector3.up * -20;

        TurnLightsGray();
    }

    /// <summary>
    /// Half 1 faces the car when its forward dotted with the normalized direction is at least .501,
    /// an angle under about 60 degrees; otherwise half 0 does. If a car already waits and the new
    /// choice exactly swaps the stored halves, the indices stay and both sides light. Any other
    /// choice replaces the indices.
    /// </summary>
    public void TurnLight(Vector3 dirToCar, bool greenLight)
    {
        if (greenLight == true)
        {
            DeactivateLamp();
        }
        else
        {
            int activeIndex = 0;
            int inactiveIndex = 1;
            if (Vector3.Dot(LampHalfTransforms[1].forward, dirToCar.normalized) >= .501f)
            {
                activeIndex = 1;
                inactiveIndex = 0;
            }
            if (m_IsCarWaiting == true && m_ActiveHalfIndex == inactiveIndex && m_InactiveHalfIndex == activeIndex)
            {
                m_BothSidesLit = true;
            }
            else
            {
                m_ActiveHalfIndex = activeIndex;
                m_InactiveHalfIndex = inactiveIndex;
            }

            FakeBloomTransforms[0].gameObject.SetActive(true);
            FakeBloomTransforms[1].gameObject.SetActive(true);

            m_IsCarWaiting = true;
            TurnLightsRed();
        }
    }

    /// <summary>
    /// Flattens both halves to depth .4, grays all four materials and parks the bloom objects,
    /// leaving the blink state for DeactivateLamp to reset.
    /// </summary>
    public void TurnLightsGray()
    {
        LampHalfTransforms[0].localScale = new Vector3(1f, 1f, .4f);
        LampHalfTransforms[1].localScale = new Vector3(1f, 1f, .4f);

        LampHalfMaterialsInstances[0][0].color = GrayColor;
        LampHalfMaterialsInstances[0][1].color = GrayColor;
        LampHalfMaterialsInstances[1][0].color = GrayColor;
        LampHalfMaterialsInstances[1][1].color = GrayColor;

        FakeBloomTransforms[0].position = Vector3.up * -20;
        FakeBloomTransforms[1].position = Vector3.up * -20;
    }

    /// <summary>
    /// Setting the timer to the blink length makes the next FixedUpdate turn red at once rather
    /// than after a full interval.
    /// </summary>
    private void TurnLightsRed()
    {
        if (m_ActiveHalfIndex == -1 || m_InactiveHalfIndex == -1)
            return;

        if (m_BothSidesLit == false)
        {
            LampHalfTransforms[m_ActiveHalfIndex].localScale   = new Vector3(1f, 1f, 1f); ;
            LampHalfTransforms[m_InactiveHalfIndex].localScale = new Vector3(1f, 1f, .4f);

            m_Timer = m_LampBlinkLength;
        }
        else
        {
            LampHalfTransforms[0].localScale = new Vector3(1f, 1f, 1f);
            LampHalfTransforms[1].localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Clears the car flag first so FixedUpdate stops using the half indices that are reset to -1
    /// below.
    /// </summary>
    public void DeactivateLamp()
    {
        m_IsCarWaiting = false;
        TurnLightsGray();

        m_ActiveHalfIndex = -1;
        m_InactiveHalfIndex = -1;

        m_Timer            = 0;
        m_LampState        = false;
        m_BothSidesLit = false;
    }

    /// <summary>
    /// Lamps go gray when the timer reaches the blink length minus .1 and turn red again at the
    /// blink length. With a fixed step of .02 s, a timer reset to 0 passes .35 after 18 steps and
    /// .45 after 23, so the lamps stay dark for about five steps. When both checks pass on one
    /// step, the gray is overwritten by red.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_IsCarWaiting == true)
        {
            if (m_Timer >= m_LampBlinkLength - .1)
            {
                LampHalfMaterialsInstances[m_ActiveHalfIndex][0].color = GrayColor;
                LampHalfMaterialsInstances[m_ActiveHalfIndex][1].color = GrayColor;
                FakeBloomTransforms[m_ActiveHalfIndex].position = Vector3.up * -20;
                LampHalfMaterialsInstances[m_InactiveHalfIndex][0].color = GrayColor;
                LampHalfMaterialsInstances[m_InactiveHalfIndex][1].color = GrayColor;
                FakeBloomTransforms[m_InactiveHalfIndex].position = Vector3.up * -20;
            }

            if (m_Timer >= m_LampBlinkLength)
            {
                // One half lit: lamp 0 is red when m_LampState is true and lamp 1 otherwise, and
                // the bloom object follows the red lamp.
                if (m_BothSidesLit == false)
                {
                    if (m_LampState == true)
                    {
                        LampHalfMaterialsInstances[m_ActiveHalfIndex][0].color = RedColor;
                        LampHalfMaterialsInstances[m_ActiveHalfIndex][1].color = GrayColor;
                        FakeBloomTransforms[m_ActiveHalfIndex].position = FakeBloomPositions[m_ActiveHalfIndex][0].position;
                        FakeBloomTransforms[m_ActiveHalfIndex].localRotation = FakeBloomPositions[m_ActiveHalfIndex][0].localRotation;
                    }
                    else
                    {
                        LampHalfMaterialsInstances[m_ActiveHalfIndex][1].color = RedColor;
                        LampHalfMaterialsInstances[m_ActiveHalfIndex][0].color = GrayColor;
                        FakeBloomTransforms[m_ActiveHalfIndex].position = FakeBloomPositions[m_ActiveHalfIndex][1].position;
                        FakeBloomTransforms[m_ActiveHalfIndex].localRotation = FakeBloomPositions[m_ActiveHalfIndex][1].localRotation;
                    }
                }
                else
                {
                    // Both halves lit: each phase they use opposite lamps, so while the active
                    // half shows lamp 0 the other shows lamp 1.
                    if (m_LampState == true)
                    {
                        LampHalfMaterialsInstances[m_ActiveHalfIndex][0].color = RedColor;
                        LampHalfMaterialsInstances[m_ActiveHalfIndex][1].color = GrayColor;
                        LampHalfMaterialsInstances[m_InactiveHalfIndex][1].color = RedColor;
                        LampHalfMaterialsInstances[m_InactiveHalfIndex][0].color = GrayColor;
                        FakeBloomTransforms[m_ActiveHalfIndex].position = FakeBloomPositions[m_ActiveHalfIndex][0].position;
                        FakeBloomTransforms[m_ActiveHalfIndex].localRotation = FakeBloomPositions[m_ActiveHalfIndex][0].localRotation;
                        FakeBloomTransforms[m_InactiveHalfIndex].position = FakeBloomPositions[m_InactiveHalfIndex][1].position;
                        FakeBloomTransforms[m_InactiveHalfIndex].localRotation = FakeBloomPositions[m_InactiveHalfIndex][1].localRotation;
                    }
                    else
                    {
                        LampHalfMaterialsInstances[m_ActiveHalfIndex][1].color = RedColor;
                        LampHalfMaterialsInstances[m_ActiveHalfIndex][0].color = GrayColor;
                        LampHalfMaterialsInstances[m_InactiveHalfIndex][0].color = RedColor;
                        LampHalfMaterialsInstances[m_InactiveHalfIndex][1].color = GrayColor;
                        FakeBloomTransforms[m_ActiveHalfIndex].position = FakeBloomPositions[m_ActiveHalfIndex][1].position;
                        FakeBloomTransforms[m_ActiveHalfIndex].localRotation = FakeBloomPositions[m_ActiveHalfIndex][1].localRotation;
                        FakeBloomTransforms[m_InactiveHalfIndex].position = FakeBloomPositions[m_InactiveHalfIndex][0].position;
                        FakeBloomTransforms[m_InactiveHalfIndex].localRotation = FakeBloomPositions[m_InactiveHalfIndex][0].localRotation;
                    }
                }
                // Resetting the timer and flipping the state makes the next lit phase use the
                // other lamp.
                m_Timer = 0;
                m_LampState = !m_LampState;
            }
            m_Timer += Time.fixedDeltaTime;
        }
    }
}
