/*
 * Button that binds one body segment to a device: a click, or enabling it while WillBeSelected is
 * set, writes DeviceName into the shared BodyDeviceData for its segment, switches to the selected
 * colour and raises OnSelected. WillBeSelected is cleared on every enable.
 */
using UnityEngine;
using UnityEngine.UI;
using CustomLog;

public class PairButton : MonoBehaviour
{
    [SerializeField]
    BodySegment m_bodySegment;
    public BodySegment BodySegment { get { return m_bodySegment; } }
    public string DeviceName { get; set; }
    public BodyDeviceData BodyDeviceData { get; set; }
    public event System.Action OnSelected;
    //For recover selection
    public bool WillBeSelected { get; set; }

    Button m_btn;
    ButtonColorSetter m_bcs;
    bool m_IsSelected;
    private void Awake()
    {
        m_btn = GetComponent<Button>();
        m_bcs = GetComponent<ButtonColorSetter>();
        m_btn.onClick.AddListener(Select);
    }

    private void OnEnable()
    {
        if (WillBeSelected) 
        {
            Select(); 
        }
        WillBeSelected = false;
    }

    public void Select()
    {
        // Repeated selects do nothing until Deselect, which resets only the flag and colour, not
        // the binding in BodyDeviceData.
        if (m_IsSelected) { return; }
        this.BodyDeviceData.SetDeviceName(this.BodySegment, DeviceName);
        m_bcs.SetSelectColor();
        m_IsSelected = true;
        this.OnSelected?.Invoke();
    }

    public void Deselect()
    {
        m_IsSelected = false;
        m_bcs.Deselect();
    }
}
