/*
 * Builds the app's states once, in the constructor. Each state is an AppState whose entry action
 * sets pages and the calibration, deploy and power-off buttons through the UI controller. ToState
 * records the state as current and then runs that action. A state changes only what its action
 * lists, so anything it leaves out keeps whatever the previous state set; InitState, for example,
 * sets no buttons.
 */
using UnityEngine;

namespace State
{
    /// <summary>
    /// The app's states, each setting the side panel's buttons and pages through the UI
    /// controller when entered.
    /// </summary>
    public class StateController
    {
        public AppState InitState { get; }
        public AppState WaitForPairingState { get; }
        public AppState NonCalibratedState { get; }
        public AppState CalibratingState { get; }
        public AppState CalibratedState { get; }
        public AppState DeployingState { get; }
        public AppState CurrentState { get; private set; }

        readonly UIController ui;

        public StateController(UIController ui)
        {
            this.ui = ui;
            // Tips show only when the saved int showTips is 1; an unset key reads as 0, so tips
            // stay hidden.
            InitState = new AppState(() => ui.SetTipsPageActive(PlayerPrefs.GetInt("showTips") == 1));
            WaitForPairingState = new AppState(() =>
            {
                ui.SetRemindingPageActive(true);
                SetButtons(false, false, false);
            });
            NonCalibratedState = new AppState(() =>
            {
                ui.SetRemindingPageActive(false);
                SetButtons(true, false, true);
            });
            CalibratingState = new AppState(() => SetButtons(false, false, false));
            CalibratedState = new AppState(() => SetButtons(true, true, true));
            DeployingState = new AppState(() => SetButtons(false, true, true));
        }

        public void ToState(AppState state)
        {
            // CurrentState is set before Enter, so an entry action that reads it already sees the
            // new state.
            CurrentState = state;
            state.Enter();
        }

        void SetButtons(bool calibration, bool deploy, bool powerOff)
        {
            ui.SetCalibrationActive(calibration);
            ui.SetDeployActive(deploy);
            ui.SetPowerOffActive(powerOff);
        }
    }
}
