/*
 * Shows the frame rate from the last unscaled frame time, refreshing on every second frame; e.g.
 * 0.016 s shows 62.
 */
using UnityEngine;
using TMPro;

public class FPSDisplay : MonoBehaviour
{
    bool updateCheck = true;
    public int avgFrameRate;

    public TMP_Text display_Text;

    public void Update()
    {
        updateCheck = !updateCheck;
        if (!updateCheck)
        {
            return;
        }
        float current = 0;
        current = (int)(1f / Time.unscaledDeltaTime);
        avgFrameRate = (int)current;
        display_Text.text = avgFrameRate.ToString();
    }
}
