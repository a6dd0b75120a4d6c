/*
 * Draws connecting lines between level-select buttons. Each call to AddLevelSelectLine creates one
 * LineRenderer from the prefab under the lines panel, with a material and name chosen by line
 * type, and remembers the button list it joins. Every LateUpdate, each line's vertices are moved
 * to its buttons' current world positions, in list order, so the lines follow buttons that move or
 * scroll. Lines are never removed here.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectLineDrawer : MonoBehaviour
{
    [SerializeField]
    private LineRenderer m_LineRendererPrefab;

    [SerializeField]
    private Transform m_LinesPanel;

    [SerializeField]
    private Material m_LevelLineMaterial;

    [SerializeField]
    private Material m_WorldLineMaterial;

    [SerializeField]
    private Material m_BonusLineMaterial;

    /// <summary>
    /// Pairs a line with the buttons whose positions become its vertices, in list order.
    /// </summary>
    private struct LineCollection
    {
        public LineRenderer Line;
        public List<AUILevelSelectButton> Buttons;

        public LineCollection(LineRenderer line, List<AUILevelSelectButton> buttons)
        {
            this.Line = line;
            this.Buttons = buttons;
        }
    }

    private List<LineCollection> m_LineCollections = new List<LineCollection>();

    /// <summary>
    /// The button list is kept by reference, not copied. Its count at this call fixes the line's
    /// positionCount.
    /// </summary>
    public void AddLevelSelectLine(List<AUILevelSelectButton> buttons, ELineType type)
    {
        List<AUILevelSelectButton> levelButtons = buttons;
        LineRenderer newLine = Instantiate(m_LineRendererPrefab, m_LinesPanel);
        newLine.material = GetMaterial(type);
        newLine.positionCount = buttons.Count;
        newLine.gameObject.name = GetLineTypeName(type);
        m_LineCollections.Add(new LineCollection(newLine, levelButtons));
    }

    private void DrawLines()
    {
        foreach (var collection in m_LineCollections)
        {
            for (int i = 0; i < collection.Buttons.Count; i++)
            {
                collection.Line.SetPosition(i, collection.Buttons[i].RectTransform.position);
            }
        }
    }

    /// <summary>
    /// LateUpdate runs after every Update, so button moves made earlier in the same frame appear in
    /// the lines that frame.
    /// </summary>
    private void LateUpdate()
    {
        DrawLines();
    }

    private Material GetMaterial(ELineType type)
    {
        switch (type)
        {
            case ELineType.Level:
                return m_LevelLineMaterial;
            case ELineType.World:
                return m_WorldLineMaterial;
            case ELineType.Bonus:
                return m_BonusLineMaterial;
            // Any type not listed falls back to the level material, while its name becomes
            // "Default".
            default:
                return m_LevelLineMaterial;
        }
    }

    private string GetLineTypeName(ELineType type)
    {
        switch (type)
        {
            case ELineType.Level:
                return "LevelLine";
            case ELineType.World:
                return "WorldLine";
            case ELineType.Bonus:
                return "BonusLine";
            default:
                return "Default";
        }
    }
}
