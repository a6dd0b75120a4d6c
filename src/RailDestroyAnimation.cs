/*
 * Plays a removed rail's shrink-away animation on a separate object. Initialize takes over all of
 * the rail's child objects and then scales this object down by the destroy curve in fixed-time
 * steps. When the time is up, it destroys the children and itself.
 */
using System.Collections;
using LanreTec;
using UnityEngine;

public class RailDestroyAnimation : CachedMonoBehaviour
{
    public void Initialize(RailBase railBase, RailAnimationData railAnimationData)
    {
        // Index 0 is taken each time because reparenting removes the child from railBase's list;
        // the loop ends when the rail has no children left.
        while (railBase.transform.childCount > 0)
        {
            railBase.transform.GetChild(0).parent = transform;
        }

        StartCoroutine(DestroyAnimationCoroutine(Transform, railAnimationData));
    }

    private IEnumerator DestroyAnimationCoroutine(Transform transform, RailAnimationData railAnimationData)
    {
        float timer = 0;
        float length = railAnimationData.DestroyAnimLength;
        // The curve value multiplies the scale the object had at the start, so a curve going from
        // 1 to 0 shrinks it to nothing.
        Vector3 startScale = transform.localScale;

        // A length of 0 or less skips the loop and removes the object at once; for example, a
        // length of 0.5 with a fixed step of 0.02 takes 25 steps.
        while (timer < length)
        {
            transform.localScale = startScale * railAnimationData.DestroyAnimScaleCurve.Evaluate(timer / length);

            timer += Time.fixedDeltaTime;

            yield return new WaitForFixedUpdate();
        }

        Uninitialize();
    }

    public void Uninitialize()
    {
        while (transform.childCount > 1)
        {
            Transform child = transform.GetChild(0);
            child.parent = null;
            Destroy(child.gameObject);
        }

        Destroy(transform.gameObject);
    }
}
