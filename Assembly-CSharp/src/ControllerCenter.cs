/*
 * Builds the shared ModelsManager and every controller at startup, then drives the app's state
 * machine from Update by polling device connections, the calibration flags and the deploy link.
 * Start restores saved device pairings and the tips flag before entering the pairing wait state.
 * OnEnable and OnDisable switch all controllers on and off together. On quit the current pairings
 * are saved through UserConfigController before the models are stopped. The expand and done
 * buttons swap the side UI and the details panel around an animator transition.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using State;
using CustomLog;
using System;

public class ControllerCenter : MonoBehaviour
{
    [SerializeField] public BodyDeviceData m_BodyDeviceData;
    [SerializeField] private MainView view;

    ModelsManager models;
    StateController stateController;

    public Animator _animator;
    /// <summary>
    /// Model shows the side UI and Detail shows the details panel. SetControlMode turns Detail into
    /// the animator's IsExpand flag.
    /// </summary>
    public enum Mode
    {
        Model,
        Detail,    
    }

    HumanBodyController humanBodyController;
    UIController uiController;
    DetailsPanelController detailsPanelController;
    CalibrationController calibrationController;
    FetchDeviceInfoController fetchingDataController;
    BodyConfigController bodyConfigController;
    UserConfigController userConfigController;

    void Awake()
    {
        UnityThread.initUnityThread(false);

        models = new ModelsManager();
        models.SetBodyDeviceData(m_BodyDeviceData);
        // The model's front is taken from the human model's rotation as it stands in the scene at
        // Awake.
        models.SetFront(view.HumanBodyView.HumanModel.transform.rotation);

        humanBodyController = new HumanBodyController(view.HumanBodyView, models);
        uiController = new UIController(view.UIView, models);
        detailsPanelController = new DetailsPanelController(view.DetailsView, models);
        calibrationController = new CalibrationController(view.UIView.OverlayView.CalibrationView, models);
        fetchingDataController = new FetchDeviceInfoController(view.UIView, view.DetailsView, models);
        bodyConfigController = new BodyConfigController(view.UIView, view.DetailsView, models);
        userConfigController = new UserConfigController();

        models.EnableAutoConnectDevice();

        stateController = new State.StateController(uiController);

        var expandButton = view.UIView.ExpandButton;
        var doneButton = view.DetailsView.DoneButton;
        // Expand hides the side UI and shows the details panel after the animation, and Done does
        // the reverse. Both run SetControlMode as a coroutine so that the swap can wait.
        expandButton.onClick.AddListener(() =>
        {
            StartCoroutine(SetControlMode(Mode.Detail, view.DetailsView.gameObject, view.UIView.gameObject));
        });
        doneButton.onClick.AddListener(() =>
        {
            StartCoroutine(SetControlMode(Mode.Model, view.UIView.gameObject, view.DetailsView.gameObject));
        });
    }

    void Start()
    {
        // Initialize body size config list
        models.InitBodySizeConfigList();
        // Index 0 is the default body size, and its config is shown in the side panel before any
        // saved config is applied.
        models.DefaultBodySizeIndex = 0;
        view.UIView.SidePanelView.BodySizeInfoView.SetBodyConfig(models.BodySizeConfigList[models.DefaultBodySizeIndex]);
        
        UserConfig config = userConfigController.LoadConfig();
        // Saved pairings go into m_BodyDeviceData here, so OnBodyDeviceDataChanged fires for each
        // restored pair before the state machine starts.
        ApplyConfig(config);


        // Init is entered and then left at once for WaitForPairingState, and Update takes over
        // from there.
        stateController.ToState(stateController.InitState);
        stateController.ToState(stateController.WaitForPairingState);
    }

    void OnEnable()
    {
        // Awake runs before the first OnEnable, so the controllers exist on that call. On later
        // re-enables each controller attaches its handlers again.
        humanBodyController?.Enable();
        uiController?.Enable();
        detailsPanelController?.Enable();
        calibrationController?.Enable();
        fetchingDataController?.Enable();
        bodyConfigController?.Enable();
        userConfigController?.Enable();
    }

    void OnDisable()
    {
        humanBodyController?.Disable();
        uiController?.Disable();
        detailsPanelController?.Disable();
        calibrationController.Disable();
        fetchingDataController?.Disable();
        bodyConfigController?.Disable();
        userConfigController?.Disable();
    }

    /// <summary>
    /// The checks run in order within one frame, so a later check can act on a state an earlier one
    /// just set. For example, with a device connected and calibration already running,
    /// WaitForPairingState goes to NonCalibratedState and then to CalibratingState in the same
    /// Update.
    /// </summary>
    void Update()
    {
        // Losing every connection from any other state returns to pairing and drops the
        // calibration, so devices must be calibrated again after they reconnect.
        if (stateController.CurrentState != stateController.WaitForPairingState && models.ConnectedList.Count == 0)
        {
            stateController.ToState(stateController.WaitForPairingState);
            calibrationController.IsCalibrated = false;
        }

        if (stateController.CurrentState == stateController.WaitForPairingState && models.ConnectedList.Count > 0)
        {
            stateController.ToState(stateController.NonCalibratedState);
        }

        if (stateController.CurrentState == stateController.NonCalibratedState || 
            stateController.CurrentState == stateController.CalibratedState)
        {
            if (calibrationController.IsCalibrating)
            {
                stateController.ToState(stateController.CalibratingState);
            }
        }

        // A finished calibration ends in CalibratedState or NonCalibratedState depending on
        // IsCalibrated; this check and the next one exclude each other.
        if (stateController.CurrentState == stateController.CalibratingState && 
            !calibrationController.IsCalibrating && calibrationController.IsCalibrated)
        {
            stateController.ToState(stateController.CalibratedState);
        }

        if (stateController.CurrentState == stateController.CalibratingState && 
            !calibrationController.IsCalibrating && !calibrationController.IsCalibrated)
        {
            stateController.ToState(stateController.NonCalibratedState);
        }

        // Deploying is entered only from CalibratedState, and it falls back there when the deploy
        // port drops.
        if (stateController.CurrentState == stateController.CalibratedState && models.IsDeployPortConnect)
        {
            stateController.ToState(stateController.DeployingState);
        }

        if (stateController.CurrentState == stateController.DeployingState && !models.IsDeployPortConnect)
        {
            stateController.ToState(stateController.CalibratedState);
        }
    }


    void ChangeToCalibratedState()
    {
        stateController.ToState(stateController.CalibratedState);
    }

    void OnApplicationQuit()
    {
        SelfFinalize();
    }

    void SelfFinalize()
    {
        view.gameObject.SetActive(false);

        // The config is built from m_BodyDeviceData and PlayerPrefs, not from the models, and it
        // is saved before the models are stopped and disposed.
        userConfigController.SaveConfig(CreateConfig());

        models.StopUpdateSensorAndSegment();
        models.Dispose();
    }

    UserConfig CreateConfig()
    {
        // Any stored showTips value above zero saves as true. A missing key reads as 0, so it
        // saves as false.
        return new UserConfig
        {
            showTips = PlayerPrefs.GetInt("showTips") > 0,
            deviceSegmentPair = GenerateSavingDeviceSegmentPair()
        };
    }

    void ApplyConfig(UserConfig config)
    {
        // A null config, which LoadConfig returns when the file is missing or is not valid JSON,
        // resets showTips to 1 below.
        if (config != null)
        {
            PlayerPrefs.SetInt("showTips", config.showTips ? 1 : 0);

            if (config.deviceSegmentPair != null)
            {
                foreach (var pair in config.deviceSegmentPair)
                {
                    if (pair != null)
                    {
                        // Each pair goes through SetDeviceName, so a device saved on two segments
                        // ends up on the last one applied. The null slots that saving writes for
                        // unpaired segments are skipped above.
                        m_BodyDeviceData.SetDeviceName((BodySegment)pair.bodyIndex, pair.deviceName);
                    }
                }
            }
        }
        else
        {
            PlayerPrefs.SetInt("showTips", 1);
        }
    }

    DeviceSegmentPair[] GenerateSavingDeviceSegmentPair()
    {
        int length = Enum.GetNames(typeof(BodySegment)).Length;
        // One slot per segment at the segment's own index. Segments with no device leave their
        // slot null.
        DeviceSegmentPair[] array = new DeviceSegmentPair[length];
        for (int i = 0; i < length; i++)
        {
            BodySegment segment = (BodySegment)i;
            if (m_BodyDeviceData.TryGetDeviceName(segment, out string deviceName))
            {
                DeviceSegmentPair pair = new DeviceSegmentPair();
                pair.bodyIndex = i;
                pair.deviceName = deviceName;
                array[i] = pair;
            }
        }
        return array;
    }

    IEnumerator SetControlMode(Mode mode, GameObject openView, GameObject closeView)
    {
        // The closing view hides at once, before the animation starts.
        closeView.SetActive(false);
        _animator.SetBool("IsExpand", mode == Mode.Detail);
        // Waits one over the current animator state's speed, plus 0.01 s, before showing the
        // opening view: 1.01 s at speed 1, 0.51 s at speed 2.
        yield return new WaitForSeconds(1 / _animator.GetCurrentAnimatorStateInfo(0).speed + 0.01f);
        openView.SetActive(true);
    }
}
