/*
 * Runs a two-step pose calibration behind the calibration view. Enable subscribes to the view's
 * initialize and finalize triggers and its Next button, and Disable removes exactly these, so the
 * two calls should alternate. Each initialize resets to the L-pose step. Each accepted Next press
 * runs a countdown coroutine on the view. After the first countdown it calls Calibration_Front and
 * moves to the T-pose step; after the second it calls Calibration_Local, sets IsCalibrated and
 * hides the view.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Leads the calibration overlay: the L-pose step calibrates the front, the T-pose step the
/// segments, each after a countdown.
/// </summary>
public class CalibrationController : IController
{
    /// <summary>
    /// Seconds, and also the divisor of the fill, so the fill runs from 1 down towards 0 over the
    /// countdown.
    /// </summary>
    const float COUNTDOWN_SECONDS = 3;

    CalibrationView view;
    ModelsManager models;
    bool isTPose;
    bool isCounting;

    public bool IsCalibrating { get; set; }
    public bool IsCalibrated { get; set; }

    public CalibrationController(CalibrationView view, ModelsManager models)
    {
        this.view = view;
        this.models = models;
    }

    public override void Enable()
    {
        view.TriggerInitialize += Initialize;
        view.TriggerFinalize += Finish;
        view.NextButton.onClick.AddListener(Next);
    }

    public override void Disable()
    {
        view.TriggerInitialize -= Initialize;
        view.TriggerFinalize -= Finish;
        view.NextButton.onClick.RemoveListener(Next);
    }

    /// <summary>
    /// Each showing of the overlay starts over from the L-pose; an earlier calibration no longer
    /// counts.
    /// </summary>
    void Initialize()
    {
        IsCalibrating = true;
        IsCalibrated = false;
        isTPose = false;
        isCounting = false;
        view.ObjCountDown.SetActive(false);
        view.SetLPosUI();
        view.ProgressBar.Percentage = 0;
    }

    void Finish()
    {
        IsCalibrating = false;
    }

    void Next()
    {
        // Presses during a countdown are ignored, so one press cannot start a second coroutine
        // that would run the next step too.
        if (!isCounting)
        {
            view.StartCoroutine(CountDownAndCalibrate());
        }
    }

    IEnumerator CountDownAndCalibrate()
    {
        isCounting = true;
        view.ObjCountDown.SetActive(true);
        float end = Time.time + COUNTDOWN_SECONDS;
        while (Time.time < end)
        {
            float left = end - Time.time;
            // Ceiling keeps the label from showing 0: with 2.4 s left it shows 3 and the fill is
            // 2.4 / 3 = 0.8.
            view.TxtCountDown.text = System.Math.Ceiling(left).ToString();
            view.ImgFill.fillAmount = left / COUNTDOWN_SECONDS;
            yield return null;
        }
        view.ObjCountDown.SetActive(false);
        isCounting = false;
        // isTPose holds which step the finished countdown belongs to, so the same Next handler
        // serves both steps.
        if (!isTPose)
        {
            models.Calibration_Front();
            view.ProgressBar.Percentage = 0.5f;
            view.SetTPosUI();
            isTPose = true;
        }
        else
        {
            models.Calibration_Local();
            view.ProgressBar.Percentage = 1;
            IsCalibrated = true;
            view.Hide();
        }
    }
}
