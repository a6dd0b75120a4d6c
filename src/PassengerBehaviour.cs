/*
 * Makes a passenger blink: it alternates between open eyes for m_OpenedEyesTimer seconds and
 * closed eyes for m_ClosedEyesTimer seconds. Blend shape 0 is set to 0 for open and 100 for
 * closed.
 */
using UnityEngine;

[ExecuteAlways]
public class PassengerBehaviour : MonoBehaviour
{
    //--- NonReorderable Fields ---//

    [SerializeField] private SkinnedMeshRenderer m_skinnedMeshRenderer;
    [SerializeField] private float m_ClosedEyesTimer;
    [SerializeField] private float m_OpenedEyesTimer;
    private bool m_OpenedEyes;
    private float m_Timer;

    //--- Unity Methods ---//

    private void FixedUpdate ()
    {
        // The weight is applied before the timer advances, so a state change shows on the next
        // fixed step.
        m_skinnedMeshRenderer.SetBlendShapeWeight(0, m_OpenedEyes ? 0f : 100f);

        m_Timer += Time.fixedDeltaTime;

        // The timer resets on every switch, so each phase is timed from its own start.
        if(m_OpenedEyes && m_Timer >= m_OpenedEyesTimer) 
        {
            m_Timer = 0f;
            m_OpenedEyes = false;
        }

        if (!m_OpenedEyes && m_Timer >= m_ClosedEyesTimer)
        {
            m_Timer = 0f;
            m_OpenedEyes = true;
        }
    }

}
