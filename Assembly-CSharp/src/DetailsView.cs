/*
 * Details screen that hands out its subviews, forwards scan clicks, raises a BLE polling request
 * every frame and tracks whether the input fields hold unsaved edits. When the field group first
 * turns dirty the body manager is told to show its dirty color, and the body manager's
 * ResetDirtyRequest clears both flags so the next edit can trigger it again.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DetailsView : MonoBehaviour
{
    public ScanStatusView ScanStatusView => scanStatusView;

    public DevicesListView DevicesListView => devicesList;

    public DetailsOverlayView OverlayView => overlayView;

    public InputFieldGroupView InputFieldGroupView => inputFieldGroupView;

    public DeviceInfoGroupView DeviceInfoGroupView => deviceInfoGroupView;

    public StatusBulbGroupView StatusBulbGroupView => statusBulbGroupView;

    public BodyManagerView BodyManagerView => bodyManager;
    public Button DoneButton => doneButton;

    [SerializeField] private Button doneButton;

    [SerializeField] private Button scanButton;

    [SerializeField] private ScanStatusView scanStatusView;

    [SerializeField] private DevicesListView devicesList;

    [SerializeField] private DetailsOverlayView overlayView;

    [SerializeField] private InputFieldGroupView inputFieldGroupView;

    [SerializeField] private DeviceInfoGroupView deviceInfoGroupView;

    [SerializeField] private StatusBulbGroupView statusBulbGroupView;

    [SerializeField] private BodyManagerView bodyManager;

    public event Action OnScanButtonClick;

    public event Action PollingBleStatusRequest;

    public event Action OnEnabled;

    public event Action OnDisabled;

    private void Awake()
    {
        scanButton.onClick.AddListener(() => { OnScanButtonClick?.Invoke(); });
        bodyManager.ResetDirtyRequest += ResetDirtyFlag;
    }

    /// <summary>
    /// OnEnabled is also raised from OnEnable, which Unity calls before Start, so on the first
    /// activation listeners receive it twice.
    /// </summary>
    private void Start()
    {
        OnEnabled?.Invoke();
    }

    /// <summary>
    /// Latches the dirty state so SetDirtyColor runs once per edit cycle rather than every frame.
    /// </summary>
    private bool isInputDirty;

    private void Update()
    {
        PollingBleStatusRequest?.Invoke();
        if (inputFieldGroupView.IsDirty && !isInputDirty)
        {
            isInputDirty = true;
            bodyManager.SetDirtyColor();
        }
    }

    private void OnEnable()
    {
        OnEnabled?.Invoke();
    }

    private void OnDisable()
    {
        OnDisabled?.Invoke();
    }

    private void ResetDirtyFlag()
    {
        inputFieldGroupView.IsDirty = false;
        isInputDirty = false;
    }
}
