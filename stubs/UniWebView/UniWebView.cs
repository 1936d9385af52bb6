// Stand-in for the UniWebView plug-in, no renderer: it keeps the URL it loaded, whether it is shown
// and the scripts it was given, and raises OnMessageReceived when it navigates to a
// uniwebview://path?key=value URL, as a page does.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebViewMessage
{
    public string Path { get; }
    public Dictionary<string, string> Args { get; } = new Dictionary<string, string>();

    public UniWebViewMessage(string url)
    {
        string rest = url.Substring("uniwebview://".Length);
        int q = rest.IndexOf('?');
        Path = q < 0 ? rest : rest.Substring(0, q);
        if (q < 0) return;
        foreach (string pair in rest.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=', 2);
            Args[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
        }
    }
}

public static class UniWebViewHelper
{
    public static string StreamingAssetURLForPath(string path) =>
        new Uri(System.IO.Path.Combine(Application.streamingAssetsPath, path)).AbsoluteUri;
}

public class UniWebView : MonoBehaviour
{
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public event MessageReceivedDelegate OnMessageReceived;

    public string url;
    public bool isShown;
    public bool showToolbar, bouncesEnabled, zoomEnabled;
    public Rect Frame;
    public readonly List<string> scripts = new List<string>();

    public void SetShowToolbar(bool show) => showToolbar = show;
    public void SetBouncesEnabled(bool enabled) => bouncesEnabled = enabled;
    public void SetZoomEnabled(bool enabled) => zoomEnabled = enabled;
    public void Load(string url) => this.url = url;
    public bool Show() => isShown = true;
    public bool Hide() { isShown = false; return true; }
    public void EvaluateJavaScript(string jsString, Action<string> completionHandler = null) => scripts.Add(jsString);

    /// <summary>Host-facing: the page navigating to a URL; uniwebview:// URLs become messages.</summary>
    public void Navigate(string to)
    {
        if (to.StartsWith("uniwebview://")) OnMessageReceived?.Invoke(this, new UniWebViewMessage(to));
        else url = to;
    }
}
