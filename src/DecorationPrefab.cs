/*
 * Varies one placed decoration. RandomizeTransform first records the model's current scale and
 * rotation. It can then turn the whole object to the main camera's yaw, add a random rotation and
 * scale to the model, and randomly switch the model's children on or off. ResetDecorationTransform
 * restores only the recorded model scale and rotation. It does not undo the camera yaw or the
 * child toggles.
 */
using LanreTec;
using UnityEngine;

[SelectionBase]
public class DecorationPrefab : MonoBehaviour
{
    public Transform m_Model;

    [SerializeField] Transform m_ToScale;

    public Transform ToScale { get { return m_ToScale; } }

    public bool RotateToCamera;

    [Header("Rotation")]
    public bool RandomizeRotation;
    public Vector3 MinRotation;
    public Vector3 MaxRotation = new Vector3(0, 0, 360);

    [Header("Scale")]
    public bool RandomizeScale;
    public float MinScale;
    public float MaxScale;

    [Header("Cluster")]
    public bool isCluster;
    public float ActiveRate = 0.5f;

    public bool isEmpty;

    Vector3 m_StartScale = Vector3.one;
    Quaternion m_StartRotation = Quaternion.identity;

    [ContextMenu("RandomizeTransform")]
    public void RandomizeTransform()
    {
        if (m_Model)
        {
            // Recorded before any randomizing so ResetDecorationTransform can return to it; with
            // no model these keep their previous values, initially unit scale and identity.
            m_StartScale = m_Model.localScale;
            m_StartRotation = m_Model.rotation;
        }

        if (RotateToCamera)
        {
            transform.SetLocalEulerY(Camera.main.transform.eulerAngles.y);
        }

        if (RandomizeRotation)
        {
            float x = UnityEngine.Random.Range(MinRotation.x, MaxRotation.x);
            float y = UnityEngine.Random.Range(MinRotation.y, MaxRotation.y);
            float z = UnityEngine.Random.Range(MinRotation.z, MaxRotation.z);
            m_Model.Rotate(new Vector3(x, y, z));
        }

        if (RandomizeScale)
        {
            // Multiplies rather than assigns, so repeated calls compound: two draws of 1.5 give
            // 2.25 times the recorded scale.
            m_Model.localScale *= UnityEngine.Random.Range(MinScale, MaxScale);
        }

        if (isCluster)
        {
            RandomizeCluster();
        }
    }

    [ContextMenu("Reset Decoration Transform")]
    public void ResetDecorationTransform()
    {
        m_Model.localScale = m_StartScale;
        m_Model.rotation = m_StartRotation;
    }

    public void RandomizeCluster()
    {
        var currentCount = 0;

        foreach (Transform item in m_Model)
        {
            // At most childCount - 1 children end up enabled. With 3 children, once two are active
            // the third is skipped and keeps whatever active state it had before.
            if (currentCount < m_Model.childCount - 1)
            {
                var rand = UnityEngine.Random.Range(0f, 1f);

                var enable = (rand < ActiveRate);

                item.gameObject.SetActive(enable);

                if (enable)
                    ++currentCount;
            }
        }
    }
}
