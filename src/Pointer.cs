/*
 * Tracks one pointer, the first touch or else the mouse, when Update is called once per frame.
 * Each call records previous and current pixel positions, the origin and time of the current
 * press, and the origin of the last press. It fires a single-tap event on a quick release and a
 * double-tap event on every even press in a rapid series. Screen-space properties divide pixels by
 * the screen size, and Reset returns every field to the invalid sentinels.
 */
using UnityEngine;

using Rewired;
using LanreTec;

public class Pointer
{
    // Position in pixels
    public Vector2 PrevPos;
    public Vector2 CurrentPos;

    // Position of initial click or touch
    public Vector2 PrevOriginPos;
    public Vector2 OriginPos;
    public float PrevOriginTime;
    public float OriginTime;

    /// <summary>
    /// Sentinel far off any screen, marking a position as not set.
    /// </summary>
    public static Vector2 POS_INVALID = new Vector2(-10000, -10000);

    public const float TIME_INVALID = -1f;
    public const float SINGLE_TAP_DURATION = 0.3f;
    public const float DOUBLE_TAP_DURATION = 0.5f;
    public const float LONG_TAP_DURATION = 0.5f;
    public const float LONG_TAP_MAX_DISTANCE = 0.03f;

    // Position in screen space 0..1
    public Vector2 PrevPosSS { get { return PixelToScreen(PrevPos); } }
    public Vector2 CurrentPosSS { get { return PixelToScreen(CurrentPos); } }
    public Vector2 PrevOriginPosSS { get { return PixelToScreen(PrevOriginPos); } }
    public Vector2 OriginPosSS { get { return PixelToScreen(OriginPos); } }

    public Vector2 PrevDelta { get { return CurrentPos - PrevPos; } }
    public Vector2 PrevDeltaSS { get { return CurrentPosSS - PrevPosSS; } }
    public Vector2 OriginDelta { get { return CurrentPos - OriginPos; } }
    public Vector2 OriginDeltaSS { get { return CurrentPosSS - OriginPosSS; } }
    /// <summary>
    /// Offset between this press's origin and the previous press's origin, in screen fractions.
    /// </summary>
    public Vector2 PrevOriginDeltaSS { get { return OriginPosSS - PrevOriginPosSS; } }

    public int TapCount { get; private set; }
    /// <summary>
    /// While OriginTime is TIME_INVALID this equals Time.time + 1, so callers must also check
    /// OriginTime, as IsLongTap does.
    /// </summary>
    public float Age { get { return Time.time - OriginTime; } }

    public readonly AEvent OnSingleTapFinished = new AEvent(); // rapid tap
    public readonly AEvent OnDoubleTapStarted = new AEvent();  // double tap

    public void Update()
    {
        // Fires once per release: clearing OriginTime below stops later frames with the button up
        // from repeating the check.
        if (!Input.GetMouseButton(0) && OriginTime != Pointer.TIME_INVALID)
        {
            // Mouse up; check if single tap
            if (Age < SINGLE_TAP_DURATION)
                OnSingleTapFinished.Invoke();
            // Only a real press origin is remembered as the previous one.
            if (OriginPos != POS_INVALID)
            {
                PrevOriginPos = OriginPos;
                PrevOriginTime = OriginTime;
            }

            OriginPos = POS_INVALID;
            OriginTime = TIME_INVALID;
        }

        // Captured before CurrentPos changes, so PrevDelta is the movement since the last Update.
        PrevPos = CurrentPos;

        if (Input.touchSupported && Input.touchCount > 0)
        {
            CurrentPos = Input.touches[0].position;
        }
        else
        {
            CurrentPos = Input.mousePosition;
        }

        // Release handling runs before press handling, so a release and a new press in one frame
        // are both processed.
        if (Input.GetMouseButtonDown(0))
        {
            OriginPos = CurrentPos;
            OriginTime = Time.time;

            // PrevOriginTime holds the last press start: presses at 1.0 s and 1.4 s give TapCount
            // 2 and fire the event, and further presses at 1.8 s and 2.2 s give 3 (none) and 4
            // (fires).
            if (OriginTime - PrevOriginTime > DOUBLE_TAP_DURATION)
                TapCount = 0; // Too long since last tap; this is a new series

            TapCount++;

            if (TapCount % 2 == 0)
                OnDoubleTapStarted.Invoke();
        }
    }

    public void Reset()
    {
        PrevPos = POS_INVALID;
        CurrentPos = POS_INVALID;
        PrevOriginPos = POS_INVALID;
        PrevOriginTime = TIME_INVALID;
        OriginPos = POS_INVALID;
        OriginTime = TIME_INVALID;
        TapCount = 0;
    }

    public bool IsLongTap()
    {
        return Age > LONG_TAP_DURATION && OriginTime != Pointer.TIME_INVALID;
    }

    Vector2 PixelToScreen(Vector2 pos)
    {
        // A pixel at (960, 540) on a 1920x1080 screen gives (0.5, 0.5).
        return new Vector2(pos.x / Screen.width, pos.y / Screen.height);
    }

    Vector2 ScreenToPixel(Vector2 pos)
    {
        return new Vector2(pos.x * Screen.width, pos.y * Screen.height);
    }
}
