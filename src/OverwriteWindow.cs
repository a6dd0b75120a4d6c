/*
 * Activates Window and fills Label with the message, replacing $name$ with the level name. For
 * example, "Level1" becomes "Level1 already exists.\nOverwrite it?". CloseWindow only hides it,
 * and this class performs no overwrite itself.
 */
using TMPro;
using UnityEngine;

// The window that overwrites a level if the same name is given as one that already exists.
public class OverwriteWindow : MonoBehaviour
{
    private const string m_Message = "$name$ already exists.\nOverwrite it?";

    public  GameObject      Window;
    public  TMP_Text        Label;

    public void InitializeWindow(string levelName)
    {
        Window.SetActive(true);
        var overwriteMsg = m_Message;
        Label.text = overwriteMsg.Replace("$name$", levelName);
    }

    public void CloseWindow()
    {
        Window.SetActive(false);
    }
}
