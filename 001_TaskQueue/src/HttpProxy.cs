/*
 * Sends BestHTTP GET or POST requests whose JSON replies are parsed into a ModelBase subclass T.
 * Both methods use the same completion logic: they turn the request state into a callback code and
 * a status text. The code is model.errcode on an HTTP success, -1 for a non-success response, -2
 * for an error, -3 for an abort, -4 for a connection timeout and -5 for a processing timeout. The
 * status string is shared with the upload-progress callback, so progress reports carry the latest
 * text.
 */
using System;
using BestHTTP.Examples;
using UnityEngine.UI;
using BestHTTP;
using LitJson;

public class HttpProxy
{
    // 一般形式, 任意值都是通过GET表单发送
    /// <summary>
    /// 发送HTTP请求
    /// </summary>
    /// <typeparam name="T">回调中的数据类型</typeparam>
    /// <param name="url">远程URL地址</param>
    /// <param name="onCallback">数据请求完毕后的回调函数 参数1是状态码</param>
    /// <param name="onUpdate">数据请求进度更新回调</param>
    public static void SendRequest<T>(string url, Action<int, string, T> onCallback, Action<long, long, string> onUpdate = null) where T:ModelBase, new()
    {
        // Captured by both lambdas; onUpdate sees "" until the completion handler sets a value.
        string status = "";
        // HTTPManager.SendRequest builds a GET request and queues it itself, so no Send call
        // follows; the upload handler is attached to the returned request afterwards.
        HTTPRequest request = HTTPManager.SendRequest(url, (HTTPRequest req, HTTPResponse resp) =>
        {
            // 调试输出
            if (resp != null)
                MixDebug.print(string.Format("Status Code: {0}-{1} Message: {2}", resp.StatusCode, 
                    resp.Message, resp.DataAsText));
            // Processing only updates status and calls no callback; a state not listed in the
            // switch also calls nothing.
            switch (req.State)
            {
                // The request is being processed.
                case HTTPRequestStates.Processing:
                    status = MultiLang.text("login/processing");
                    break;

                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (resp.IsSuccess)
                    {
                        // The reply body is parsed as JSON, and T.paraseData copies it into a new
                        // model.
                        JsonData data = JsonMapper.ToObject(new JsonReader(resp.DataAsText));
                        T model = new T();
                        model.paraseData(data);
                        // The text depends on model.status, but the code passed to onCallback is
                        // model.errcode. A non-zero status also needs an errcode key in the reply,
                        // because it is read straight from data.
                        if (model.status == 0)
                        {
                            status = MultiLang.text("login/update-success");
                        }
                        else
                        {
                            status = ModelBase.ErrCodeToString((int)data["errcode"]);
                        }
                        if (onCallback != null) onCallback(model.errcode, status, model);
                    }
                    else
                    {
                        status = string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                            resp.StatusCode,
                            resp.Message,
                            resp.DataAsText);
                        MixDebug.LogWarning(status);
                        // Failure paths pass default(T) as the model, so callers should check the
                        // code before using it.
                        if (onCallback != null) onCallback(-1, status, default(T));
                    }
                    break;

                // The request finished with an error.
                case HTTPRequestStates.Error:
                    // When an exception is attached, its message and stack trace are placed in the
                    // status text and the log.
                    status = "Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception");
                    MixDebug.LogError(status);
                    if (onCallback != null) onCallback(-2, status, default(T));
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    status = "Request Aborted!";
                    MixDebug.LogWarning(status);
                    if (onCallback != null) onCallback(-3, status, default(T));
                    break;

                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    status = "Connection Timed Out!";
                    MixDebug.LogError(status);
                    if (onCallback != null) onCallback(-4, status, default(T));
                    break;

                // The request didn't finished in the given time.
                case HTTPRequestStates.TimedOut:
                    status = "Processing the request Timed Out!";
                    MixDebug.LogError(status);
                    if (onCallback != null) onCallback(-5, status, default(T));
                    break;
            }
        });

        request.OnUploadProgress = (HTTPRequest originalRequest, long uploaded, long uploadLength) =>
        {
            if (onUpdate != null) onUpdate(uploaded, uploadLength, status);
        };
    }

    /// <summary>
    /// Unlike SendRequest, this builds the POST request itself and must call Send once the body and
    /// handlers are set.
    /// </summary>
    public static void SendPost<T>(string url, byte[] datas, Action<int, string, T> onCallback, Action<long, long, string> onUpdate = null) where T:ModelBase, new()
    {
        string status = "";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (HTTPRequest req, HTTPResponse resp) =>
        {
            // 调试输出
            if (resp != null)
                MixDebug.Log(string.Format("Status Code: {0}-{1} Message: {2}", resp.StatusCode,
                    resp.Message, resp.DataAsText));
            switch (req.State)
            {
                // The request is being processed.
                case HTTPRequestStates.Processing:
                    status = MultiLang.text("login/processing");
                    break;

                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (resp.IsSuccess)
                    {
                        JsonData data = JsonMapper.ToObject(new JsonReader(resp.DataAsText));
                        T model = new T();
                        model.paraseData(data);
                        if (model.status == 0)
                        {
                            status = MultiLang.text("login/update-success");
                        }
                        else
                        {
                            status = ModelBase.ErrCodeToString((int)data["errcode"]);
                        }
                        if (onCallback != null) onCallback(model.errcode, status, model);
                    }
                    else
                    {
                        status = string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                            resp.StatusCode,
                            resp.Message,
                            resp.DataAsText);
                        MixDebug.LogWarning(status);
                        if (onCallback != null) onCallback(-1, status, default(T));
                    }
                    break;

                // The request finished with an error.
                case HTTPRequestStates.Error:
                    status = "Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception");
                    MixDebug.LogError(status);
                    if (onCallback != null) onCallback(-2, status, default(T));
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    status = "Request Aborted!";
                    MixDebug.LogWarning(status);
                    if (onCallback != null) onCallback(-3, status, default(T));
                    break;

                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    status = "Connection Timed Out!";
                    MixDebug.LogError(status);
                    if (onCallback != null) onCallback(-4, status, default(T));
                    break;

                // The request didn't finished in the given time.
                case HTTPRequestStates.TimedOut:
                    status = "Processing the request Timed Out!";
                    MixDebug.LogError(status);
                    if (onCallback != null) onCallback(-5, status, default(T));
                    break;
            }
        });
        // The bytes are sent unchanged as the request body.
        request.RawData = datas;
        request.OnUploadProgress = (HTTPRequest originalRequest, long uploaded, long uploadLength) =>
        {
            if (onUpdate != null) onUpdate(uploaded, uploadLength, status);
        };

        // Sending last means the body and progress handler are in place before the request goes
        // out.
        request.Send();
    }
}
