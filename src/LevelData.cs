/*
 * One level: its starting grid, build budgets, cars, camera, decoration, tutorials, test and the
 * stored solution.
 *
 * Grid format (LevelStructure, LevelSolution and the saved user input all use it): rows from
 * y = 0 (top) down, joined by '|' (LevelBuilder.ROW_SEPARATOR); each row holds its cells from
 * x = 0 rightwards, each cell as TileData.SerializeTileData writes it and ending in ';':
 *   type char, then '!' if removable, '\' if triple left turn, then for every type but Default and
 *   Obstacle the rail variant ('$' straight, '?' corner, '&' triple), then ',' rotation (empty = 0)
 *   ',' group id (empty = -1), then ',' value for each value, then ';'.
 *   A Default cell (no tile) is just its char and ';'.
 * Type chars (LevelBuilder.GetCharFromType): Default 'D', Empty 'E', Rail 'R', Semaphore 'S',
 * SemaphoreGizmo 'G', SwitchRail 'W', Tunnel 'T', Locomotive 'L', Barrier 'B',
 * PressurePlateRail 'P', CarSwap 'C', Station 'N', Obstacle 'O'.
 * The grid size is the number of rows and the longest row's cell count.
 * Example, a 3x2 grid: "L$,,,0;R$,,;E!$,,;|D;O,,,3;E!$,,;"
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelData : ScriptableObject
{
    public string LevelStructure = string.Empty;

    public int RailCount;
    public int SemaphoreCount;

    public List<CarData> Cars = new List<CarData>();

    public CameraData CameraData = new CameraData();
    public LevelDecorationData LevelDecorationData;
    public List<AUITutorialPanel> TutorialPanels = new List<AUITutorialPanel>();

    public bool NotPossibleFasterSolution;

    public string LevelSolution = string.Empty;

    public TestData Test = new TestData();

    [System.NonSerialized]
    private string m_LevelNum = string.Empty;

    /// <summary>
    /// The label shown for the level, such as "3-2"; set at run time by the level select data.
    /// </summary>
    public string LevelNum { get { return m_LevelNum; } }

    public void SetLevelNumber(string levelNum)
    {
        m_LevelNum = levelNum;
    }
}
