/*
 * Asks Unity for a 60 frames-per-second target once, when the object starts.
 */
using UnityEngine;

public class Set60Fps:MonoBehaviour
{
  void Start()
  {
    Application.targetFrameRate = 60;
  }
}
