/*
 * Calibration overlay that exposes its progress bar, next button and countdown widgets, raises
 * TriggerInitialize when enabled and TriggerFinalize when disabled, and switches between two sets
 * of pose guidance objects.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CalibrationView : OverlayItem
{
    public ProgressBar ProgressBar => progressBar;
    public Button NextButton => nextButton;
    public GameObject ObjCountDown => objCountDown;
    public Image ImgFill => imgFill;
    public Text TxtCountDown => txtCountDown;

    [SerializeField] private GameObject[] LPosUI;
    [SerializeField] private GameObject[] TPosUI;
    [SerializeField] private Button nextButton;
    [SerializeField] private ProgressBar progressBar;
    [SerializeField] private GameObject objCountDown;
    [SerializeField] private Image imgFill;
    [SerializeField] private Text txtCountDown;
    public Action TriggerInitialize;
    public Action TriggerFinalize;

    private void OnEnable()
    {
        TriggerInitialize?.Invoke();
    }

    private void OnDisable()
    {
        TriggerFinalize?.Invoke();
    }


    /// <summary>
    /// Shows the L-pose objects and hides the T-pose ones; SetTPosUI does the reverse, so exactly
    /// one set is visible after either call.
    /// </summary>
    public void SetLPosUI()
    {
        foreach (var UI in LPosUI)
            UI.SetActive(true);
        foreach (var UI in TPosUI)
            UI.SetActive(false);
    }

    public void SetTPosUI()
    {
        foreach (var UI in LPosUI)
            UI.SetActive(false);
        foreach (var UI in TPosUI)
            UI.SetActive(true);
    }
}
