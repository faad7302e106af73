/*
 * Links the side panel and overlay to ModelsManager. Confirming the turn-off dialog powers the
 * devices off, and the deploy toggle opens a TCP IPC server on the typed port or closes it. The
 * Set...Active methods let callers enable or disable the deploy, calibration, power-off, tips and
 * reminder controls.
 */
using System.Net;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIController : IController
{    
    UIView view;
    ModelsManager models;

    public UIController(UIView view, ModelsManager models)
    {
        this.view = view;
        this.models = models;
    }

    public override void Enable()
    {
        view.OverlayView.TurnOffDevices.OnConfirm += models.PowerOff;
        view.SidePanelView.DeployToggle.onValueChanged.AddListener(ToggleChanged);

    }

    public override void Disable()
    {
        view.OverlayView.TurnOffDevices.OnConfirm -= models.PowerOff;
        view.SidePanelView.DeployToggle.onValueChanged.RemoveListener(ToggleChanged);
    }

    public void ExpandSidePanel(bool force)
    {

    }

    public void SetDeployActive(bool enable)
    {
        if(enable)
        {
            view.SidePanelView.DeployPort.enabled = true;
            view.SidePanelView.DeployToggle.interactable = true;
        }
        else
        {
            view.SidePanelView.DeployPort.enabled = false;
            view.SidePanelView.DeployToggle.interactable = false;
        }
    }

    public void SetCalibrationActive(bool enable)
    {
        view.SidePanelView.CalibrationButton.interactable = enable;
    }

    public void SetPowerOffActive(bool enable)
    {
        view.SidePanelView.PowerOffButton.interactable = enable;
    }

    public void SetTipsPageActive(bool enable)
    {
        view.OverlayView.SetTipsPageActive(enable);
    }

    public void SetRemindingPageActive(bool enable)
    {
        view.RemindingPanel.SetActive(enable);
    }


    void ToggleChanged(bool isOn)
    {
        if(isOn)
        {
            // auto deploy; a field that holds no port turns the toggle back off
            if (!int.TryParse(view.SidePanelView.DeployPort.text, out int port) || port > IPEndPoint.MaxPort)
            {
                // SetIsOnWithoutNotify skips onValueChanged, so turning the toggle back off does
                // not re-enter ToggleChanged and call CloseIPCServer.
                view.SidePanelView.DeployToggle.SetIsOnWithoutNotify(false);
                return;
            }

            // For example, '7001' opens on 7001, while 'abc' or '70000' fails the check above;
            // 70000 is over IPEndPoint.MaxPort, 65535.
            models.OpenIPCServer_TCP(port);
        }
        else
        {
            models.CloseIPCServer();
        }
    }
}
