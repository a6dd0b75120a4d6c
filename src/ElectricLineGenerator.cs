/*
 * Reshapes a LineRenderer, from the component's context menu, so its points run evenly between the
 * first and last point while each point's height follows an animation curve.
 */
using UnityEngine;

public class ElectricLineGenerator : MonoBehaviour
{
    [SerializeField]
    private LineRenderer m_LineRenderer = null;
    [SerializeField]
    private AnimationCurve m_ElectricLineShape = null;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    [ContextMenu("Generate Line")]
    public void GenerateElectricLine()
    {
        int posCount = m_LineRenderer.positionCount;
        Vector3 startPos = m_LineRenderer.GetPosition(0);
        Vector3 endPos = m_LineRenderer.GetPosition(m_LineRenderer.positionCount - 1);

        for (int i = 0; i < posCount; i++)
        {
            // Spreads t evenly from 0 to 1 across the points. With 5 points, point 2 gets t = 0.5.
            // A single point gets t = 0.
            float t = posCount > 1 ? (float)i / (posCount - 1) : 0f;
            float y_Value = m_ElectricLineShape.Evaluate(t);
            Vector3 pos = Vector3.Lerp(startPos, endPos, t);
            // The curve value replaces the interpolated height, so the first and last points also
            // take the curve's y.
            pos.y = y_Value;
            m_LineRenderer.SetPosition(i, pos);
        }
    }
}
