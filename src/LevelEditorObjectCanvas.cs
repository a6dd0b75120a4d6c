/*
 * Every IncrementCanvasOrder call raises one static counter shared by all instances and gives this
 * canvas the new value. The most recently raised object therefore sorts above all others; for
 * example, three calls on three objects give them orders 1, 2 and 3. ZeroCanvasOrder lowers only
 * this canvas and never resets the counter. The Canvas is fetched lazily in case these calls come
 * before Start.
 */
using UnityEngine;

// A static instance for the entire application that puts sorting on the top-most level editor object
// The highest sorting order is needed so that the exit button of each will be pressed first instead of the one below it
public class LevelEditorObjectCanvas : MonoBehaviour
{
    public static int             CanvasOrder;
    
    private Canvas m_Canvas;
    
    void Start()
    {
        if (!m_Canvas)
        {
            m_Canvas = GetComponent<Canvas>();
            m_Canvas.sortingOrder = 0;
        }
    }
 
    public void IncrementCanvasOrder()
    {
        CanvasOrder++;

        if (!m_Canvas)
        {
            m_Canvas = GetComponent<Canvas>();
        }
        
        m_Canvas.sortingOrder = CanvasOrder;
    }
    
    public void ZeroCanvasOrder()
    {
        if (!m_Canvas)
        {
            m_Canvas = GetComponent<Canvas>();
        }
        
        m_Canvas.sortingOrder = 0;
    }
}
