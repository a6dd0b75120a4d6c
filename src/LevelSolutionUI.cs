/*
 * Offers save and load buttons for the current level's solution and keeps two labels in step with
 * whether the level data holds a stored solution. Start activates the object, sets the labels, and
 * binds the buttons and the level-loaded event. Saving re-runs the label check so the labels
 * reflect the new solution, and OnDestroy unbinds everything.
 */
using UnityEngine;
using TMPro;

using LanreTec;

public class LevelSolutionUI : AUIBehaviour
{
    [SerializeField]
    private UIButton m_SaveButton;
    [SerializeField]
    private UIButton m_LoadButton;

    [SerializeField]
    private TMP_Text m_NoSolutionExclamation;
    [SerializeField]
    private TMP_Text m_LoadMessage;
    private void Start()
    {
        gameObject.SetActive(true);
        CheckForSolution();
        
        // Each manager layer is tested in turn, so the level-loaded binding is skipped when any
        // layer is absent, while the button bindings below are always made.
        if (AppManager.Instance)
        {
            if (AppManager.Instance.Game)
            {
                if (AppManager.Instance.Game.LevelMgr)
                {
                    m_Binder.Bind<Level>(AppManager.Instance.Game.LevelMgr.OnLevelLoaded, HandleLevelLoaded);
                }
            }
        }

        m_Binder.Bind(m_SaveButton.OnClicked, SaveLevelSolution);
        m_Binder.Bind(m_LoadButton.OnClicked, LoadLevelSolution);
    }

    private void CheckForSolution()
    {
        if (AppManager.Instance)
        {
            if (AppManager.Instance.Game)
            {
                if (AppManager.Instance.Game.LevelMgr)
                {
                    if (AppManager.Instance.Game.LevelMgr.CurrentLevel != null)
                    {
                        LevelData levelData = AppManager.Instance.Game.LevelMgr.CurrentLevel.Data;
                        // The labels change only when both are assigned and the level has data;
                        // otherwise they keep their current state.
                        if (m_LoadMessage != null && m_NoSolutionExclamation != null && levelData != null)
                        {
                            // A non-empty solution string shows the load message and hides the
                            // no-solution exclamation; otherwise the two swap.
                            if (levelData.LevelSolution != string.Empty)
                            {
                                m_LoadMessage.gameObject.SetActive(true);
                                m_NoSolutionExclamation.gameObject.SetActive(false);
                            }
                            else
                            {
                                m_LoadMessage.gameObject.SetActive(false);
                                m_NoSolutionExclamation.gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
    }
    
    public void SaveLevelSolution()
    {
        if (AppManager.Instance)
        {
            AppManager.Instance.Audio.PlayUISFX(EUISFX.RegularButton);
            if (AppManager.Instance.Game)
            {
                if (AppManager.Instance.Game.LevelMgr)
                {
                    if (AppManager.Instance.Game.LevelMgr.CurrentLevel != null)
                    {
                        AppManager.Instance.Game.LevelMgr.SaveLevelSolution();
                    }
                }
            }
        }

        // Refreshes the labels after saving so the load message appears at once.
        CheckForSolution();
    }

    public void LoadLevelSolution()
    {
        if (AppManager.Instance)
        {
            AppManager.Instance.Audio.PlayUISFX(EUISFX.RegularButton);
            if (AppManager.Instance.Game)
            {
                if (AppManager.Instance.Game.LevelMgr)
                {
                    if (AppManager.Instance.Game.LevelMgr.CurrentLevel != null)
                    {
                        // The fail code from the load is discarded, and no message is shown for it
                        // here.
                        AppManager.Instance.Game.LevelMgr.LoadLevelSolution(out EFailCode code);
                    }
                }
            }
        }
    }

    private void HandleLevelLoaded()
    {
        CheckForSolution();
    }

    private void OnDestroy()
    {
        m_Binder.Unbind();
    }
}
