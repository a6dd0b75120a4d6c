/*
 * Fills a text label with a symbol chosen from the tile's type and group id, shows it, and, unless
 * told to ignore the camera, turns it along the camera's view and moves it toward the camera.
 */
using UnityEngine;
using LanreTec;
using TMPro;
public class ColorAccessibilityObject : CachedMonoBehaviour
{
    #region Editor Fields

    [SerializeField] private TMP_Text m_TMPText = null;
    [SerializeField] bool m_IgnoreCameraAlignment = false;

    #endregion

    public void Initialize(TileData data)
    {
        var id = data.GroupID;
        string s = string.Empty;
        if (data.Type == ETileType.Locomotive)
        {
            // A locomotive with no values, or with a first value of 0, shows "1". A first value of
            // 1 shows the other character. Any other value leaves the text empty.
            if (data.Values.Length == 0 || (data.Values.Length != 0 && data.Values[0] == 0))
            {
                s = "1";
            }
            else if (data.Values.Length != 0 && data.Values[0] == 1)
            {
                s = "一";
            }
        }
        else if (data.Type == ETileType.Tunnel)
        {
            // A tunnel shows id+1 dots with a line break after the first. For example, id 2 gives
            // "●", a newline, then "●●".
            for (int i = 0; i <= id; i++)
            {
                s += "●";
                if (i == 0)
                {
                    s += "\n";
                }
            }
        }
        else
        {
            // Other tiles get a letter starting at A and cycling every 26: id 0 is A and id 27 is
            // B.
            s = ((char)(65 + id % 26)).ToString();
        }

        m_TMPText.text = s;
        gameObject.SetActive(true);

        if (!m_IgnoreCameraAlignment)
        {
            Transform.forward = ASISingleton<AppManager>.Instance.Game.CameraMgr.MainCamera.transform.forward;
            // Subtracting forward moves the label one unit toward the camera.
            Transform.position -= Transform.forward;
        }
    }
}
