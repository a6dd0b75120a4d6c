/*
 * Slides a hint button vertically between a shown y of 0 and a hidden y, keeping x where the
 * container started. Show and Hide flip m_Hidden, stop any running slide, and then either jump or
 * start ButtonSlide. ButtonSlide steps m_CalculatedPosition along the animation curve once per
 * physics step, and FixedUpdate copies that value onto the container. Initialize must run first so
 * the coordinates and curve length are set.
 */
using LanreTec;
using UnityEngine;

public class UIHintToaster : UIButton
{
    [SerializeField]
    private RectTransform m_AnimContainer = null;

    [SerializeField]
    private AnimationCurve m_AnimationCurve = null;

    private float m_XCord = 60f; 
    private float m_HideCord = 0f;
    /// <summary>
    /// Curve duration in seconds; it stays 1 when the curve has no keys.
    /// </summary>
    private float m_TimeStamp = 1f;
    
    private Coroutine m_CurrentCoroutine;

    private bool m_Hidden;

    private Vector2 m_CalculatedPosition;
    
    public void Initialize()
    {
        this.SetStartData();
        this.m_Hidden = true;
    }

    public void Show(bool force = false)
    {
        if (!m_Hidden)
        {
            return;
        }
        m_Hidden = false;
        
        if (m_CurrentCoroutine != null)
        {
            this.StopCoroutine(m_CurrentCoroutine);
        }

        if (force)
        {
            this.m_CalculatedPosition = new Vector2(this.m_XCord, 0);
            // A forced show only sets the target; FixedUpdate applies it on the next physics step.
            return;
        }

        m_CurrentCoroutine = StartCoroutine(this.ButtonSlide(true));
    }

    public void Hide(bool force = false)
    {
        // An already-hidden toaster is snapped to the hidden position without touching any running
        // slide.
        if (m_Hidden)
        {
            this.m_CalculatedPosition = new Vector2(this.m_XCord, this.m_HideCord);
            return;
        }
        m_Hidden = true;
        
        if (m_CurrentCoroutine != null)
        {
            this.StopCoroutine(m_CurrentCoroutine);
        }

        if (force)
        {
            this.m_CalculatedPosition = new Vector2(this.m_XCord, this.m_HideCord);
            return;
        }
        
        m_CurrentCoroutine = StartCoroutine(this.ButtonSlide(false));
    }

    private void SetStartData()
    {
        this.m_XCord = this.m_AnimContainer.anchoredPosition.x;
        int length = this.m_AnimationCurve.keys.Length;
        if (length > 0)
        {
            this.m_TimeStamp = this.m_AnimationCurve.keys[length - 1].time;
        }

        // The hidden offset is the container height plus 100; for example, a 120-high container
        // hides at y = 220.
        this.m_HideCord = this.m_AnimContainer.sizeDelta.y + 100;
        this.m_CalculatedPosition = new Vector2(this.m_XCord, this.m_HideCord);
    }

    private void FixedUpdate()
    {
        this.m_AnimContainer.anchoredPosition = this.m_CalculatedPosition;
    }

    private System.Collections.IEnumerator ButtonSlide(bool show)
    {
        float timer = 0f;
        
        var startPos = new Vector2(this.m_XCord, show ? this.m_HideCord : 0f);
        var endPos = new Vector2(this.m_XCord, show ? 0f : this.m_HideCord);

        while (timer <= this.m_TimeStamp)
        {
            // The curve is evaluated at elapsed seconds and used as the blend factor; the
            // assignment after the loop lands exactly on endPos whatever the last curve value was.
            this.m_CalculatedPosition = Vector2.Lerp(startPos, endPos, this.m_AnimationCurve.Evaluate(timer));

            timer += Time.fixedDeltaTime;

            yield return new WaitForFixedUpdate();
        }
        this.m_CalculatedPosition = endPos;
    }
}
