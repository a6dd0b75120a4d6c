/*
 * A key of a string table and its text in the table's language.
 */
[System.Serializable]
public class LocalizationEntry
{
    public string Key;
    public string Text;
}
