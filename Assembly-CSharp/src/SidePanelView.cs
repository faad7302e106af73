/*
 * Side panel exposing its buttons, deploy toggle and port field, the body details view and the
 * status bulbs. Each enable resets the port field to DEFAULT_PORT. Pointer enter shows the expand
 * button and cancels any pending close. Pointer exit schedules a close CLOSE_TIME seconds later,
 * which Update carries out by polling Time.time. UpdateBodySizeData only raises
 * UpdateBodySizeRequest, which MainView handles by resizing the model.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class SidePanelView : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
    [SerializeField] Button expandButton;
    [SerializeField] Button calibrationButton;
    [SerializeField] Button powerOffButton;

    [SerializeField] TMP_InputField deployPort;
    [SerializeField] Toggle deployToggle;

    [SerializeField] BodyDetailsView bodySizeInfoView;
    [SerializeField] StatusBulbGroupView statusBulbGroupView;

    public event Action UpdateBodySizeRequest;

    private const int DEFAULT_PORT = 1;

    public BodyDetailsView BodySizeInfoView => bodySizeInfoView;
    public StatusBulbGroupView StatusBulbGroupView => statusBulbGroupView;

    public Button CalibrationButton => calibrationButton;
    public Button PowerOffButton => powerOffButton;
    public Button ExpandButton => expandButton;

    public Toggle DeployToggle => deployToggle;
    public TMP_InputField DeployPort => deployPort;

    private bool _isAnimating = false;
    private bool _needClose = false;

    private float _scheduledCloseTime = 0.0f;
    private const float CLOSE_TIME = 1.5f;

    #region Unity lifecycle
    private void OnEnable()
    {
        // Overwrites whatever port was typed before the panel was last disabled, so the field
        // reads "1" after every enable.
        deployPort.text = DEFAULT_PORT.ToString();
    }

    private void OnDisable()
    {

    }
    private void Start()
    {

    }

    /// <summary>
    /// Example: an exit at Time.time 10.0 schedules 11.5, and the first frame after 11.5 hides the
    /// expand button. Because _needClose stays true, the button is hidden again every frame until
    /// the pointer re-enters.
    /// </summary>
    private void Update()
    {
        if(_needClose && Time.time > _scheduledCloseTime)
        {
            expandButton.gameObject.SetActive(false);
        }
    }
    #endregion
    public void Expand()
    {
    }

    public void Expand_force()
    {
    }
    public void Close()
    {
    }

    public void UpdateBodySizeData()
    {
        UpdateBodySizeRequest?.Invoke();
    }

  public void OnPointerEnter(PointerEventData eventData)
    {
        // Re-entering before the deadline clears _needClose, so the scheduled hide never happens.
        expandButton.gameObject.SetActive(true);
        _needClose = false;
    }

  public void OnPointerExit(PointerEventData eventData)
    {
        // Each exit restarts the delay from the current time rather than keeping an earlier
        // deadline.
        _needClose = true;
        _scheduledCloseTime = Time.time + CLOSE_TIME;
    }

}
