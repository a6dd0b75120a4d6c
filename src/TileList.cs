/*
 * An asset that maps tile types to prefabs and holds the car and hint prefabs plus source
 * materials. CopyMaterials builds runtime copies of those materials, applies the palette's channel
 * data, hint color and render queues, and stores them in the Copy fields. Tiles such as
 * StationTile read the Copy fields, so CopyMaterials must run before them. Each call replaces the
 * copies with new instances and leaves the source assets untouched.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(fileName = "TileList", menuName = "TrainConnector/Tile List", order = 100)]
public class TileList : ScriptableObject {
  /// <summary>
  /// Within Unity's ordering lower queues draw first, so wood and indestructible planks at 1400
  /// render before metal at 1900.
  /// </summary>
  private const int METAL_RENDER_QUEUE = 1900;
  private const int WOOD_RENDER_QUEUE = 1400;

  public IDictionary<ETileType, ATile> TileDictionary {
    get {
      return m_TileDictionary;
    }
    set {
      // The setter copies into the existing serialized dictionary instead of replacing the field.
      m_TileDictionary.CopyFrom(value);
    }
  }
  [SerializeField]
  private TileTypeDictionary m_TileDictionary;

  public Car CarPrefab;
  public HintTile HintTile;

  [SerializeField]
  private Material MatMetal;
  [SerializeField]
  private Material MatWood;
  [SerializeField]
  private Material MatIndestructible;
  [SerializeField]
  private Material MatHintTile;
  [SerializeField]
  private Material MatPlatform;
  [SerializeField]
  private Material MatPlatform2;
  [SerializeField]
  private Material MatPassenger;

  [SerializeField]
  private Material MatLocomotive_L0;

  [SerializeField]
  private Material MatLocomotive_L1;

  /// <summary>
  /// These are hidden from the Inspector and filled only at runtime by CopyMaterials.
  /// </summary>
  [HideInInspector]
  public Material MatMetalCopy;
  [HideInInspector]
  public Material MatWoodCopy;
  [HideInInspector]
  public Material MatIndestructibleCopy;
  [HideInInspector]
  public Material MatHintTileCopy;
  [HideInInspector]
  public Material MatPlatformCopy;
  [HideInInspector]
  public Material MatPlatform2Copy;
  [HideInInspector]
  public Material MatPassengerCopy;
  [HideInInspector]
  public Material MatLocomotive_L0_Copy;
  [HideInInspector]
  public Material MatLocomotive_L1_Copy;

  /// <summary>
  /// new Material(source) clones each asset. Metal and wood share RailDefaultChannels, the hint
  /// copy gets only its color, and locomotives 0 and 1 use CarChannels and CarChannels2.
  /// </summary>
  public void CopyMaterials(WorldPalette palette) {
    MatMetalCopy = new Material(MatMetal);
    MatWoodCopy = new Material(MatWood);
    MatIndestructibleCopy = new Material(MatIndestructible);

    palette.RailDefaultChannels.SetMaterialData(MatMetalCopy);
    palette.RailDefaultChannels.SetMaterialData(MatWoodCopy);
    palette.RailPlankIndestructibleChannels.SetMaterialData(MatIndestructibleCopy);

    MatMetalCopy.renderQueue = METAL_RENDER_QUEUE;
    MatWoodCopy.renderQueue = WOOD_RENDER_QUEUE;
    MatIndestructibleCopy.renderQueue = WOOD_RENDER_QUEUE;

    MatHintTileCopy = new Material(MatHintTile);

    MatHintTileCopy.SetColor("_HintColor", palette.HintColor);

    MatPlatformCopy = new Material(MatPlatform);
    MatPlatform2Copy = new Material(MatPlatform2);
    MatPassengerCopy = new Material(MatPassenger);
    MatLocomotive_L0_Copy = new Material(MatLocomotive_L0);
    MatLocomotive_L1_Copy = new Material(MatLocomotive_L1);

    palette.StationChannels.SetMaterialData(MatPlatformCopy);
    palette.StationChannels2.SetMaterialData(MatPlatform2Copy);
    palette.PassengerChannels.SetMaterialData(MatPassengerCopy);
    palette.CarChannels.SetMaterialData(MatLocomotive_L0_Copy);
    palette.CarChannels2.SetMaterialData(MatLocomotive_L1_Copy);
  }
}
