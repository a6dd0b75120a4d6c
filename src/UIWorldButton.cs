/*
 * Shows one world in the menu's world row, labelled with its override ID or its 1-based index. Its
 * colors reflect whether it is selected and whether the save has unlocked it. SetWorld stores the
 * world and its successor, paints the initial state and subscribes to the button click and to the
 * level-select panel's force-unlock and save-clear events. Each of those events repaints through
 * CheckSelection, which keeps the current selection state. A click is re-raised with the world
 * attached.
 */
using LanreTec;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIWorldButton : AUIBehaviour
{
	//--- NonReorderable Fields ---//

	public readonly AEvent<WorldData> OnMenuWorldButtonClicked = new AEvent<WorldData>();

	/// <summary>
	/// The four colors form a selected/unlocked grid that Select and Deselect choose from.
	/// </summary>
	[SerializeField] private UnityEngine.Color m_ColDeselected = UnityEngine.Color.white;
	[SerializeField] private UnityEngine.Color m_ColSelected = UnityEngine.Color.cyan;

	[SerializeField] private UnityEngine.Color m_ColDeselectedLocked = UnityEngine.Color.gray;
	[SerializeField] private UnityEngine.Color m_ColSelectedLocked = UnityEngine.Color.blue;

	[SerializeField] private UIButton m_Button;
	[SerializeField] private TextMeshProUGUI m_Text;

	[SerializeField] private Image m_LineL;
	[SerializeField] private Image m_LineR;
	[SerializeField] private Image m_Ring;
	[SerializeField] private Image m_AdditionalBG;

	//--- Reorderable Fields ---//
	public WorldData CurrWorld { get; private set; }
	public int WorldIndex { get; private set; }
	/// <summary>
	/// Used to color the right-hand line, which leads to the following world; null for the last
	/// world.
	/// </summary>
	private WorldData m_NextWorld;

	private bool m_IsUnlocked;
	private bool m_IsSelected;

	//--- Public Methods ---//

	public void SetWorld(WorldData currWorld, WorldData nextWorld, int index)
	{
		CurrWorld = currWorld;
		m_NextWorld = nextWorld;
		WorldIndex = index;

		// With no override ID the label is the position plus one, so index 0 shows "1".
		if (string.IsNullOrEmpty(CurrWorld.OverrideID))
			m_Text.text = (WorldIndex + 1).ToString();
		else
			m_Text.text = CurrWorld.OverrideID;

		// Base-content worlds keep the image's own color; only other content types get the
		// palette's modifier.
		if (currWorld.ContentID != EContentID.Base)
			m_AdditionalBG.color = currWorld.WorldPalette.LevelSelect.DLCBackgroundModifier;

		// Runs after the fields above are set, because it reads CurrWorld and m_NextWorld.
		CheckSelection();

		m_Binder.Bind(m_Button.OnClicked, HandleButtonClicked);

		var selectPanel = AppManager.Instance.Menu.UIMgr.LevelSelectPanel;

		m_Binder.Bind(selectPanel.OnForceUnlockLevels, HandleUnlockAllLevelsUpdated);
		m_Binder.Bind(selectPanel.OnSaveClear, HandleSaveClear);
	}

	private void HandleSaveClear()
	{
		CheckSelection();
	}

	//--- Event Handlers ---//

	private void HandleButtonClicked()
	{
		OnMenuWorldButtonClicked.Invoke(CurrWorld);
	}

	//--- Deselect Methods ---//

	private void CheckSelection(bool forceUnlock = false)
	{
		SaveManager save = AppManager.Instance.Save;

		m_IsUnlocked = save.IsWorldUnlocked(CurrWorld);
		UnityEngine.Color backCol = save.IsWorldUnlocked(CurrWorld, true) ? m_ColDeselected : m_ColDeselectedLocked;

		bool futureUnlocked = m_IsUnlocked;

		// When there is no next world, the right line falls back to the current world's own unlock
		// state.
		if (m_NextWorld != null)
			futureUnlocked = save.IsWorldUnlocked(m_NextWorld, true);

		if (m_IsSelected)
			Select(forceUnlock);
		else
			Deselect(forceUnlock);

		m_LineL.color = backCol;
		m_LineR.color = futureUnlocked ? m_ColDeselected : m_ColDeselectedLocked;
	}

	public void Deselect(bool forceUnlock = false)
	{
		m_IsSelected = false;

		UnityEngine.Color col;
		// forceUnlock paints unlocked colors even while the save still reports the world as
		// locked.
		if (m_IsUnlocked || forceUnlock) col = m_ColDeselected;
		else col = m_ColDeselectedLocked;

		m_Text.color = col;
		m_Ring.color = col;
	}

	public void Select(bool forceUnlock = false)
	{
		m_IsSelected = true;

		UnityEngine.Color col;
		if (m_IsUnlocked || forceUnlock) col = m_ColSelected;
		else col = m_ColSelectedLocked;

		m_Text.color = col;
		m_Ring.color = col;
	}

	private void HandleUnlockAllLevelsUpdated()
	{
		// The debug unlock-all setting is passed as forceUnlock, so turning it off repaints with
		// the real save state.
		CheckSelection(AppManager.Instance.Settings.DEBUG_UnlockAll);
	}
}
