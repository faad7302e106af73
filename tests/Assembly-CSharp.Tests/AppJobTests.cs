/*
 * Runs the app's jobs as one story over one scene. xUnit shares a single SceneRun across the class
 * and ByNameOrderer sorts the tests by name, so each test starts where the previous one stopped
 * and may fail when run alone. The tests drive the UI by path, Until runs engine frames until a
 * condition holds, and the helper process plays the sensors. Early choices, such as Kapture02 on
 * the left hand and the tips turned off, are what the last test expects to find saved and
 * restored.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static HelperFixture;
using static SceneRun;

/// <summary>
/// The app's jobs A1-A12 through the main scene as Player.exe builds it, with ControllerCenter as
/// the start, in order: start-up, tips, details, sensors, calibration, deploy, power off, body
/// sizes, quit and the next start.
/// </summary>
[TestCaseOrderer("ByNameOrderer", "Assembly-CSharp.Tests")]
public class AppJobTests : IClassFixture<SceneRun>
{
    /// <summary>
    /// Paths are relative to SceneRun.View, which Find prepends. Side ends in a slash, while
    /// Devices and List are extended with one.
    /// </summary>
    const string Side = "UI/SidePanel/";
    const string Devices = "Details/Devices";
    const string List = "Details/BodyManager/List";
    static readonly Color Green = Color.green;
    static readonly Color Gray = new Color(0.5f, 0.5f, 0.5f);
    static readonly Color Orange = new Color(1f, 0.5f, 0f);
    readonly SceneRun run;

    public AppJobTests(SceneRun run)
    {
        this.run = run;
    }

    /// <summary>
    /// This is read anew on each use, so it sees the scene that A12 restarts. Its path is absolute,
    /// not under View.
    /// </summary>
    static BodyDeviceData Pairs => EngineHost.Find("Main/ControllerCenter").GetComponent<ControllerCenter>().m_BodyDeviceData;

    /// <summary>
    /// Gives the path of a device's list item by its position in Names. For Names {"Kapture02",
    /// "Angleasy01"}, Item("Angleasy01") gives Details/Devices/DeviceItem(Clone)[1], and an
    /// unlisted name gives [-1].
    /// </summary>
    static string Item(string name) => Devices + "/DeviceItem(Clone)[" + Array.IndexOf(Names(Devices), name) + "]";

    static bool Calibrated => Interactable(Side + "Calibration") && Interactable(Side + "Deploy");

    [Fact]
    public void A01_StartUpListsPresetsAppliesTheUserConfigAndWaitsForPairing()
    {
        // The A11 tests rely on these sixteen presets, because the first custom config gets index
        // 16.
        Assert.Equal(16, Names(List).Length);
        Assert.Equal("Female150", Text(Side + "BodyDetails/Name"));
        // SceneRun's user config pairs Angleasy01 with bodyIndex 0, which is read here as the
        // head.
        Assert.True(Pairs.TryGetDeviceName(BodySegment.head, out string head) && head == "Angleasy01");
        Assert.True(Active("UI/Overlay/Tips") && Active("UI/Reminder"));
        Assert.False(Interactable(Side + "Calibration") || Interactable(Side + "Deploy") || Interactable(Side + "PowerOff"));
    }

    [Fact]
    public void A02_TipsPageWithArrowsAndKeepTheDontShowChoice()
    {
        const string Tips = "UI/Overlay/Tips/";
        Assert.False(Active(Tips + "Left"));
        // Two Right clicks reach the last page, where Right hides and the third indicator turns
        // white.
        Assert.True(Click(Tips + "Right") && Click(Tips + "Right"));
        Assert.True(Active(Tips + "Left") && !Active(Tips + "Right"));
        Assert.Equal(Color.white, Colour(Tips + "Indicators/Indicator(Clone)[2]"));
        Assert.Equal(Gray, Colour(Tips + "Indicators/Indicator(Clone)[0]"));
        // DontShow writes showTips 0 to PlayerPrefs at once, and A12 finds it saved as false.
        Assert.True(Click(Tips + "DontShow"));
        Assert.Equal(0, PlayerPrefs.GetInt("showTips"));
        Assert.True(Click(Tips + "Close"));
        Assert.False(Active("UI/Overlay/Tips"));
    }

    [Fact]
    public void A03_DetailsOpenAfterTheAnimationAndScanWhileOpen()
    {
        Assert.True(Click(Side + "Expand"));
        // Right after Expand, neither panel is active while the animation plays.
        Assert.False(Active("UI") || Active("Details"));
        Assert.True(Until(() => Active("Details"), 3));
        // The scan shows up in the helper's output, which SceneRun collects.
        Assert.True(Until(() => run.Printed("Start device watcher")));
        Assert.True(Active("Details/ScanStatus/Scanning") && !Active("Details/ScanStatus/Idle"));
    }

    [Fact]
    public void A04_SupportedSensorsAreListedAndConnectByThemselves()
    {
        // Of the helper's three devices, only the two supported sensors are listed, and an enabled
        // Expand shows that each connected by itself. The list order is not fixed, hence the
        // OrderBy.
        Assert.True(Until(() => Names(Devices).Length == 2 && Interactable(Item("Angleasy01") + "/Expand") && Interactable(Item("Kapture02") + "/Expand")));
        Assert.Equal(new[] { "Angleasy01", "Kapture02" }, Names(Devices).OrderBy(n => n));
        // Deploy stays off until a calibration has finished.
        Assert.True(Until(() => !Active("UI/Reminder") && Interactable(Side + "Calibration") && !Interactable(Side + "Deploy")));
    }

    [Fact]
    public void A05_PairButtonsBindTheDeviceAndTheBulbsFollow()
    {
        Assert.True(Click(Item("Kapture02") + "/Expand"));
        Assert.True(Click(Item("Kapture02") + "/Pairs/leftHand"));
        Assert.True(Pairs.TryGetDeviceName(BodySegment.leftHand, out string hand) && hand == "Kapture02");
        Assert.Equal(Green, Colour(Item("Kapture02") + "/Pairs/leftHand"));
        Assert.Equal("Kapture02", Text("Details/DeviceInfo/Hand_L/NameUI/Name"));
        Assert.Equal("Angleasy01", Text("Details/DeviceInfo/Head/NameUI/Name"));
        Assert.True(Until(() => Colour("Details/Bulbs/Head") == Green));
        Assert.Equal(Gray, Colour("Details/Bulbs/Chest"));
    }

    [Fact]
    public void A05_ScanAgainKeepsTheConnectedSensorsPairable()
    {
        Assert.True(Click("Details/Done"));
        Assert.True(Until(() => Active("UI"), 3) && Click(Side + "Expand"));
        Assert.True(Until(() => Active("Details"), 3) && Click("Details/Scan"));
        EngineHost.Run(1);
        Assert.True(Interactable(Item("Angleasy01") + "/Expand") && Interactable(Item("Kapture02") + "/Expand"));
        // Pairing Kapture02 to the left hand after the right hand moves it, which leaves the right
        // hand unpaired.
        Assert.True(Click(Item("Kapture02") + "/Pairs/rightHand") && Click(Item("Kapture02") + "/Pairs/leftHand"));
        Assert.True(Pairs.TryGetDeviceName(BodySegment.leftHand, out string hand) && hand == "Kapture02");
        Assert.False(Pairs.TryGetDeviceName(BodySegment.rightHand, out _));
    }

    [Fact]
    public void A06_BatteryRepliesFillTheIconsAndLowBatteryShows()
    {
        // The helper gives batteries of 80 and 15, shown as the 75 and 0 icons. Like 20 in
        // RuleTests, 15 gives the low battery bulb, hence the orange hand.
        Assert.True(Until(() => Active("Details/DeviceInfo/Head/Battery/75") && Active("Details/DeviceInfo/Hand_L/Battery/0")));
        Assert.True(Until(() => Colour("Details/Bulbs/Hand_L") == Orange));
    }

    [Fact]
    public void A07_RotationsTurnTheFiguresBones()
    {
        var hand = Get<HumanBodyView>("HumanBody").LeftHand.transform;
        var before = hand.rotation;
        EngineHost.Run(0.3);
        var after = hand.rotation;
        // The absolute dot product of two unit quaternions is the cosine of half the angle between
        // them, since q and -q are the same turn. A value under 0.9995 means the hand turned more
        // than about 3.6 degrees in 0.3 seconds.
        Assert.True(Math.Abs(before.x * after.x + before.y * after.y + before.z * after.z + before.w * after.w) < 0.9995);
    }

    [Fact]
    public void A08_1_CancelledCalibrationStaysNonCalibrated()
    {
        Assert.True(Click("Details/Done"));
        Assert.True(Until(() => Active("UI"), 3));
        Assert.True(Until(() => Colour(Side + "Bulbs/Head") == Green && Colour(Side + "Bulbs/Hand_L") == Orange));
        Assert.True(Click(Side + "Calibration") && Click("UI/Overlay/Calibration/Next"));
        Assert.True(Active("UI/Overlay/Calibration/CountDown"));
        Assert.True(Click("UI/Overlay/Calibration/Cancel"));
        Assert.True(Until(() => Interactable(Side + "Calibration")));
        Assert.False(Interactable(Side + "Deploy"));
    }

    [Fact]
    public void A08_2_LPoseThenTPoseCalibrates()
    {
        const string Overlay = "UI/Overlay/Calibration/";
        Assert.True(Click(Side + "Calibration"));
        // Progress reads 0% before the L pose, 50% when the T pose shows and 100% when the overlay
        // closes.
        Assert.Equal("0%", Text(Overlay + "Progress/Percent"));
        Assert.True(Click(Overlay + "Next"));
        Assert.True(Until(() => Active(Overlay + "TPose")));
        Assert.Equal("50%", Text(Overlay + "Progress/Percent"));
        Assert.False(Active(Overlay + "LPose") || Interactable(Side + "Calibration"));
        Assert.True(Click(Overlay + "Next"));
        Assert.True(Until(() => !Active("UI/Overlay/Calibration")));
        Assert.Equal("100%", Text(Overlay + "Progress/Percent"));
        Assert.True(Until(() => Calibrated));
    }

    [Fact]
    public void A09_DeployStreamsToALoopbackClientWhileTheToggleIsOn()
    {
        // 70000 is above 65535, the highest TCP port.
        foreach (string none in new[] { "", "70000" })
        {
            // A field that holds no port turns the toggle back off.
            Assert.True(Type(Side + "DeployPort", none) && Click(Side + "Deploy"));
            Assert.False(Get<UnityEngine.UI.Toggle>(Side + "Deploy").isOn);
        }
        // FreePort gives a loopback port that nothing listens on, and the field drops the leading
        // x.
        int port = FreePort();
        Assert.True(Type(Side + "DeployPort", "x" + port));
        Assert.Equal(port.ToString(), Text(Side + "DeployPort"));
        Assert.True(Click(Side + "Deploy"));
        using (var client = DeployClient(port))
        {
            var stream = client.GetStream();
            stream.ReadTimeout = 3000;
            var frame = new byte[96];
            // A frame is 96 bytes and Read may return fewer, so the loop adds up reads until the
            // frame is full. A read that waits over 3000 ms throws.
            for (int n = 0; n < frame.Length; n += stream.Read(frame, n, frame.Length - n))
            {
            }
            // While streaming, Calibration is off, and turning Deploy off restores the calibrated
            // state.
            Assert.True(Until(() => !Interactable(Side + "Calibration") && Interactable(Side + "Deploy")));
            Assert.True(Click(Side + "Deploy"));
            Assert.True(Until(() => Calibrated));
        }
    }

    [Fact]
    public void A10_PowerOffAsksThenDropsBackToPairing()
    {
        Assert.True(Click(Side + "PowerOff"));
        Assert.True(Active("UI/Overlay/TurnOff"));
        Assert.True(Click("UI/Overlay/TurnOff/Confirm"));
        Assert.False(Active("UI/Overlay/TurnOff"));
        Assert.True(Until(() => Active("UI/Reminder") && Names(Devices).Length == 0));
        Assert.False(Interactable(Side + "Calibration") || Interactable(Side + "Deploy") || Interactable(Side + "PowerOff"));
        // Once the sensors are gone, the bulbs go gray.
        Assert.True(Until(() => Colour(Side + "Bulbs/Head") == Gray));
    }

    [Fact]
    public void A11_1_ASelectedConfigFillsTheFieldsAndAnEditMarksIt()
    {
        Assert.True(Click(Side + "Expand"));
        Assert.True(Until(() => Active("Details"), 3));
        // Item 2 is the Female160 preset, and selecting it fills the inputs with its sizes.
        Assert.True(Click(List + "/BodySizeItem(Clone)[2]"));
        Assert.Equal("18.01", Text("Details/Inputs/Head"));
        Assert.Equal("Female160", Text("Details/BodyManager/Selected"));
        Assert.True(Type("Details/Inputs/Head", "20"));
        Assert.True(Until(() => Colour(List + "/BodySizeItem(Clone)[2]") == Orange));
    }

    [Fact]
    public void A11_2_NewAddsASelectedCustomCopyAndSaveResizesTheFigure()
    {
        // New appends and selects a copy of the current fields, keeping the 20 typed in A11_1.
        Assert.True(Click("Details/BodyManager/New"));
        Assert.Equal("Custom 1", Names(List).Last());
        Assert.Equal("Custom 1", Text("Details/BodyManager/Selected"));
        Assert.Equal("20", Text("Details/Inputs/Head"));
        var neck = Find("HumanBody/Model/Hips/Spine/Chest/UpperChest/Neck").transform;
        Assert.True(Type("Details/Inputs/Neck", "9.5") && Click("Details/BodyManager/Save"));
        Assert.Equal("9.5", Text(Side + "BodyDetails/Neck"));
        Assert.Equal("Custom 1", Text(Side + "BodyDetails/Name"));
        Assert.NotEqual(Vector3.one, neck.localScale);
    }

    [Fact]
    public void A11_3_RenameAndRemoveGoThroughTheRightClickMenu()
    {
        // Index 16 is the first item after the presets, here the config made in A11_2.
        const string Custom = List + "/BodySizeItem(Clone)[16]";
        // The true argument makes this a right click, which opens the menu.
        Assert.True(Click(Custom, true) && Click("Details/BodyManager/Menu/Rename"));
        Assert.False(Active("Details/BodyManager/Menu"));
        Assert.True(Type(Custom + "/Rename", "Mine"));
        Assert.Equal("Mine", Names(List).Last());
        Assert.Equal("Mine", Text("Details/BodyManager/Selected"));
        Assert.True(Click(Custom, true) && Click("Details/BodyManager/Menu/Remove"));
        Assert.Equal(17, Names(List).Length);
        Assert.True(Click("Details/Overlay/DeleteConfig/Confirm"));
        Assert.Equal(16, Names(List).Length);

        // After an earlier config is removed, a later one renames its own config.
        Assert.True(Click("Details/BodyManager/New") && Click("Details/BodyManager/New"));
        // With custom items at 16 and 17, removing 16 moves the later one into its place, and the
        // rename and save below must reach that config.
        Assert.True(Click(Custom, true) && Click("Details/BodyManager/Menu/Remove") && Click("Details/Overlay/DeleteConfig/Confirm"));
        Assert.True(Click(Custom, true) && Click("Details/BodyManager/Menu/Rename") && Type(Custom + "/Rename", "Later"));
        Assert.True(Click(List + "/BodySizeItem(Clone)[0]") && Click(Custom) && Click("Details/BodyManager/Save"));
        Assert.Equal("Later", Text(Side + "BodyDetails/Name"));
        Assert.True(Click(Custom, true) && Click("Details/BodyManager/Menu/Remove") && Click("Details/Overlay/DeleteConfig/Confirm"));
        Assert.Equal(16, Names(List).Length);
    }

    [Fact]
    public void A11_4_TheMenuIsForCustomConfigsAndClosesOnAClickElsewhere()
    {
        Assert.True(Click(List + "/BodySizeItem(Clone)[0]", true));
        Assert.False(Active("Details/BodyManager/Menu"));
        Assert.True(Click("Details/BodyManager/New") && Click(List + "/BodySizeItem(Clone)[16]", true));
        Assert.True(Active("Details/BodyManager/Menu"));
        Assert.True(Click("Details/Inputs/Hand_L"));
        Assert.False(Active("Details/BodyManager/Menu"));
    }

    [Fact]
    public void A11_5_ANonNumericFieldEndsInTheExceptionLog()
    {
        var error = Console.Error;
        var log = new StringWriter();
        // Console.Error is swapped to catch the log and restored in finally, so a failed assert
        // leaves it as it was.
        Console.SetError(log);
        try
        {
            // Click still succeeds, and the FormatException from the non-numeric size appears only
            // in the error log.
            Assert.True(Type("Details/Inputs/Head", "abc") && Click("Details/BodyManager/Save"));
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.Contains("FormatException", log.ToString());
        Assert.True(Click(List + "/BodySizeItem(Clone)[0]"));
        Assert.Equal("16.82", Text("Details/Inputs/Head"));
    }

    [Fact]
    public void A12_QuitSavesTheUserConfigAndTheNextStartRestoresIt()
    {
        run.Quit();
        string saved = File.ReadAllText(Path.Combine(run.Folder, "userconfig.save"));
        Assert.Contains("\"showTips\":false", saved);
        // bodyIndex 4 is the left hand that A05 paired Kapture02 to.
        Assert.Contains("{\"deviceName\":\"Kapture02\",\"bodyIndex\":4}", saved);
        // A fresh scene and helper start from the saved file.
        run.Start(Scenes.Main());
        Assert.True(Pairs.TryGetDeviceName(BodySegment.leftHand, out string hand) && hand == "Kapture02");
        Assert.True(Pairs.TryGetDeviceName(BodySegment.head, out string head) && head == "Angleasy01");
        Assert.False(Active("UI/Overlay/Tips"));
    }
}
