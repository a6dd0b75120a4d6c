/*
 * Builds the menu's world selector and forwards its clicks outward as events. GenerateTopPanel
 * creates one button per world between the two shuffle buttons. A world click raises
 * OnWorldButtonClicked with that world's data, and the shuffle buttons raise
 * OnWorldShuffleButtonClicked with -1 or +1. HighlightWorldButton keeps a single selected button
 * by deselecting the previous one. GenerateTopPanel sets the audio manager, so it must run before
 * a highlight that plays sound.
 */
using System.Collections.Generic;
using LanreTec;
using UnityEngine;

public class UIMenuTopPanel : AUIPanel
{
    [SerializeField]
    private UIButton m_LeftShuffleButton = null;
    
    [SerializeField]
    private UIButton m_RightShuffleButton = null;

    [SerializeField]
    private UIWorldButton m_WorldButtonPrefab = null;

    public readonly AEvent<WorldData> OnWorldButtonClicked = new AEvent<WorldData>();
    public readonly AEvent<int> OnWorldShuffleButtonClicked = new AEvent<int>();

    private List<UIWorldButton> m_WorldButtons = new List<UIWorldButton>();
    
    private UIWorldButton m_CurrentButton;

    private AudioManager m_Audio;

    public void GenerateTopPanel(LevelSelectData lsData)
    {
        this.m_Binder.Bind(this.m_LeftShuffleButton.OnClicked, this.HandleLeftShuffleClicked);
        this.m_Binder.Bind(this.m_RightShuffleButton.OnClicked, this.HandleRightShuffleClicked);
        
        for (int i = 0; i < lsData.Worlds.Count; i++)
        {
            // Buttons are appended to m_WorldButtons, so index i matches world i only when the
            // list starts empty.
            this.m_WorldButtons.Add(Instantiate(this.m_WorldButtonPrefab, this.transform));

            var currWorld = lsData.Worlds[i];

            WorldData nextWorld = null; 
            // The last world gets a null next world.
            if (i < lsData.Worlds.Count - 1)
                nextWorld = lsData.Worlds[i + 1];

            var button = this.m_WorldButtons[i];
            button.Initialize(true);
            // Each button gets its world, the following world and its index; with three worlds,
            // the third gets null and 2.
            button.SetWorld(currWorld, nextWorld, i);

            this.m_Binder.Bind(button.OnMenuWorldButtonClicked, this.HandleWorldMenuButtonClicked);
        }

        // New buttons are instantiated as the last children, so the right shuffle button is moved
        // back after them to stay at the end.
        this.m_RightShuffleButton.transform.SetAsLastSibling();

        this.m_Audio = AppManager.Instance.Audio;
    }

    private void HandleRightShuffleClicked()
    {
        this.OnWorldShuffleButtonClicked.Invoke(1);
    }
    
    private void HandleLeftShuffleClicked()
    {
        this.OnWorldShuffleButtonClicked.Invoke(-1);
    }

    private void HandleWorldMenuButtonClicked(WorldData world)
    {
        this.OnWorldButtonClicked.Invoke(world);
    }

    public void HighlightWorldButton(WorldData world, bool playSound)
    {
        foreach (var button in this.m_WorldButtons)
        {
            // Worlds are matched by reference; a world with no button leaves the current selection
            // unchanged.
            if (button.CurrWorld == world)
            {
                if (this.m_CurrentButton != null)
                {
                    this.m_CurrentButton.Deselect(false);
                }
                button.Select(false);
                this.m_CurrentButton = button;
                
                if (playSound)
                {
                    this.m_Audio.PlayMenuUISFX(EMenuUISFX.WorldSelect);
                    AppManager.Instance.Vibrations.ButtonClickVibration();
                }
                
                return;
            }
        }
    }
}
