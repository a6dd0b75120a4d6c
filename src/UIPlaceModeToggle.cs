/*
 * Place/destroy toggle that shows the active mode with two marker objects and carries a count
 * label that can pulse. SetIsPlaceMode swaps the markers and, outside initialization, plays the
 * matching switch sound and a vibration. AnimateCounter starts a scale pulse whose direction
 * depends on the mode. FixedUpdate drives it as a small state machine: the label grows or shrinks
 * to a target, then eases back to 1.
 */
using LanreTec;
using TMPro;
using UnityEngine;

public class UIPlaceModeToggle : UIButton
{
    [SerializeField]
    private TMP_Text m_CountLabel = null;

    [SerializeField]
    private RectTransform m_CountLabelTransform = null;

    [SerializeField]
    private GameObject m_PlaceMarker = null;

    [SerializeField]
    private GameObject m_DestroyMarker = null;

    /// <summary>
    /// Enlarge and Shrink leave at most one of these flags set; reaching a target clears that flag
    /// and sets m_IsResetting.
    /// </summary>
    private bool m_IsEnlarging = false;
    private bool m_IsShrinking = false;
    private bool m_IsResetting = false;

    private const float ENLARGED_SCALE = 1.5f;
    private const float SHRINKED_SCALE = 0.5f;
    /// <summary>
    /// Each physics step covers 45% of the remaining distance. From 1 toward 1.5 the scale goes
    /// 1.225, 1.349, 1.417, 1.454, which is within 0.05 of the target and snaps.
    /// </summary>
    private const float SCALE_SPEED = 0.45f;
    
    protected override void HandleInitialization()
    {
        base.HandleInitialization();

        // Initialization shows the place marker without sound or vibration.
        this.SetIsPlaceMode(true, true);
    }

    public void SetCount(int count)
    {
        if (this.m_CountLabel != null)
        {
            this.m_CountLabel.text = count.ToString();
        }
    }

    public void SetIsPlaceMode(bool isPlaceMode, bool isInitialize = false)
    {
        if (!isInitialize)
        {
            if (!this.gameObject.scene.isLoaded)
            {
                // Prevents this from playing when changing scene
                return;
            }

            if (isPlaceMode)
            {
                AppManager.Instance.Audio.PlayUISFX(EUISFX.BuildSystemSwitchBuild);
                AppManager.Instance.Vibrations.ToggleBuildDeleteVibration();
            }
            else
            {
                AppManager.Instance.Audio.PlayUISFX(EUISFX.BuildSystemSwitchDestroy);
                AppManager.Instance.Vibrations.ToggleBuildDeleteVibration();
            }
        }
        
        this.m_PlaceMarker.SetActive(isPlaceMode);
        this.m_DestroyMarker.SetActive(!isPlaceMode);
    }

    public void AnimateCounter()
    {
        // Destroy mode grows the label; place mode shrinks it.
        if (!this.m_PlaceMarker.activeSelf)
        {
            this.Enlarge();
        }
        else
        {
            this.Shrink();
        }
    }

    private void Enlarge()
    {
        this.m_IsEnlarging = true;
        this.m_IsShrinking = false;
        this.m_IsResetting = false;
    }

    private void Shrink()
    {
        this.m_IsShrinking = true;
        this.m_IsEnlarging = false;
        this.m_IsResetting = false;
    }

    private void FixedUpdate()
    {
        // The reset block runs after these two, so a pulse that reaches its target starts easing
        // back within the same step.
        if (this.m_IsEnlarging)
        {
            var incSize = Mathf.Lerp(m_CountLabelTransform.localScale.x, ENLARGED_SCALE, SCALE_SPEED);
            this.m_CountLabelTransform.localScale = new Vector3(incSize, incSize, incSize);
            if (this.m_CountLabelTransform.localScale.x >= ENLARGED_SCALE - 0.05f)
            {
                this.m_CountLabelTransform.localScale = new Vector3(ENLARGED_SCALE, ENLARGED_SCALE, ENLARGED_SCALE);
                this.m_IsEnlarging = false;
                this.m_IsResetting = true;
            }
        }

        if (this.m_IsShrinking)
        {
            var decSize = Mathf.Lerp(m_CountLabelTransform.localScale.x, SHRINKED_SCALE, SCALE_SPEED);
            this.m_CountLabelTransform.localScale = new Vector3(decSize, decSize, decSize);
            if (this.m_CountLabelTransform.localScale.x <= SHRINKED_SCALE + 0.05f)
            {
                this.m_CountLabelTransform.localScale = new Vector3(SHRINKED_SCALE, SHRINKED_SCALE, SHRINKED_SCALE);
                this.m_IsShrinking = false;
                this.m_IsResetting = true;
            }
        }

        if (this.m_IsResetting)
        {
            var resetSize = Mathf.Lerp(m_CountLabelTransform.localScale.x, 1f, SCALE_SPEED);
            this.m_CountLabelTransform.localScale = new Vector3(resetSize, resetSize, resetSize);
            // Reset ends once the scale is within 0.05 of 1, then snaps to exactly 1.
            if (this.m_CountLabelTransform.localScale.x < 1f + 0.05f && this.m_CountLabelTransform.localScale.x > 1f - 0.05f)
            {
                this.m_CountLabelTransform.localScale = new Vector3(1f, 1f, 1f);
                this.m_IsResetting = false;
            }
        }
    }
}
