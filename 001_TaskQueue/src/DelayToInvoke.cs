/*
 * Coroutine bodies that wait the given number of scaled game-time seconds and then invoke a
 * callback, passing along the optional parameter. They only run when passed to a MonoBehaviour's
 * StartCoroutine.
 */
using System.Collections;
using System;
using UnityEngine;

public class DelayToInvoke : MonoBehaviour
{
    public static IEnumerator Do(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action();
    }
    public static IEnumerator Do(Action<string> action, float delaySeconds, string param)
    {
        yield return new WaitForSeconds(delaySeconds);
        action(param);
    }
    //===============因为AddObserver需要自己封装参数，所以延迟出发event也得封装==========
    public static IEnumerator Do(Action<UICoreEventParam> action, float delaySeconds, UICoreEventParam param)
    {
        yield return new WaitForSeconds(delaySeconds);
        action(param);
    }
}
