/*
 * Central scene object that registers itself and owns the async model loader, ticking it every
 * frame. It plays background music and sound effects by config ID, moves the animal show particle
 * effect, and builds the inactive copies of models used by the center view. CameraInfo holds front
 * and back camera parameters parsed from a JSON string, choosing for each camera the offered
 * resolution closest to the screen.
 */
using UnityEngine;
using LitJson;

public class GameManager : MonoBehaviour
{
    [Header("中心位置模型父点")]
    public Transform mCameraCenterNode;
    private static bool misDebug = true;
    private ParticleSystem m_AnimalShowEffect;

    public static bool IsDebug
    {
        get
        {
            return misDebug;
        }
    }
    static GameManager _instance;
    public CameraInfo CameraInfo { get; private set; }
    void Awake()
    {
        _instance = this;
        GameBulletinBoard.GameManager = this;
        // Created in Awake so target behaviours can already queue loads from their Start.
        asyncLoadClss = new AsyncLoadClass(this);
        if (CameraInfo == null)
        {
            CameraInfo = new CameraInfo();
        }
    }

    void Start()
    {
        GameRegister.PreloadSystemRegister();
        PlayBackgroundMusic();
        // Requires a child named SOmobileFX_stars_2_bottom that has a ParticleSystem.
        m_AnimalShowEffect = transform.Find("SOmobileFX_stars_2_bottom").GetComponent<ParticleSystem>();
    }

    public static GameManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Update()
    {
        if (asyncLoadClss != null)
        {
            asyncLoadClss.Update();
        }
    }

    void PlayBackgroundMusic()
    {
        // Each call adds a new looping AudioSource; the clip comes from the background_music sound
        // ID.
        AudioSource audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.loop = true;
        audioSource.clip = SCSound.Single.getSoundClip(AnimatorConfig.Instance.getSoundFileFromID("background_music"));
        audioSource.Play();
    }

    public static void PlaySoundEffect(string soundID)
    {
        // The sound ID is resolved to a file name through AnimatorConfig's SoundConfig section
        // before playing.
        SCSound.Single.Play(AnimatorConfig.Instance.getSoundFileFromID(soundID));
    }

    public static void OnEffectWhenAnimalShow(Vector3 worldPosition)
    {
        // The null check runs only in debug builds.
        if (Debug.isDebugBuild)
        {
            if (!Instance || !Instance.m_AnimalShowEffect)
            {
                Debug.LogError("Instance.m_AnimalShowEffect NULL");
                return;
            }
        }
        ParticleSystem ps = Instance.m_AnimalShowEffect;
        // A single shared particle system is moved and replayed, so a second show restarts it at
        // the new position.
        ps.transform.position = worldPosition;
        ps.Play();
    }

    /// <summary>
    /// 加载模型到展示面板
    /// </summary>
    /// <param name="mName"></param>
    /// <param name="model"></param>
    public void LoadIntoCameraCenter(string mName, GameObject model)
    {
        // Without a center node nothing is copied, and an existing child with the same name also
        // stops the copy, so each name is copied only once.
        if (mCameraCenterNode == null)
        {
            return;
        }
        if (mCameraCenterNode.FindChild(mName))
        {
            return;
        }
        GameObject go = GameObject.Instantiate(model) as GameObject;
        // The copy starts inactive, and activating it is left to other code.
        go.SetActive(false);
        go.name = mName;
        go.transform.parent = mCameraCenterNode;
        go.transform.localPosition = Vector3.zero;
        // The layer is applied to every descendant, so the whole model sits on CenterCamera.
        int layer = LayerMask.NameToLayer("CenterCamera");
        ChangeLayers(go, layer);
        ObjectTouchHandle touchHandle = go.AddComponent<ObjectTouchHandle>();
        // The center view gets a zoom range of 0.33 to 2.0 and is given mCenterCamera.
        touchHandle.mMinZoom = 0.33f;
        touchHandle.mMaxZoom = 2.0f;
        touchHandle.mCameraObject = mCenterCamera;
    }

    /// <summary>
    /// Recurses depth first through all descendants.
    /// </summary>
    static void ChangeLayers(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform trans in go.transform)
        {
            ChangeLayers(trans.gameObject, layer);
        }
    }

    #region 异步加载代码

    private AsyncLoadClass asyncLoadClss;

    public void LoadAsyncModel(string modelName, System.Action<GameObject> e)
    {
        // Null before Awake, and any request made then is dropped with a warning.
        if (asyncLoadClss == null)
        {
            Debug.LogWarning(string.Format("asyncLoadClss no defined"));
            return;
        }
        asyncLoadClss.LoadAsyncModel(modelName, e);
    }
    #endregion

    public void InitCameraFromConfig(string config)
    {
        if (CameraInfo != null)
        {
            CameraInfo.Init(config);
        }
    }
    public Camera mCenterCamera;
}

/// <summary>
/// 摄像头个数与参数
/// </summary>
public class CameraInfo
{
    /// <summary>
    /// Becomes true once Init has run, even if the JSON has neither camera.
    /// </summary>
    bool isValid = false;
    CameraParameter front;
    CameraParameter back;
    public void Init(string config)
    {
        isValid = true;
        Debug.Log(config);
        JsonData jsonData = JsonMapper.ToObject(config);
        // front and back are both optional, and an absent key leaves that parameter null.
        if (jsonData.Keys.Contains("front"))
        {
            front = new CameraParameter(jsonData["front"]);
        }

        if (jsonData.Keys.Contains("back"))
        {
            back = new CameraParameter(jsonData["back"]);
        }
    }
    public class CameraParameter
    {
        int id;
        int maxFPS;
        int width;
        int height;

        public CameraParameter(JsonData data)
        {
            // id and fps must be JSON integers for the explicit int casts.
            id = (int)data["id"];
            maxFPS = (int)data["fps"];
            JsonData sizeJsonData = data["size"];
            // An empty size list falls back to the screen size: for 1920x1080 the height is 1080
            // and the width is (int)(1080 * 1920/1080f), about 1920.
            if (sizeJsonData.Count == 0)
            {
                height = Screen.height;
                width = (int)(height * (Screen.width * 1f / Screen.height));
            }
            else
            {
                int sw = Screen.width;
                int sh = Screen.height;
                int offw = int.MaxValue;
                for (int i = 0; i < sizeJsonData.Count; i++)
                {
                    JsonData sizeData = sizeJsonData[i];
                    int w = (int)sizeData["width"];
                    int h = (int)sizeData["height"];
                    // The distance is the summed absolute difference in width and height. For a
                    // 1920x1080 screen, 1280x720 scores 640 + 360 = 1000 and 1920x1080 scores 0.
                    // Only a strictly smaller score wins, so ties keep the earlier entry, and a
                    // score of 0 ends the search.
                    int t = Mathf.Abs(sw - w) + Mathf.Abs(sh - h);
                    if (t < offw)
                    {
                        offw = t;
                        width = w;
                        height = h;
                    }
                    if (t == 0)
                    {
                        width = w;
                        height = h;
                        break;
                    }
                }
            }
        }
        public int ID
        {
            get { return id; }
        }

        public int MaxFPS
        {
            get { return maxFPS; }
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }
    }

    public CameraParameter Front
    {
        get
        {
            return front;
        }
    }

    public CameraParameter Back
    {
        get
        {
            return back;
        }
    }

    public bool IsValid
    {
        get
        {
            return isValid;
        }
    }
}
