/*
 * Declares the tile kinds and concrete serializable dictionary and hash set types. These are keyed
 * by tile type, gamepad input code or string.
 */
using System;
using UnityEngine;

/// <summary>
/// Members take implicit values from 0 in declaration order, so inserting one shifts every later
/// value wherever the enum is stored as an integer.
/// </summary>
public enum ETileType
{
    Default,
    Empty,
    Rail,
    Semaphore,
    SemaphoreGizmo,
    SwitchRail,
    Tunnel,
    Locomotive,
    Barrier,
    PressurePlateRail,
    CarSwap,
    Station,
    Obstacle,
    ONE_SPLIT_CHANGE_EVEN,
    ONE_SPLIT_CHANGE_ODD,
    TWO_SPLIT_CHANGE_TWO_EVENS,
    TWO_SPLIT_CHANGE_TWO_ODDS,
    TWO_SPLIT_CHANGE_EVEN_ODD,
    BLOCK,
    LAMP
}

[System.Serializable]
public class TileTypeDictionary : SerializableDictionary<ETileType, ATile>
{

}
[System.Serializable]
public class GamepadGlyphDictionary : SerializableDictionary<EGamepadInputCode, Sprite> { }

[System.Serializable]
public class TextureTypeDictionary : SerializableDictionary<ETileType, Texture2D>
{
}

[System.Serializable]
public class StringHashSet : SerializableHashSet<string>
{
}
