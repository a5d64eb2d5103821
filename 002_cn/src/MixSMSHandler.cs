/*
 * Adapts SMSSDK callbacks to two delegates. onComplete forwards the action code and response to
 * onSuccess, and onError forwards them to onFail; a call is dropped when its delegate is null.
 */
using System;
using UnityEngine;
using cn.SMSSDK.Unity;

public class MixSMSHandler : SMSSDKHandler
{
    public Action<int, object> onSuccess;
    public Action<int, object> onFail;

    public MixSMSHandler(Action<int, object> success, Action<int, object> fail)
    {
        onSuccess = success;
        onFail = fail;
    }

    public void onComplete(int action, object resp)
    {
        if(onSuccess != null)
        {
            onSuccess(action,resp);
        }
    }

    public void onError(int action, object resp)
    {
        if (onFail != null)
        {
            onFail(action, resp);
        }
    }
}
