/*
 * Drives the whole game through text commands (found, lost, click, touch, key, wait, scan, camera,
 * platform) sent to Host, and checks the scene tree, UI texts and the console log those commands
 * leave behind. Each test starts from a fresh Host.Start, and helpers look up objects by slash
 * paths from a root object. Assertions read log lines, active flags, transforms, renderer alpha,
 * saved photo files and config getters. Tests share static engine and game state, so the assembly
 * disables parallel runs.
 */
using System;
using System.IO;
using System.Linq;
using EasyAR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// Collects every console line written since this test's constructor ran, because
    /// Console.SetOut points the console here.
    /// </summary>
    StringWriter output = new StringWriter();
    static string PhotoFolder = Directory.GetCurrentDirectory() + "/Photo";

    public JobTests()
    {
        Console.SetOut(output);
        Host.Start();
    }

    /// <summary>
    /// Runs the commands in order and returns the whole log so far, not just the lines these
    /// commands added.
    /// </summary>
    string Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Command(line);
        }
        return output.ToString();
    }

    static Transform Find(string path)
    {
        // Splits only at the first slash: "UI/RegisterPanel/Image" gives the root "UI" and the
        // child path "RegisterPanel/Image".
        string[] names = path.Split('/', 2);
        // The root must have no parent; First throws if no such object exists, which fails the
        // test.
        Transform root = Engine.Objects.First(g => !g.transform.parent && g.name == names[0]).transform;
        return names.Length == 1 ? root : root.Find(names[1]);
    }

    static bool Shown(string path) => Find(path).gameObject.activeInHierarchy;
    static string TextOf(string path) => Find("UI/" + path).GetComponent<Text>().text;
    /// <summary>
    /// Alpha of the first focus marker: 0 while a card model or photo hides it, 1 once it is shown
    /// again.
    /// </summary>
    static float FocusAlpha => Find("UI/FocusPanel/Focus0").GetComponent<CanvasRenderer>().GetAlpha();
    /// <summary>
    /// The photo folder may not exist before the first photo, so a missing folder counts as no
    /// photos.
    /// </summary>
    static string[] Photos => Directory.Exists(PhotoFolder) ? Directory.GetFiles(PhotoFolder) : new string[0];

    void WaitForRegisterAnswer()
    {
        // Polls at most 50 times, 0.1 s apart, so up to 5 s of game time, until the button shows
        // the text used after an answer.
        for (int i = 0; i < 50 && TextOf("RegisterPanel/Image/RegisterButton/Text") != ARLanguage.register3_button_text; i++)
        {
            Run("wait 0.1");
        }
    }

    [Fact]
    public void StartPlaysBackgroundMusicAndLoadsUnregisteredState()
    {
        // Reads the log the constructor's Host.Start wrote, since this test runs no commands.
        Assert.Contains("AudioSource plays background (loop)", output.ToString());
        Assert.False(GameBulletinBoard.GameRegister.IsArZooRegister());
    }

    [Fact]
    public void FreeCardFoundShowsItsModelWithSoundAndStars()
    {
        string text = Run("found panda", "wait 0.1");
        Assert.True(Shown("panda/panda"));
        Assert.Contains("AudioSource plays card_show once", text);
        Assert.Contains("SOmobileFX_stars_2_bottom plays at", text);
        Assert.Equal(0f, FocusAlpha);
        Assert.False(Shown("CameraCenter/panda"));
        // The hidden centre-view copy of the card sits on layer 8.
        Assert.Equal(8, Find("CameraCenter/panda").gameObject.layer);
    }

    [Fact]
    public void CardThatNeedsRegisterOpensRegisterPanel()
    {
        Run("found tiger", "wait 0.1");
        Assert.True(Shown("UI/RegisterPanel"));
        Assert.Equal("Register the game to see this animal.", TextOf("RegisterPanel/Image/Text"));
        Assert.Equal("Scan register code", TextOf("RegisterPanel/Image/RegisterButton/Text"));
        Assert.False(Shown("tiger"));
    }

    [Fact]
    public void LostCardShowsItsModelInCentreView()
    {
        Run("found panda", "wait 0.1", "lost panda");
        Assert.False(Shown("panda"));
        Assert.True(Shown("CameraCenter/panda"));
    }

    [Fact]
    public void HelpPanelOpensAndClosesWithSounds()
    {
        Assert.Contains("AudioSource plays helper once", Run("click MainPanel/Point1/ButtonHelper"));
        Assert.True(Shown("UI/HelperPanel"));
        Assert.Contains("AudioSource plays close once", Run("click HelperPanel/Helper/Close"));
        Assert.False(Shown("UI/HelperPanel"));
    }

    [Fact]
    public void CameraSwitchSwapsBackAndFront()
    {
        CameraDeviceBaseBehaviour camera = ARBuilder.Instance.CameraDeviceBehaviours[0];
        // The flag starts unset (null) and is only set once the front camera is chosen.
        Assert.Null(GL.revertBackfacing);
        Run("click MainPanel/Point2/ButtonReversal");
        Assert.Equal(CameraDevice.Device.Front, camera.CameraDeviceType);
        Assert.True(GL.revertBackfacing);
        Run("click MainPanel/Point2/ButtonReversal");
        Assert.Equal(CameraDevice.Device.Back, camera.CameraDeviceType);
    }

    [Fact]
    public void PhotoSavesScreenJpegAndBringsUiBack()
    {
        string[] before = Photos;
        Run("click MainPanel/Point2/ButtonPhoto");
        Assert.False(Shown("UI/MainPanel"));
        Assert.Equal(0f, FocusAlpha);
        Run("wait 0.3");
        string photo = Assert.Single(Photos.Except(before));
        Assert.Matches(@"ARImage_\d+\.jpg$", photo);
        byte[] jpeg = File.ReadAllBytes(photo);
        // Looks for the JPEG SOF0 marker FF C0; after it come a 2-byte length and a 1-byte
        // precision, so height is at bytes 5–6 and width at 7–8, big-endian. The range stops 9
        // bytes early so sof + 8 stays inside the array.
        int sof = Enumerable.Range(0, jpeg.Length - 9).First(i => jpeg[i] == 0xFF && jpeg[i + 1] == 0xC0);
        // 720 high and 1280 wide.
        Assert.Equal(720, jpeg[sof + 5] << 8 | jpeg[sof + 6]);
        Assert.Equal(1280, jpeg[sof + 7] << 8 | jpeg[sof + 8]);
        Assert.True(Shown("UI/MainPanel"));
        Assert.Equal(1f, FocusAlpha);
    }

    [Fact]
    public void RegisterCodeIsRefusedByServer()
    {
        Run("found tiger", "click RegisterPanel/Image/RegisterButton");
        Assert.True(Shown("UI/HttpPanel"));
        Assert.Contains("Scanner opened: Scan the register code", output.ToString());
        Run("scan ABC123");
        Assert.Equal("Checking the register code...", TextOf("RegisterPanel/Image/Text"));
        Assert.Equal("Please wait", TextOf("RegisterPanel/Image/RegisterButton/Text"));
        WaitForRegisterAnswer();
        Assert.Equal("Code ABC123 refused", TextOf("RegisterPanel/Image/Text"));
        Assert.Equal("Scan again", TextOf("RegisterPanel/Image/RegisterButton/Text"));
        Assert.False(GameBulletinBoard.GameRegister.IsArZooRegister());
        Run("wait 0.9");
        Assert.False(Shown("UI/HttpPanel"));
        Run("click RegisterPanel/Image/CloseButton");
        Assert.False(Shown("UI/RegisterPanel"));
    }

    [Fact]
    public void BackKeyQuitsOnAndroidOnly()
    {
        // On the default platform Escape does nothing; only after switching to Android does it
        // quit.
        Run("key escape");
        Assert.False(Application.isQuitting);
        Run("platform Android", "key escape");
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void DragFollowsFingerAndReturnsOnRelease()
    {
        // A touch starting at 100,100 does not move the Drag object, while one starting at 640,360
        // and moving 72 pixels right puts it at x 1.
        Run("touch Began 100 100", "touch Moved 200 200");
        Assert.Equal(0f, Find("Drag").position.x);
        Run("touch Began 640 360", "touch Moved 712 360");
        Assert.Equal(1f, Find("Drag").position.x, 3);
        Run("touch Ended 712 360");
        Assert.Equal(0f, Find("Drag").position.x);
    }

    [Fact]
    public void ModelTouchSpinsAndScalesWithinZoomRange()
    {
        // A 100-pixel move to the right over the model turns it to -50 degrees around y.
        Run("found panda", "wait 0.1", "touch Began 600 300", "touch Moved 700 300");
        Transform model = Find("panda/panda");
        Assert.Equal(-50f, model.localEulerAngles.y);
        // The two fingers go from 200 pixels apart to 600 apart, three times wider, yet the test
        // expects scale 2, the top of the zoom range.
        Run("touch Began 540 360 740 360", "touch Moved 340 360 940 360");
        Assert.Equal(2f, model.localScale.x);
        // Losing and finding the card again resets rotation and scale.
        Run("lost panda", "found panda");
        Assert.Equal(0f, model.localEulerAngles.y);
        Assert.Equal(1f, model.localScale.x);
    }

    [Fact]
    public void CameraConfigPicksNearestSizes()
    {
        // The front camera offers 1920x1080 and 1024x768, and the test expects 1024x768. The back
        // camera has no sizes, so 1280x720 is expected, with its own fps of 25.
        Run("camera {\"front\":{\"id\":1,\"fps\":30,\"size\":[{\"width\":1920,\"height\":1080},{\"width\":1024,\"height\":768}]},"
            + "\"back\":{\"id\":0,\"fps\":25,\"size\":[]}}");
        CameraInfo info = GameBulletinBoard.GameManager.CameraInfo;
        Assert.Equal(1024, info.Front.Width);
        Assert.Equal(768, info.Front.Height);
        Assert.Equal(25, info.Back.MaxFPS);
        Assert.Equal(1280, info.Back.Width);
        Assert.Equal(720, info.Back.Height);
    }

    [Fact]
    public void ConfigGettersReadTheConfigFiles()
    {
        Application.systemLanguage = SystemLanguage.English;
        AnimatorConfig config = AnimatorConfig.Instance;
        Assert.Equal("panda_idle", config.getAnimalAnimator("panda", "idle"));
        Assert.Equal("background", config.getSoundFileFromID("background_music"));
        Assert.True(config.IsAnimalNotNeedRegister("panda"));
        Assert.False(config.IsAnimalNotNeedRegister("tiger"));
        Assert.Equal("Scan again", config.getLanguageText("register3_button_text"));
        Assert.Equal("AR animal cards", ApplicationConfig.getInstance().application.name);
    }

    [Fact]
    public void AsyncLoadClassLoadsNameOnceWhenAskedTwiceBeforeLoadEnds()
    {
        int loads = 0;
        AsyncLoadClass loader = new AsyncLoadClass(GameBulletinBoard.GameManager);
        // Two requests arrive before any frame runs; each callback adds to the counter, so a count
        // of 1 after five frames means only one callback ran.
        loader.LoadAsyncModel("tiger", model => loads++);
        loader.LoadAsyncModel("tiger", model => loads++);
        for (int i = 0; i < 5; i++)
        {
            loader.Update();
            Engine.RunFrame();
        }
        Assert.Equal(1, loads);
    }

    [Fact]
    public void CameraConfigExactSizeWinsOverEarlierNearOne()
    {
        // The first entry is one pixel wider than 1280x720, yet the exact 1280x720 later in the
        // list is expected. With no "back" entry the back info stays null.
        Run("camera {\"front\":{\"id\":1,\"fps\":30,\"size\":[{\"width\":1281,\"height\":720},{\"width\":1280,\"height\":720}]}}");
        Assert.Equal(1280, GameBulletinBoard.GameManager.CameraInfo.Front.Width);
        Assert.Null(GameBulletinBoard.GameManager.CameraInfo.Back);
    }

    [Fact]
    public void RegisterWaitPanelClosesWithoutCodeAndRefusalKeepsCardsLocked()
    {
        // With no scan the wait panel is still up 0.8 s after the click but gone by 1.1 s.
        Run("found tiger", "click RegisterPanel/Image/RegisterButton", "wait 0.8");
        Assert.True(Shown("UI/HttpPanel"));
        Run("wait 0.3");
        Assert.False(Shown("UI/HttpPanel"));
        // On WindowsPlayer the click sends a fixed code without a scan, and the server refuses it.
        Run("platform WindowsPlayer", "click RegisterPanel/Image/RegisterButton", "wait 0.6");
        WaitForRegisterAnswer();
        Assert.Equal("Code REGISTER_CODE_PLACEHOLDER refused", TextOf("RegisterPanel/Image/Text"));
        Run("click RegisterPanel/Image/CloseButton", "found tiger");
        Assert.True(Shown("UI/RegisterPanel"));
        Assert.False(Shown("tiger"));
    }

    [Fact]
    public void PhotoIgnoresSecondTapAndRestoresOnlyShownFocus()
    {
        string[] before = Photos;
        // The second tap comes during the first capture, so only one file appears. Focus stays
        // hidden because a card model was showing when the photo began.
        Run("found panda", "wait 0.1", "click MainPanel/Point2/ButtonPhoto", "click MainPanel/Point2/ButtonPhoto", "wait 0.3");
        Assert.Single(Photos.Except(before));
        Assert.Equal(0f, FocusAlpha);
        string text = Run("platform Android", "click MainPanel/Point2/ButtonPhoto", "wait 0.3");
        // On Android the path is read from the logged call's first argument, and the file is
        // deleted afterwards.
        string photo = text.Split(".sendCameraUpdateView(com.unity3d.player.UnityPlayer.currentActivity, ")[1].Split(')')[0];
        Assert.StartsWith("/mnt/sdcard/DCIM/", photo);
        File.Delete(photo);
    }

    [Fact]
    public void ConfigPicksChineseTextsForChineseSystem()
    {
        foreach (SystemLanguage language in new[] { SystemLanguage.Chinese, SystemLanguage.ChineseSimplified, SystemLanguage.ChineseTraditional })
        {
            // Restarts the host for each language, then sets it, and the test expects the next
            // read of ARLanguage to give the Chinese text for the key that reads "Scan again" in
            // English.
            Host.Start();
            Application.systemLanguage = language;
            Assert.Equal("重新扫描", ARLanguage.register3_button_text);
        }
    }
}
