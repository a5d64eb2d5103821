// Stand-in for the Vuforia sample-app UI scripts (MenuAnimator, CameraSettings) that TapHandler uses.
using UnityEngine;

public class MenuAnimator : MonoBehaviour
{
    bool visible;

    public bool IsVisible() => visible;
}

public class CameraSettings : MonoBehaviour
{
    internal int autofocusCount;

    public void TriggerAutofocusEvent() => autofocusCount++;
}
