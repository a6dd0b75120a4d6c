/*
 * Menu panel holding three social-link buttons and a review button, each exposed through a
 * read-only property. On initialization, all four are initialized with true after the base panel
 * setup.
 */
using LanreTec;
using UnityEngine;

public class UIMenuBottomLeftPanel : AUIPanel
{
    [SerializeField]
    private UIButton m_SocialDiscordButton = null;
    
    [SerializeField]
    private UIButton m_SocialTwitterButton = null;
    
    [SerializeField]
    private UIButton m_SocialFacebookButton = null;

    [SerializeField]
    private UIButton m_ReviewButton = null;

    public UIButton SocialDiscordButton => m_SocialDiscordButton;
    public UIButton SocialTwitterButton => m_SocialTwitterButton;
    public UIButton SocialFacebookButton => m_SocialFacebookButton;
    public UIButton ReviewButton => m_ReviewButton;

    protected override void HandleInitialization()
    {
        base.HandleInitialization();

        // Unlike the in-game bottom panels, these buttons pass true to Initialize.
        this.m_SocialDiscordButton.Initialize(true);
        this.m_SocialTwitterButton.Initialize(true);
        this.m_SocialFacebookButton.Initialize(true);
        this.m_ReviewButton.Initialize(true);
    }
}
