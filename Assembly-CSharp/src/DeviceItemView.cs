/*
 * List row for one discovered device, with an expandable child layer of pair buttons for choosing
 * the body segment the device is paired with. Init must run after DeviceName is set: it looks up
 * any stored pairing in BodyDeviceData, hands each pair button the name and data, marks the button
 * for the stored segment to be selected, and deselects the previous button whenever another is
 * selected. It also subscribes to data changes so a selection is dropped when another device takes
 * that segment.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeviceItemView : MonoBehaviour
{
    public enum Status
    {
        NonConnected,
        Connected
    }

    public delegate void _OnPairWithSegment(string name, BodySegment segment);

    /// <summary>
    /// NonConnected dims the name to alpha 0.39 and disables the expand button; Connected restores
    /// full alpha and enables it.
    /// </summary>
    public Status DeviceStatus
    {
        get => _deviceStatus;
        set
        {
            switch (value)
            {
                case Status.NonConnected:
                    _deviceStatus = Status.NonConnected;
                    deviceName.alpha = 0.39f;
                    deviceExpandButton.interactable = false;
                    break;
                case Status.Connected:
                    _deviceStatus = Status.Connected;
                    deviceName.alpha = 1.0f;
                    deviceExpandButton.interactable = true;
                    break;
            }
        }
    }

    public string DeviceName
    {
        get => deviceName.text;
        set => deviceName.text = value;
    }

    [SerializeField] private BodyDeviceData bodyDeviceData;

    [SerializeField] private Toggle toggle;

    [SerializeField] private Button deviceExpandButton;

    [SerializeField] private GameObject childLayer;

    [SerializeField] private GameObject downArrowImage;

    [SerializeField] private TextMeshProUGUI deviceName;

    [SerializeField] private PairButton[] pairButtons;
    /// <summary>
    /// The pair button most recently selected; it is deselected when another button raises
    /// OnSelected.
    /// </summary>
    private PairButton m_SelectedPairButton;
    private Status _deviceStatus;

    public event _OnPairWithSegment OnPairWithSegment;


    public void SwitchChildLayer()
    {
        if (toggle.isOn)
        {
            childLayer.SetActive(true);
        }
        else
        {
            childLayer.SetActive(false);
        }
    }

    public void SwitchArrowImage()
    {
        if (toggle.isOn)
        {
            downArrowImage.SetActive(true);
        }
        else
        {
            downArrowImage.SetActive(false);
        }
    }

    public void SwitchDeviceItemToggle()
    {
        if (toggle.isOn) toggle.isOn = false;
        else toggle.isOn = true;
    }
    public void SetToggleGroup(ToggleGroup group)
    {
        toggle.group = group;
    }

    public void Init()
    {
        var isPaired = bodyDeviceData.TryGetBodySegment(DeviceName, out var pairedBodySegment);
        bodyDeviceData.OnBodyDeviceDataChanged += DropSelectionPairedElsewhere;
        foreach (var pair in pairButtons)
        {
            pair.DeviceName = DeviceName;
            pair.BodyDeviceData = bodyDeviceData;
            // Each handler captures its own pair, since foreach gives a fresh loop variable per
            // iteration in C# 5 and later.
            pair.OnSelected += () =>
            {
                if (m_SelectedPairButton != null)
                {
                    m_SelectedPairButton.Deselect();
                }

                m_SelectedPairButton = pair;
            };

            if (isPaired)
            {
                if (pair.BodySegment.Equals(pairedBodySegment))
                {
                    pair.WillBeSelected = true;
                }
            }
        }
    }

    private void DropSelectionPairedElsewhere(BodySegment segment, string deviceName)
    {
        if (m_SelectedPairButton != null)
        {
            // Example: if this row's selected button is head and the data now pairs head with a
            // different device name, the selection is dropped; a change naming this same device
            // keeps it.
            if (m_SelectedPairButton.BodySegment.Equals(segment) && DeviceName != deviceName)
            {
                m_SelectedPairButton.Deselect();
            }
        }
    }

    /// <summary>
    /// The shared data outlives the item, so the item's handler leaves with it.
    /// </summary>
    private void OnDestroy()
    {
        bodyDeviceData.OnBodyDeviceDataChanged -= DropSelectionPairedElsewhere;
    }
}
