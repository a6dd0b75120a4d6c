/*
 * Editor helper that lays this object's children out on a grid in world space, starting at the
 * origin. It places sideLength children per row along x, spaced by distance, and starts each new
 * row one distance further along z.
 */
using UnityEngine;


public class PrefabOrganizer : MonoBehaviour
{
    public int sideLength = 0;
    public float distance = 0.0f;
    public GameObject Placeholder = null;

    [ContextMenu("Organize")]
    public void Organize()
    {
        Vector3 startPosition = Vector3.zero;
        int prefabIndex = 0;

        // The row count is childCount/sideLength+1; for example, 7 children with sideLength 3 give
        // rows of 3, 3 and 1. sideLength must be above zero because it is a divisor.
        for (int i = 0; i < (transform.childCount / sideLength) + 1; i++)
        {
            for (int j = 0; j < sideLength; j++)
            {
                if (prefabIndex < transform.childCount)
                {
                    transform.GetChild(prefabIndex).position = startPosition;

                    startPosition = new Vector3(startPosition.x + distance, startPosition.y, startPosition.z);

                    prefabIndex++;
                }
            }

            // X returns to 0 and z advances even after a row that placed nothing.
            startPosition = new Vector3(0, startPosition.y, startPosition.z + distance);
        }
    }
}
