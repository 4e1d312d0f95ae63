// The start: plays the host (the engine with its scene, the tracker, the touch screen, keys and the QR
// scanner). Builds the scene, then runs one command a line from standard input, a frame after each.
using System;
using System.Collections.Generic;
using System.Linq;
using EasyAR;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    static string registerUrl;
    static Dictionary<string, ITargetEventHandler> targets = new Dictionary<string, ITargetEventHandler>();
    public static GameObject UI;

    static void Main()
    {
        Start();
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            Command(line.Trim());
        }
    }

    /// <summary>
    /// Builds the scene as a loaded scene holds it: every root inactive, then activated, so all Awakes
    /// run before any Start; then runs the first frame.
    /// </summary>
    public static void Start()
    {
        Engine.Reset();
        LayerMask.layers["CenterCamera"] = 8;
        List<GameObject> roots = new List<GameObject>();
        GameObject Root(string name, params Type[] types)
        {
            GameObject root = new GameObject(name);
            root.SetActive(false);
            roots.Add(root);
            return Node(root.transform, "", types);
        }
        Root("AnimatorConfig", typeof(AnimatorConfig)).GetComponent<AnimatorConfig>().mjsonAssets = Resources.Load<TextAsset>("Config/AnimatorConfig");
        GameObject center = Root("CameraCenter", typeof(CameraCenter));
        GameManager manager = Root("GameManager", typeof(GameManager)).GetComponent<GameManager>();
        Node(manager.transform, "SOmobileFX_stars_2_bottom", typeof(ParticleSystem));
        manager.mCameraCenterNode = center.transform;
        manager.mCenterCamera = Root("CenterCamera", typeof(Camera)).GetComponent<Camera>();
        GameObject arCamera = Root("ARCamera", typeof(Camera), typeof(CameraDeviceBehaviour), typeof(CameraPreCull));
        Camera.main = arCamera.GetComponent<Camera>();
        arCamera.GetComponent<CameraDeviceBehaviour>().CameraDeviceType = CameraDevice.Device.Back;
        registerUrl = registerUrl ?? RegisterServer.Start();
        Root("QRCode", typeof(GameRegister)).GetComponent<GameRegister>().mRegisterUrl = registerUrl;
        UI = Root("UI", typeof(ARUIManager));
        foreach (string button in new[] { "MainPanel/Point1/ButtonHelper", "MainPanel/Point2/ButtonReversal", "MainPanel/Point2/ButtonPhoto",
            "HelperPanel/Helper/Close", "RegisterPanel/Image/RegisterButton", "RegisterPanel/Image/CloseButton" })
        {
            Node(UI.transform, button, typeof(Button));
        }
        Node(UI.transform, "RegisterPanel/Image/Text", typeof(Text));
        Node(UI.transform, "RegisterPanel/Image/RegisterButton/Text", typeof(Text));
        Node(UI.transform, "HttpPanel").SetActive(false);
        for (int i = 0; i < 4; i++)
        {
            Node(UI.transform, "FocusPanel/Focus" + i, typeof(CanvasRenderer), typeof(Image));
        }
        UI.transform.Find("HelperPanel").gameObject.SetActive(false);
        UI.transform.Find("RegisterPanel").gameObject.SetActive(false);
        targets.Clear();
        foreach (string name in new[] { "panda", "tiger" })
        {
            EasyImageTargetBehaviour target = Root(name, typeof(EasyImageTargetBehaviour)).GetComponent<EasyImageTargetBehaviour>();
            target.Name = name;
            targets[name] = target;
        }
        Root("Drag", typeof(BoxCollider2D), typeof(DragScript));
        Root("AndroidBackQuit", typeof(AndroidBackQuit));
        roots.ForEach(root => root.SetActive(true));
        Engine.RunFrame();
    }

    /// <summary>
    /// Finds or makes the objects along path under parent and adds the components to the last one.
    /// </summary>
    static GameObject Node(Transform parent, string path, params Type[] types)
    {
        foreach (string name in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            Transform child = parent.Find(name);
            if (!child)
            {
                child = new GameObject(name).transform;
                child.parent = parent;
            }
            parent = child;
        }
        foreach (Type type in types)
        {
            parent.gameObject.AddComponent(type);
        }
        return parent.gameObject;
    }

    public static void Command(string line)
    {
        string[] words = line.Split(' ');
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "platform": Application.platform = Enum.Parse<RuntimePlatform>(rest); break;
            case "found": targets[rest].OnTargetFound(new Target()); break;
            case "lost": targets[rest].OnTargetLost(new Target()); break;
            case "click": UI.transform.Find(rest).GetComponent<Button>().onClick.Invoke(); break;
            case "scan": GameObject.Find("QRCode").SendMessage("OnResultQRString", rest); break;
            case "key": Input.keysDown.Add(Enum.Parse<KeyCode>(rest, true)); break;
            case "camera": GameObject.Find("GameManager").SendMessage("InitCameraFromConfig", rest); break;
            case "wait": Engine.Wait(float.Parse(rest)); return;
            case "scene": Engine.Objects.Where(g => !g.transform.parent).ToList().ForEach(g => Print(g.transform, "")); break;
            case "touch":
                float[] xy = words.Skip(2).Select(float.Parse).ToArray();
                Input.SetTouches(Enum.Parse<TouchPhase>(words[1], true), Enumerable.Range(0, xy.Length / 2).Select(i => new Vector2(xy[2 * i], xy[2 * i + 1])).ToArray());
                break;
            default: Console.WriteLine("Unknown command: " + line); break;
        }
        Engine.RunFrame();
    }

    static void Print(Transform t, string indent)
    {
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        Text text = t.GetComponent<Text>();
        CanvasRenderer canvas = t.GetComponent<CanvasRenderer>();
        Console.WriteLine(indent + t.name + " " + t.position + " scale " + t.localScale + " angles " + t.localEulerAngles
            + (text ? " text \"" + text.text + "\"" : "") + (canvas ? " alpha " + canvas.GetAlpha() : ""));
        foreach (Transform child in t)
        {
            Print(child, indent + "  ");
        }
    }
}
