/*
 * Scene-level owner of the story screen. It registers itself with AppManager, adds the UI manager
 * and story flow as modules, and holds two flags that the card states read and write.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode;

public class StoryManager : ASceneManager
{
    [SerializeField]
    Camera m_MainCamera;
    [SerializeField]
    StoryUIManager m_UIMgr;
    [SerializeField]
    StoryFlow m_Flow;
    [SerializeField]
    LevelSelectData m_SelectData;

    //Flag to indicate that the story card can be interacted with (can be swiped etc) if true
    bool m_IsStoryInteractable;

    public Camera MainCamera { get { return m_MainCamera; } }

    /// <summary>
    /// Defaults to true. When false, the card state hides the arrows and any change request exits
    /// to the menu.
    /// </summary>
    bool m_IsShuffleCardsOn = true;

    public StoryUIManager UIMgr { get { return m_UIMgr; } }

    public StoryFlow Flow { get { return m_Flow; } }

    public LevelSelectData LevelSelectData { get { return m_SelectData; } }

    public bool IsStoryInteractable { get { return m_IsStoryInteractable; } }
    public bool IsShuffleCardsOn { get { return m_IsShuffleCardsOn; } }

    private void Awake()
    {
        // Registration comes first, because the load state reads this manager through
        // AppManager.Instance.Story when it is entered.
        AppManager.Instance.RegisterStory(this);

        // Starts on the first world's story, so Worlds must not be empty.
        m_Flow.LoadStory(m_SelectData.Worlds[0].StoryData);
    }


    protected override void HandleInitialization()
    {
        AddModule(m_UIMgr);
        AddModule(m_Flow);
        m_SelectData.SetStoryCardsNumbers();
    }

    protected override void HandleUninitialization()
    {

    }

    public void SetIsStoryInteractable(bool value)
    {
        m_IsStoryInteractable = value;
    }
    public void SetIsShuffleCardsOn(bool value = true)
    {
        m_IsShuffleCardsOn = value;
    }
}
