/*
 * The build watermark in the menu's corner: shown on development builds and in the editor, with
 * the application's version.
 */
using LanreTec;
using TMPro;
using UnityEngine;

public class WatermarkCanvas : MonoBehaviour
{
    [SerializeField] private TMP_Text m_Label = null;

    public void Initialize()
    {
        bool t_show = ASISingleton<AppManager>.Instance.Platform.IsDevelopmentBuildOrEditor;
        gameObject.SetActive(t_show);

        if (t_show && m_Label != null)
        {
            m_Label.text = Application.version;
        }
    }
}
