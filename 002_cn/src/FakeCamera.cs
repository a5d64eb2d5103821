/*
 * Keeps an orthographic camera's visible size in step with the combined x scale of its transform
 * and every ancestor. Start records the starting size, and Update multiplies it by the inherited
 * scale whenever that scale changes and is positive.
 */
using UnityEngine;

public class FakeCamera : MonoBehaviour
{
    float size = 10;
    float scale = 1;

    private void Start()
    {
        // Zero makes the first Update apply the inherited scale, because any positive scale
        // differs from it.
        scale = 0;
        Camera cam = GetComponent<Camera>();
        size = cam.orthographicSize;
    }

    private void Update()
    {
        float inheritedScale = getInHeritScale();
        if (inheritedScale != scale)
        {
            if (inheritedScale > 0)
            {
                Camera cam = GetComponent<Camera>();
                cam.orthographicSize = size * inheritedScale;
                scale = inheritedScale;
            }
        }
    }

    public float getInHeritScale()
    {
        // Only x scale counts. For example, a local 2 under a parent of 0.5 gives 1.
        float result = this.transform.localScale.x;
        Transform parent = transform.parent;
        while (parent != null)
        {
            result *= parent.localScale.x;
            parent = parent.parent;
        }
        return result;
    }
}
