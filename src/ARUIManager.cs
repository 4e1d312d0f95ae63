/*
 * Drives the AR scene's screen UI: it indexes named child panels, wires their buttons to handlers,
 * and runs the photo capture and registration flows. Awake fills mPanelDictionary and the focus
 * image list, which every later call reads. Start publishes the instance on GameBulletinBoard so
 * target and registration code can call OnRegisterShow, OnRegisterBegin, OnRegisterComplete and
 * the focus effects. A photo hides all panels and the focus overlay for one rendered frame, reads
 * the screen, restores the UI, saves a JPG and notifies the Android side. Registration shows a
 * busy panel, starts a scan, and then waits for begin and complete callbacks that update the texts
 * and close the panels.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EasyAR;
using UnityEngine;
using UnityEngine.UI;

public class ARUIManager : MonoBehaviour
{
    /// <summary>
    /// Maps a panel name to its GameObject and holds only the panels actually found under this
    /// transform, so a missing panel is treated as absent by every lookup.
    /// </summary>
    Dictionary<string, GameObject> mPanelDictionary;
    /// <summary>
    /// Child names of the panels; each name serves both as the dictionary key and as the Find path.
    /// </summary>
    static class GamePanel
    {
        public static string MainPanel = "MainPanel";
        public static string HelperPanel = "HelperPanel";
        public static string RegisterPanel = "RegisterPanel";
        public static string HttpPanel = "HttpPanel";
    }

    void Awake()
    {
        mPanelDictionary = new Dictionary<string, GameObject>();
        AddPanelToDic(GamePanel.MainPanel);
        AddPanelToDic(GamePanel.HelperPanel);
        AddPanelToDic(GamePanel.RegisterPanel);
        AddPanelToDic(GamePanel.HttpPanel);
        // Button paths are relative to this transform; a missing object, or one without a Button,
        // is skipped without error.
        SetButtonClickEvent("MainPanel/Point1/ButtonHelper", OnMainPanel_HelperClick);
        SetButtonClickEvent("MainPanel/Point2/ButtonReversal", OnMainPanel_Reversal);
        SetButtonClickEvent("MainPanel/Point2/ButtonPhoto", OnMainPanel_Photo);

        SetButtonClickEvent("HelperPanel/Helper/Close", OnHelperPanel_Close);

        SetButtonClickEvent("RegisterPanel/Image/RegisterButton", OnRegisterGameNow);
        SetButtonClickEvent("RegisterPanel/Image/CloseButton", OnCloseRegisterNow);        
        // Needs a child named FocusPanel, whose direct children supply the focus images used by
        // the fade effects and by the photo flow.
        InitFocusUI();
    }

    void Start()
    {
        // Other components reach this instance only through GameBulletinBoard, which stays null
        // until this runs.
        GameBulletinBoard.ARUIManager = this;
    }

    void Update()
    {
        UpdateFoucusEffect();
    }

    /// <summary>
    /// Activates the named panel if it is known, and with isOnlyOne also deactivates every other
    /// panel. An unknown name, such as the empty string used before a photo, activates nothing, so
    /// with isOnlyOne all panels end up hidden.
    /// </summary>
    private void ShowUIPanel(string name, bool isOnlyOne = false)
    {
        if (mPanelDictionary.ContainsKey(name))
        {
            mPanelDictionary[name].SetActive(true);
        }
        if (isOnlyOne)
        {
            foreach (KeyValuePair<string, GameObject> item in mPanelDictionary)
            {
                if (item.Key.Equals(name))
                {
                    continue;
                }
                item.Value.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Deactivates a known panel and plays the close sound for any panel closed this way; an
    /// unknown name does nothing and plays no sound.
    /// </summary>
    private void HideUIPanel(string name)
    {
        if (mPanelDictionary.ContainsKey(name))
        {
            mPanelDictionary[name].SetActive(false);
            GameManager.PlaySoundEffect("help_btn_close");
        }
    }

    /// <summary>
    /// Reports activeSelf, so a panel counts as shown even while a parent is inactive; an unknown
    /// name reports false.
    /// </summary>
    private bool IsPanelShow(string name)
    {
        if (mPanelDictionary.ContainsKey(name))
        {
            return mPanelDictionary[name].activeSelf;
        }
        return false;
    }

    private void AddPanelToDic(string name)
    {
        // Panels missing from the hierarchy are skipped rather than raising, so the dictionary can
        // hold fewer than four entries.
        Transform transform = this.transform.Find(name);
        if (transform)
        {
            mPanelDictionary.Add(name, transform.gameObject);
        }
    }

    private void SetButtonClickEvent(string buttonPath, System.Action doing)
    {
        Transform transform = this.transform.Find(buttonPath);
        if (transform)
        {
            Button btn = transform.GetComponent<Button>();
            if (btn)
            {
                // Each call adds another listener, so wiring the same path twice runs the handler
                // twice per click.
                btn.onClick.AddListener(doing.Invoke);
            }
        }
    }

    /// <summary>
    /// 主面板
    /// </summary>
    private void OnMainPanel_HelperClick()
    {
        // Skips both the show and the click sound when the help panel is already open.
        if (!IsPanelShow(GamePanel.HelperPanel))
        {
            ShowUIPanel(GamePanel.HelperPanel);
            GameManager.PlaySoundEffect("main_btn_helper_click");
        }
    }

    private void OnMainPanel_Reversal()
    {
        // The first camera device behaviour from ARBuilder is cast with as, which yields null if
        // it is not a CameraDeviceBehaviour.
        CameraDeviceBehaviour camera = ARBuilder.Instance.CameraDeviceBehaviours[0] as CameraDeviceBehaviour;
        camera.ReversalCamera();
    }

    /// <summary>
    /// Running capture coroutine; while it is non-null a photo is in progress and further Photo
    /// clicks do nothing.
    /// </summary>
    IEnumerator mCaptureScreenshot;
    private void OnMainPanel_Photo()
    {
        if (mCaptureScreenshot == null)
        {
            GameManager.PlaySoundEffect("main_btn_photo_click");
            mCaptureScreenshot = getTexture2d();
            StartCoroutine(mCaptureScreenshot);
        }
    }
    /// <summary>
    /// 帮助面板
    /// </summary>
    private void OnHelperPanel_Close()
    {
        HideUIPanel(GamePanel.HelperPanel);
    }

    IEnumerator getTexture2d()
    {
        // On iPhone no capture is taken, and the busy flag is cleared at once so the button keeps
        // working.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            mCaptureScreenshot = null;
            yield break;
        }
        // The first wait lets the current frame finish before the UI is hidden; the second lets a
        // whole frame render without panels or focus images, so ReadPixels captures only the
        // camera view and models.
        yield return new WaitForEndOfFrame();
        OnPreTakePhotoToRender();
        yield return new WaitForEndOfFrame();
        Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, true);
        // The JPG bytes are taken before the texture is destroyed, so only the byte array outlives
        // this point.
        byte[] bytes = screenshot.EncodeToJPG();
        screenshot.Compress(true);
        screenshot.Apply();
        Destroy(screenshot);
        // Only the focus overlay and MainPanel are restored; any other panel that was open before
        // the photo, such as HelperPanel, stays hidden.
        OnPostTakePhotoToRender();
        string filePath;
        try
        {
            filePath = SaveImageToStorage(bytes);
        }
        catch
        {
            // Cleared here too, or a failed write would block every later photo.
            mCaptureScreenshot = null;
            throw;
        }
        // Waits 0.1 s after the file write before the Android side is notified with the file's
        // path.
        yield return new WaitForSeconds(0.1f);
        OnPostPhoto(filePath);
        // Cleared only after the notification, so a new photo cannot start until the whole
        // sequence has ended.
        mCaptureScreenshot = null;
    }

    void OnPreTakePhotoToRender()
    {
        // The empty name matches no panel, so this hides every panel and shows none.
        ShowUIPanel(string.Empty, true);
        OnHideOrShowFocus(false);
    }

    void OnPostTakePhotoToRender()
    {
        OnHideOrShowFocus(true);
        ShowUIPanel(GamePanel.MainPanel);
    }

    string SaveImageToStorage(byte[] bytes)
    {
        // The tick count gives each capture its own file name.
        string fileName = string.Format("ARImage_{0}.jpg", System.DateTime.Now.Ticks);

        string mScreenshotPath;
        // Android writes to a fixed folder under DCIM, and other platforms use a Photo folder next
        // to the application's data folder. The folder is created on first use, and WriteAllBytes
        // overwrites any file with the same path.
        if (Application.platform == RuntimePlatform.Android)
        {
            mScreenshotPath = "/mnt/sdcard/DCIM/ARZoo";
        }
        else
        {
            mScreenshotPath = Application.dataPath + "/../Photo";
        }
        if (!Directory.Exists(mScreenshotPath))
        {
            Directory.CreateDirectory(mScreenshotPath);
        }
        mScreenshotPath = mScreenshotPath + "/" + fileName;
        File.WriteAllBytes(mScreenshotPath, bytes);
        return mScreenshotPath;
    }

    void OnPostPhoto(string filePath)
    {
        // Calls the static sendCameraUpdateView on the named Java helper class, passing the
        // activity and the saved path; whether the callback runs on a given platform is up to
        // SCUtil.
        SCUtil.OnAndroidClassCallStatic("com.talrito.game.unity.UnityHelper", (AndroidJavaClass android, AndroidJavaObject activity) =>
        {
            android.CallStatic("sendCameraUpdateView", activity, filePath);
        });
    }

    /// <summary>
    /// Filled once in InitFocusUI and then read by the fade methods and by OnHideOrShowFocus.
    /// </summary>
    private List<Image> mfocusImages = new List<Image>();
    private void InitFocusUI()
    {
        Transform trans = this.transform.Find("FocusPanel");
        for (int i = 0, max = trans.childCount; i < max; i++)
        {
            mfocusImages.Add(trans.GetChild(i).GetComponent<Image>());
        }
    }

    /// <summary>
    /// Fades every focus image to full alpha over t seconds, which makes the overlay visible.
    /// </summary>
    public void FoucesLostEffect(float t = 0.1f)
    {
        int max = mfocusImages.Count;
        while (max-- > 0)
        {
            mfocusImages[max].CrossFadeAlpha(1f, t, false);
        }
    }

    /// <summary>
    /// Fades every focus image to alpha 0 over t seconds, hiding the overlay; targets call this
    /// when a model appears.
    /// </summary>
    public void FocusGetEffect(float t = 0.1f)
    {
        int max = mfocusImages.Count;
        while (max-- > 0)
        {
            mfocusImages[max].CrossFadeAlpha(0f, t, false);
        }
    }
    private void UpdateFoucusEffect()
    {
    }

    /// <summary>
    /// Records whether the overlay was visible when it was hidden for a photo, so the overlay is
    /// restored only if it had been visible.
    /// </summary>
    bool misPreFocus = false;
    private void OnHideOrShowFocus(bool misShow)
    {
        if (!misShow)
        {
            misPreFocus = false;
            int max = mfocusImages.Count;
            if (max > 0)
            {
                // The first image stands for all of them, since both fade methods always set every
                // image together; an alpha above 0.01 counts as visible.
                misPreFocus = mfocusImages[0].GetComponent<CanvasRenderer>().GetAlpha() > 0.01f;
            }
            FocusGetEffect(0f);
        }
        else
        {
            if (misPreFocus)
            {
                FoucesLostEffect(0f);
            }
            misPreFocus = false;
        }
    }

    /// <summary>
    /// 注册面板
    /// </summary>
    public void OnRegisterShow()
    {
        // Resets both texts to the first step each time the panel opens, so an earlier failure
        // message does not reappear.
        if (!IsPanelShow(GamePanel.RegisterPanel))
        {
            RegisterTextUiDisplay(ARLanguage.register1_must_scan);
            RegisterButtonTextUiDisplay(ARLanguage.register1_button_text);
            ShowUIPanel(GamePanel.RegisterPanel);
        }
    }

    public void OnCloseRegisterNow()
    {
        HideUIPanel(GamePanel.RegisterPanel);
    }

    /// <summary>
    /// True from a scan request until OnRegisterBegin; the 1 s timeout hides HttpPanel only while
    /// this is still true.
    /// </summary>
    bool misScanAction = false;
    void OnRegisterGameNow()
    {
        ShowUIPanel(GamePanel.HttpPanel);
        misScanAction = true;
        // If OnRegisterBegin has not arrived within 1 s, the busy panel is hidden again.
        SCUtil.ScheduleOnce.CreateActive(this, 1f, () =>
        {
            if (misScanAction)
            {
                misScanAction = false;
                if (IsPanelShow(GamePanel.HttpPanel))
                {
                    HideUIPanel(GamePanel.HttpPanel);
                }
            }
        });
        // On the Windows editor or player no scanner is launched. Instead, after 0.5 s a fixed
        // code string is sent through OnResultQRString to the object named QRCode, with no error
        // if it has no such receiver.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            SCUtil.ScheduleOnce.CreateActive(this, 0.5f, () =>
            {
                GameObject.Find("QRCode").SendMessage("OnResultQRString", "REGISTER_CODE_PLACEHOLDER", SendMessageOptions.DontRequireReceiver);
            });
            return;
        }
        // Other platforms open the native scanner, whose result is handled outside this class.
        EasyCodeScanner.launchScanner(true, ARLanguage.scan_title_text, -1, true);
    }

    static System.Action cd;

    public void OnRegisterBegin()
    {
        // Clearing the flag makes the pending 1 s timeout leave HttpPanel showing while
        // registration runs.
        misScanAction = false;
        RegisterTextUiDisplay(ARLanguage.register2_late_scan);
        RegisterButtonTextUiDisplay(ARLanguage.register2_button_text);
    }

    /// <summary>
    /// On failure the button text changes and RegisterPanel stays open for another try through the
    /// same button. HttpPanel closes after 0.8 s in either case, and RegisterPanel closes with it
    /// only on success.
    /// </summary>
    public void OnRegisterComplete(bool isSuccess, string text)
    {
        RegisterTextUiDisplay(text);
        if (!isSuccess)
        {
            RegisterButtonTextUiDisplay(ARLanguage.register3_button_text);
        }
        SCUtil.ScheduleOnce.CreateActive(this, 0.8f, () =>
        {
            HideUIPanel(GamePanel.HttpPanel);
            if (isSuccess)
            {
                HideUIPanel(GamePanel.RegisterPanel);
            }
        });
    }
    /// <summary>
    /// Cached on first use; RegisterPanel must be in mPanelDictionary, or the dictionary lookup
    /// throws KeyNotFoundException.
    /// </summary>
    Text mRegisterText = null;
    private void RegisterTextUiDisplay(string text)
    {
        if (mRegisterText == null)
        {
            mRegisterText = mPanelDictionary[GamePanel.RegisterPanel].transform.Find("Image/Text").GetComponent<Text>();
        }
        mRegisterText.text = text;
    }

    /// <summary>
    /// Cached on first use, with the same requirement on RegisterPanel as the text above.
    /// </summary>
    Text mRegisterButtonText = null;
    private void RegisterButtonTextUiDisplay(string text)
    {
        if (mRegisterButtonText == null)
        {
            mRegisterButtonText = mPanelDictionary[GamePanel.RegisterPanel].transform.Find("Image/RegisterButton/Text").GetComponent<Text>();
        }
        mRegisterButtonText.text = text;
    }
}
