/*
 * Shows a chart page from streaming assets in a full-screen UniWebView during a race, and passes
 * state between Unity and the page's script. OpenAndLoadChart builds and loads the view the first
 * time, then shows it. The page replies with messages: "unityinit" makes Unity send the database
 * URL and the saved driver IDs, "selectedDrivers" stores the current selection, and "close" hides
 * the view. The static fields outlive DestroyWebView, so OnPause can tear the view down on pause
 * and reopen it with the same drivers on resume. Showing and hiding also switch the Android
 * window's full-screen flags.
 */
using UnityEngine;

public class ChartScript : MonoBehaviour
{
    /// <summary>
    /// Null until the first OpenAndLoadChart after a reset, and set back to null by DestroyWebView.
    /// </summary>
    UniWebView webview;

    GameObject webViewGameObject;

    /// <summary>
    /// True while no web view exists; OpenAndLoadChart creates and loads one, then clears it.
    /// </summary>
    bool isFirstTimeLoad;

    /// <summary>
    /// Stays true until the page sends "unityinit", so showWebView does not ask a page that is not
    /// yet set up to refresh.
    /// </summary>
    bool isFirstTimeShow;

    bool isWebViewShown;

    /// <summary>
    /// Set by hideWebView so that later OpenAndLoadChart calls do not show the view again; only
    /// OpenAndLoadChartButtonHandler clears it.
    /// </summary>
    bool isPreventShowUntilOrientationChanged;

    ScreenOrientation currentOrientation;

    bool isRace { get { return Game.instance.comms.leaderboard.isRace; } }

    /// <summary>
    /// Driver IDs handed to the page on "unityinit" and emptied once sent; being static, they
    /// survive DestroyWebView.
    /// </summary>
    public static string selectedDriversIDs;

    public static bool restoreSelectedDrivers;

    /// <summary>
    /// Re-entry guard for opening, cleared on "unityinit", on hide and in OnPause.
    /// </summary>
    public static bool _isOpeningChart = false;
    static readonly object _lockpad = new object();

    public GameObject chartButton;

    void Awake()
    {
        // The webview field is still null at this point, so this only resets the flags.
        DestroyWebView();
    }
    // Use this for initialization
    void Start()
    {
        InitWebViewVariables();
    }

    void InitWebViewVariables()
    {
        isWebViewShown = false;
        isPreventShowUntilOrientationChanged = false;
        isFirstTimeLoad = true;
        isFirstTimeShow = true;
    }

    public void DestroyWebView()
    {
        if (webview != null)
        {
            // Hiding first clears the full-screen flags and the opening guard before the objects
            // are removed.
            hideWebView();
            DestroyImmediate(webview.gameObject);
            DestroyImmediate(webview);
            webview = null;
            DestroyImmediate(webViewGameObject);
            webViewGameObject = null;
        }

        // With isFirstTimeLoad true again, the next open builds a fresh view.
        InitWebViewVariables();
    }

