/*
 * Shows a set of arrow buttons over one level-select button so its layout offset can be nudged one
 * grid step at a time. Each nudge records the button and its previous offset on an undo stack, and
 * pressing Z pops the stack and restores the last one. After every change, the panel redraws its
 * buttons and the navigator moves back over its button. Visibility follows the panel's
 * IsButtonNavigationOn flag, so Initialize must supply the panel before SetActive or any move
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanreTec;

public class UIButtonNavigator : AUIBehaviour
{
    [SerializeField]
    private UIButton m_ButtonRight;

    [SerializeField]
    private UIButton m_ButtonLeft;

    [SerializeField]
    private UIButton m_ButtonUp;

    [SerializeField]
    private UIButton m_ButtonDown;

    [SerializeField]
    private AUILevelSelectButton m_Button;
    public AUILevelSelectButton Button
    {
        get
        {
            return m_Button;
        }
    }

    private struct ButtonUndoData
    {
        public AUILevelSelectButton Button;
        public Vector2Int Offset;

        public ButtonUndoData(AUILevelSelectButton button, Vector2Int off)
        {
            this.Button = button;
            this.Offset = off;
        }
    }
    private UILevelSelectPanel m_LevelSelectPanel;

    private Stack<ButtonUndoData> m_UndoData = new Stack<ButtonUndoData>();

    private bool m_IsActive;

    protected override void Awake()
    {
        base.Awake();
        m_Binder.Bind(m_ButtonRight.OnClicked, MoveRight);
        m_Binder.Bind(m_ButtonLeft.OnClicked, MoveLeft);
        m_Binder.Bind(m_ButtonUp.OnClicked, MoveUp);
        m_Binder.Bind(m_ButtonDown.OnClicked, MoveDown);
        // Starts hidden; only SetActive, through Initialize or AssignButton, can show it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Turning navigation off always hides the navigator. Turning it on shows it only when a button
    /// is assigned, and otherwise leaves the active state as it is.
    /// </summary>
    public void SetActive()
    {
        m_IsActive = m_LevelSelectPanel.IsButtonNavigationOn;
        if (!m_IsActive || m_Button != null)
        {
            gameObject.SetActive(m_IsActive);
        }
    }

    public void Initialize(UILevelSelectPanel panel)
    {
        m_LevelSelectPanel = panel;
        SetActive();
    }

    private void MoveRight()
    {
        ChangeVector(new Vector2Int(1, 0));
    }

    private void MoveLeft()
    {
        ChangeVector(new Vector2Int(-1, 0));
    }

    private void MoveUp()
    {
        ChangeVector(new Vector2Int(0, 1));
    }

    private void MoveDown()
    {
        ChangeVector(new Vector2Int(0, -1));
    }

    private void RefreshButtonPos()
    {
        m_LevelSelectPanel.RedrawLevelSelectButtons();
        RefreshSelf();
    }

    /// <summary>
    /// Reads the offset stored in the level select data before calling SetOffset, so the undo entry
    /// keeps the value that held before this step. Needs a non-null m_Button.
    /// </summary>
    private void ChangeVector(Vector2Int vec)
    {
        LevelSelectData data = AppManager.Instance.Menu.LevelSelectData;
        LevelData level = m_Button.Level;
        Vector2Int oldOffset = data.GetWorld(level).GetLevelOffset(level);
        m_Button.SetOffset(vec);
        m_UndoData.Push(new ButtonUndoData(m_Button, oldOffset));
        RefreshButtonPos();
    }

    /// <summary>
    /// Entries come off newest first, and an empty stack does nothing. If the navigator has moved
    /// to another button since the change, it is reassigned first, so the old offset goes back to
    /// the button that was changed.
    /// </summary>
    private void UndoVectorChange()
    {
        if (m_UndoData.Count > 0)
        {
            var lastChange = m_UndoData.Pop();
            if (m_Button != lastChange.Button)
            {
                AssignButton(lastChange.Button);
            }
            m_Button.SetOffset(lastChange.Offset);
            RefreshButtonPos();
        }
    }

    public void RefreshSelf()
    {
        if (m_Button != null)
        {
            // Copies the button's anchored position so the arrows sit over it. Nothing happens
            // while no button is assigned.
            RectTransform.anchoredPosition = m_Button.RectTransform.anchoredPosition;
        }
    }

    public void AssignButton(AUILevelSelectButton button)
    {
        m_Button = button;
        SetActive();
        RefreshSelf();
    }

    protected override void Update()
    {
        base.Update();
        // Undo is polled from the keyboard each frame, independent of the arrow buttons.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            UndoVectorChange();
        }
    }

    /// <summary>
    /// Runs in the editor when inspector values change, so a newly assigned button is followed at
    /// once.
    /// </summary>
    private void OnValidate()
    {
        RefreshSelf();
    }
}
