/*
 * Shows the remaining semaphore count as a row of icons plus an optional label, and positions a
 * pole icon from the level's semaphore limit. Level data is read through AppManager; with no
 * current level, InitGraphics and SetButtonSelected do nothing.
 */
using System.Collections.Generic;
using LanreTec;
using TMPro;
using UnityEngine;

public class UIBuildTypeButton : UIButton
{
    [SerializeField]
    private TMP_Text m_CountLabel = null;
    
    public List<GameObject> SemaphoreIcons;

    public RectTransform PoleIcon;
    
    protected override void HandleInitialization()
    {
        base.HandleInitialization();

        this.SetButtonSelected(false);
    }

    public void InitGraphics()
    {
        if (AppManager.Instance.Game.LevelMgr.CurrentLevel != null)
        {
            int levelSemaphoreLimit = AppManager.Instance.Game.LevelMgr.CurrentLevel.Data.SemaphoreCount;
            // The pole moves 100 units right per allowed semaphore, starting from -300; for
            // example, a limit of 3 puts it at x = 0.
            this.PoleIcon.localPosition = new Vector3(-300f + (levelSemaphoreLimit*100f), 
            this.PoleIcon.localPosition.y, this.PoleIcon.localPosition.z);
        }
    }

    public void SetButtonSelected(bool set)
    {
        if (AppManager.Instance.Game.LevelMgr.CurrentLevel == null)
        {
            return;
        }

        float count = 0;
        
        if (set == true)
        {
            // While selected, one fewer icon is lit: with 3 semaphores left, only icons 0 and 1
            // stay active.
            count = AppManager.Instance.Game.LevelMgr.CurrentLevel.SemaphoreCount - 1;
        }
        else
        {
            count = AppManager.Instance.Game.LevelMgr.CurrentLevel.SemaphoreCount;
        }

        for (int i = 0; i < this.SemaphoreIcons.Count; i++)
        {
           this.SemaphoreIcons[i].SetActive(i < count); 
        }
    }

    public void SetCount(int count)
    {
        for (int i = 0; i < this.SemaphoreIcons.Count; i++)
        {
            this.SemaphoreIcons[i].SetActive(i < count);
        }
        
        if (m_CountLabel != null)
        {
            this.m_CountLabel.text = count.ToString();
        }
    }
}