    UniWebView CreateWebView()
    {

        // Reuses a scene object named "WebView" if one exists, but each call adds a new UniWebView
        // component to it.
        webViewGameObject = GameObject.Find("WebView");

        if (webViewGameObject == null)
        {
            webViewGameObject = new GameObject("WebView");
        }

        UniWebView webview = webViewGameObject.AddComponent<UniWebView>();
        webview.SetShowToolbar(false);
        webview.SetBouncesEnabled(false);
        webview.SetZoomEnabled(false);

        webview.OnMessageReceived += OnReceivedMessage;

        return webview;
    }

    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        if (message.Path == "close")
        {
            hideWebView();
        }
        else if (message.Path == "unityinit")
        {
            // Passes the database URL built from databaseId and the saved IDs as string arguments
            // to the page, then clears the restore state because the page now holds the selection.
            webview.EvaluateJavaScript("App.Chart.unityInit({dbUrl:'https://" + Game.instance.comms.databaseId + ".firebaseio.com'},'" + selectedDriversIDs + "')", null);

            isFirstTimeShow = false;
            restoreSelectedDrivers = false;
            selectedDriversIDs = string.Empty;
            _isOpeningChart = false;

        }
        else if (message.Path == "selectedDrivers")
        {
            // A null value is stored as an empty string.
            selectedDriversIDs = message.Args["IDs"] ?? string.Empty;
        }
    }

    public void OpenAndLoadChartButtonHandler()
    {
        // An explicit press overrides the suppression that hideWebView sets.
        isPreventShowUntilOrientationChanged = false;
        OpenAndLoadChart();
    }

    public void OpenAndLoadChart()
    {
        if (_isOpeningChart)
        {
            return;
        }

        // The guard is set after the race check, so an open outside a race leaves it clear.
        if (!isRace) return;

        _isOpeningChart = true;

        // The page is created and loaded only once; later calls just show the existing view.
        if (isFirstTimeLoad)
        {
            webview = CreateWebView();

            isFirstTimeLoad = false;

            webview.Load(UniWebViewHelper.StreamingAssetURLForPath("chart/chartist.html"));
        }
        if (!isWebViewShown && !isPreventShowUntilOrientationChanged)
        {
            showWebView();
        }

    }

    public void hideWebView()
    {
        isWebViewShown = false;
        // Prevents automatic reshowing until the button handler clears it.
        isPreventShowUntilOrientationChanged = true;
        if (webview != null)
        {
            webview.Hide();
        }
        SetFullScreen(false);

        _isOpeningChart = false;
    }


    public void SetFullScreen(bool isFullScreen)
    {
        // The Android window flags are changed inside runOnUiThread, so the calls happen on the
        // activity's UI thread.
        Screen.fullScreen = isFullScreen;

        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            AndroidJavaClass windowManager = new AndroidJavaClass("android.view.WindowManager$LayoutParams");

            int FLAG_FULLSCREEN = windowManager.GetStatic<int>("FLAG_FULLSCREEN");

            int FLAG_FORCE_NOT_FULLSCREEN = windowManager.GetStatic<int>("FLAG_FORCE_NOT_FULLSCREEN");

            AndroidJavaObject window = activity.Call<AndroidJavaObject>("getWindow");

            // Each branch clears the opposite flag before adding its own, so this code never
            // leaves both flags set.
            if (isFullScreen)
            {
                window.Call("clearFlags", FLAG_FORCE_NOT_FULLSCREEN);

                window.Call("addFlags", FLAG_FULLSCREEN);

            }
            else {
                window.Call("clearFlags", FLAG_FULLSCREEN);

                window.Call("addFlags", FLAG_FORCE_NOT_FULLSCREEN);
            }
        }));

    }

    public void showWebView()
    {
        isWebViewShown = true;

        // The frame matches the screen size at the moment of showing.
        webview.Frame = new Rect(0, 0, Screen.width, Screen.height);
        webview.Show();
        SetFullScreen(true);

        // Reshowing an initialised page only asks it to reload its data.
        if (!isFirstTimeShow)
        {
            webview.EvaluateJavaScript("App.Chart.refreshData()", null);
        }
    }

    public void OnPause(bool paused)
    {
        Debug.Log(string.Format("ChartScript.OnApplicationPause: {0}", paused));
        // Cleared so the resume branch can reopen without being blocked.
        _isOpeningChart = false;
        if (paused)
        {
            // Records whether the chart was visible, because DestroyWebView resets the instance
            // flags while this static field survives.
            ChartScript.restoreSelectedDrivers = isWebViewShown;
            DestroyWebView();
        }
        else
        {
            if (ChartScript.restoreSelectedDrivers)
            {
                // Goes through the button handler so the hide suppression is lifted.
                OpenAndLoadChartButtonHandler();
            }
        }
    }

    public void ChartButtonVisibility(bool isVisible)
    {
        if (isVisible)
        {
            chartButton.SetActive(true);
        }
        else
        {
            chartButton.SetActive(false);

            // Hiding the button while the chart is open removes the view entirely.
            if (isWebViewShown)
            {
                DestroyWebView();
            }
        }

    }
}
