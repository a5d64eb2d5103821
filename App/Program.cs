// The start: builds what the app's (missing) scene holds, sets the inspector values from the
// settings, then hands over to the engine stand-in's player.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using ZentaTo.Mutual;

public static class Program
{
    public static void Main(string[] args)
    {
        // Scene setup finishes before the console streams are handed to Player.Run; Main does not
        // use the MixUIManager that Start returns.
        Start(args);
        Player.Run(Console.In, Console.Out);
    }

    public static MixUIManager Start(string[] args)
    {
        Dictionary<string, string> options = new Dictionary<string, string>
        {
            { "--home-url", "http://127.0.0.1:5080" },
            { "--model-url", "http://127.0.0.1:5080/model" },
            { "--data-dir", Path.Combine(Directory.GetCurrentDirectory(), "data") },
        };
        // Arguments are read as key/value pairs. For example, `--data-dir out` sets
        // options["--data-dir"] to "out". A repeated key keeps its last value, any key is
        // accepted, and an odd trailing argument is ignored, so a bare `--webgl` at the end does
        // nothing.
        for (int i = 0; i + 1 < args.Length; i += 2)
            options[args[i]] = args[i + 1];
        // The path is made absolute and the folder is created before any component below is added
        // or activated.
        Engine.PersistentDataPath = Path.GetFullPath(options["--data-dir"]);
        Directory.CreateDirectory(Engine.PersistentDataPath);
        VisitRegisterPage.RegisterUrl = options["--home-url"] + "/brivebex";

        GameObject root = new GameObject("MixUIManager");
        // The root stays inactive while its components are added and their fields are set. The
        // host engine runs Awake and OnEnable only for behaviours active in the hierarchy, so
        // those messages wait for root.SetActive(true) below and see the values assigned here.
        root.SetActive(false);
        MixUIManager main = root.AddComponent<MixUIManager>();
        root.AddComponent<OpCaptureImage>();
        root.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
        root.AddComponent<cn.SMSSDK.Unity.SMSSDK>();
        root.AddComponent<Set60Fps>();
        main.HOME_URL = options["--home-url"];
        main.MODEL_URL = options["--model-url"];
        main.ISLANGDEBUG = false;
        main.ActiveColor = new Color(0.96f, 0.55f, 0.13f);
        main.NegtiveColor = new Color(0.4f, 0.4f, 0.4f);
        main.TitleColor = new Color(0.2f, 0.2f, 0.2f);
        main.DisableColor = new Color(0.75f, 0.75f, 0.75f);

        main.MainCanvas = new GameObject("MainCanvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        main.ARCamera = new GameObject("ARCamera", typeof(Camera), typeof(Vuforia.VuforiaBehaviour), typeof(TapHandler), typeof(CameraSettings)).GetComponent<Camera>();
        main.ARCamera.tag = "MainCamera";
        // The camera sits 1.5 units up and 2 back, pitched 30 degrees down about the x axis.
        main.ARCamera.transform.position = new Vector3(0, 1.5f, -2);
        main.ARCamera.transform.rotation = Quaternion.Euler(30, 0, 0);
        main.MainObjRoot = new GameObject("MainObjRoot");
        main.TargetGround = Resources.Load<GameObject>("objs/TargetGround");
        main.TargetSucker = new GameObject("TargetSucker");
        main.TargetSucker.SetActive(false);
        main.GlobalSunlight = new GameObject("GlobalSunlight", typeof(Light));

        GameObject database = new GameObject("DatabaseConfig");
        // Same pattern as the root: the object stays inactive until it is parented and both
        // components are added, then it is activated at once, so its components wake before
        // MixUIManager's.
        database.SetActive(false);
        database.transform.SetParent(main.MainObjRoot.transform);
        main.DatabaseConfig = database.AddComponent<DatabasePage>();
        database.AddComponent<Loader.DownloadGlobal>();
        database.SetActive(true);

        // This object is created active, so its component also wakes before the root's components.
        new GameObject("StateMachine", typeof(RalraToStateMachine));

        root.SetActive(true);
        if (options.ContainsKey("--webgl"))   // `--webgl WebGlObj`: the browser viewer's loader, bound as its page would; the page's messages come by `send`
            main.instanceBindObj(options["--webgl"], null, typeof(Loader.DownloadWebGl)).name = options["--webgl"];
        return main;
    }
}
