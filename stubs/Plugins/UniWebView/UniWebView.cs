// Stand-in for UniWebView (native web view plugin): loads the page over HTTP, raises its events and prints the page on the console.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Host;

public class UniWebView : MonoBehaviour
{
    public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void ReceivedKeyCodeDelegate(UniWebView webView, int keyCode);
    public delegate UniWebViewEdgeInsets InsetsForScreenOrientationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    public event LoadBeginDelegate OnLoadBegin;
    public event LoadCompleteDelegate OnLoadComplete;
    public event ReceivedMessageDelegate OnReceivedMessage;
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    public event ReceivedKeyCodeDelegate OnReceivedKeyCode;
    public event InsetsForScreenOrientationDelegate InsetsForScreenOreitation;

    static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

    public string url;
    public bool zoomEnable;
    public bool backButtonEnable = true;
    readonly List<string> history = new List<string>();
    string title = "", text = "";
    bool shown;

    public void Load() => Load(url);

    /// <summary>
    /// UniWebView shows the page in a native web view. This stub only fetches it with an HTTP GET
    /// and prints its title and up to 200 characters of tag-stripped text, so no script runs. Of
    /// its events, only OnLoadBegin and OnLoadComplete are ever raised, plus
    /// InsetsForScreenOreitation in Show.
    /// </summary>
    public void Load(string aUrl)
    {
        url = aUrl;
        OnLoadBegin?.Invoke(this, aUrl);
        Engine.BeginWork();
        Task.Run(async () =>
        {
            bool ok = false; string error = null, body = "";
            try
            {
                using var resp = await http.GetAsync(aUrl);
                body = await resp.Content.ReadAsStringAsync();
                ok = resp.IsSuccessStatusCode;
                if (!ok) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
            finally
            {
                Engine.Post(() => Loaded(aUrl, ok, error, body));
                Engine.EndWork();
            }
        });
    }

    void Loaded(string aUrl, bool ok, string error, string body)
    {
        if (this == null) return;
        if (ok)
        {
            if (history.Count == 0 || history[history.Count - 1] != aUrl) history.Add(aUrl);
            var m = Regex.Match(body, @"<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            title = m.Success ? Plain(m.Groups[1].Value) : "";
            string b = Regex.Replace(body, @"<(script|style|head)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Plain(Regex.Replace(b, "<[^>]+>", " "));
            if (text.Length > 200) text = text.Substring(0, 200) + "...";
            Player.Print("WebView: loaded " + aUrl + " \"" + title + "\"" + (text.Length > 0 ? ": " + text : ""));
        }
        else Player.Print("WebView: failed to load " + aUrl + ": " + error);
        OnLoadComplete?.Invoke(this, ok, ok ? null : error);
    }

    static string Plain(string s) => Regex.Replace(WebUtility.HtmlDecode(s), @"\s+", " ").Trim();

    public bool CanGoBack() => history.Count > 1;

    /// <summary>
    /// The fade, direction and duration arguments are ignored, and finishAction is posted at once,
    /// with no transition as in UniWebView.
    /// </summary>
    public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        var insets = InsetsForScreenOreitation?.Invoke(this, Screen.height >= Screen.width ? UniWebViewOrientation.Portrait : UniWebViewOrientation.LandScape);
        if (!shown)
            Player.Print("WebView: showing " + url + (title.Length > 0 ? " \"" + title + "\"" : "") + (insets != null ? " (top inset " + insets.top + ")" : ""));
        shown = true;
        if (finishAction != null) Engine.Post(finishAction);
    }

    public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        if (shown) Player.Print("WebView: hidden " + url);
        shown = false;
        if (finishAction != null) Engine.Post(finishAction);
    }
}

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop; left = aLeft; bottom = aBottom; right = aRight;
    }
}

public struct UniWebViewMessage
{
    public string rawMessage, scheme, path;
    public Dictionary<string, string> args;
}
