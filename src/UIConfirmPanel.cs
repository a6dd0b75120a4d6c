/*
 * Exposes the confirm and cancel buttons assigned in the inspector so other code can react to
 * their clicks.
 */
using UnityEngine;

public class UIConfirmPanel : MonoBehaviour
{
    [SerializeField]
    private AUISettingsButton m_ConfirmButton;
    public AUISettingsButton ConfirmButton
    {
        get
        {
            return m_ConfirmButton;
        }
    }

    [SerializeField]
    private AUISettingsButton m_CancelButton;
    public AUISettingsButton CancelButton
    {
        get
        {
            return m_CancelButton;
        }
    }
}
