/*
 * One language's string table: its entries of key and text, kept as the asset
 * Localization/<language code>, e.g. Localization/en-US.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationTable : ScriptableObject
{
    public List<LocalizationEntry> Entries = new List<LocalizationEntry>();
}
