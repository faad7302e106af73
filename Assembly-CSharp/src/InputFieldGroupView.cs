/*
 * Binds one BodySizeConfig to ten text fields. SetBodyConfig writes each size as text and copies
 * each arm and hand size into both the left and right fields. GetBodyConfig and the float
 * properties parse the text back, reading only the head, neck, chest, shoulder and left-side
 * fields. Listeners wired in Start keep each left/right pair equal and set IsDirty on any edit.
 * Setting a TMP_InputField's text fires onValueChanged, so a SetBodyConfig call after Start also
 * marks the group dirty.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class InputFieldGroupView : MonoBehaviour
{
    /// <summary>
    /// Carried unchanged from SetBodyConfig to GetBodyConfig; it stays empty, and isCustomize stays
    /// false, until a config is set.
    /// </summary>
    private string configName = string.Empty;
    public bool IsDirty;

    [SerializeField] TMP_InputField Input_Head;
    [SerializeField] TMP_InputField Input_Neck;
    [SerializeField] TMP_InputField Input_Chest;
    [SerializeField] TMP_InputField Input_ShoulderWidth;
    [SerializeField] TMP_InputField Input_UpperArm_L;
    [SerializeField] TMP_InputField Input_UpperArm_R;
    [SerializeField] TMP_InputField Input_Forearm_L;
    [SerializeField] TMP_InputField Input_Forearm_R;
    [SerializeField] TMP_InputField Input_Hand_L;
    [SerializeField] TMP_InputField Input_Hand_R;

    private bool isCustomize;

    public float Head
    {
        get { return float.Parse(Input_Head.text); }
    }

    public float Neck
    {
        get { return float.Parse(Input_Neck.text); }
    }

    /// <summary>
    /// Reads the chest field. float.Parse uses the current culture and throws FormatException for
    /// empty or non-numeric text.
    /// </summary>
    public float Body
    {
        get { return float.Parse(Input_Chest.text); }
    }

    public float Shoulder
    {
        get { return float.Parse(Input_ShoulderWidth.text); }
    }

    /// <summary>
    /// Only the left field is read; the Start listeners copy edits made on the right side into it.
    /// </summary>
    public float UpperArm
    {
        get { return float.Parse(Input_UpperArm_L.text); }
    }

    public float Forearm
    {
        get { return float.Parse(Input_Forearm_L.text); }
    }

    public float Hand
    {
        get { return float.Parse(Input_Hand_L.text); }
    }

    public void SetBodyConfig(BodySizeConfig bodysize)
    {
        configName = bodysize.name;
        isCustomize= bodysize.isCustomize;

        Input_Head.text = bodysize.head.ToString();
        Input_Neck.text = bodysize.neck.ToString();
        Input_Chest.text = bodysize.body.ToString();
        Input_ShoulderWidth.text = bodysize.shoulderWidth.ToString();
        // The chained assignment puts the same string in both fields, e.g. upperArm 28.5 shows
        // "28.5" on the left and the right.
        Input_UpperArm_L.text = Input_UpperArm_R.text = bodysize.upperArm.ToString();
        Input_Forearm_L.text = Input_Forearm_R.text = bodysize.forearm.ToString();
        Input_Hand_L.text = Input_Hand_R.text = bodysize.hand.ToString();
    }

    /// <summary>
    /// Builds a new config from the current field text; any field that fails float.Parse throws
    /// before a config is returned, so nothing partial comes back.
    /// </summary>
    public BodySizeConfig GetBodyConfig()
    {
        return new BodySizeConfig(){ 
            name = configName,
            isCustomize = isCustomize,
            head = float.Parse(Input_Head.text), 
            neck = float.Parse(Input_Neck.text), 
            body = float.Parse(Input_Chest.text),
            shoulderWidth = float.Parse(Input_ShoulderWidth.text),
            upperArm = float.Parse(Input_UpperArm_L.text),
            forearm = float.Parse(Input_Forearm_L.text),
            hand = float.Parse(Input_Hand_L.text)};
    }

    public void SetDirtyFlag(bool isDirty)
    {
        IsDirty = isDirty;
    }

    /// <summary>
    /// Example: typing "30" in Input_UpperArm_R copies "30" into Input_UpperArm_L, so GetBodyConfig
    /// reports upperArm 30.
    /// </summary>
    private void Start()
    {
        Input_UpperArm_L.onValueChanged.AddListener((string text) => { 
            Input_UpperArm_R.text = text;
        });

        Input_UpperArm_R.onValueChanged.AddListener((string text) => { 
            Input_UpperArm_L.text = text; 
        });

        Input_Forearm_L.onValueChanged.AddListener((string text) => { 
            Input_Forearm_R.text = text;
        });

        Input_Forearm_R.onValueChanged.AddListener((string text) => { 
            Input_Forearm_L.text = text;
        });

        Input_Hand_L.onValueChanged.AddListener((string text) => { 
            Input_Hand_R.text = text;
        });

        Input_Hand_R.onValueChanged.AddListener((string text) => { 
            Input_Hand_L.text = text;   
        });

        // Each field also gets a listener that only sets the dirty flag; nothing in this class
        // clears it except SetDirtyFlag(false).
        Input_Head.onValueChanged.AddListener((string text) => {
            SetDirtyFlag(true);
        });

        Input_Neck.onValueChanged.AddListener((string text) => {
            SetDirtyFlag(true);
        });

        Input_Chest.onValueChanged.AddListener((string text) => {
            SetDirtyFlag(true);
        });

        Input_ShoulderWidth.onValueChanged.AddListener((string text) => {
            SetDirtyFlag(true);
        });

        // This is a second listener on the same field, and it runs alongside the mirroring one
        // added above.
        Input_UpperArm_L.onValueChanged.AddListener((string text) => {
            SetDirtyFlag(true);
        });

        Input_UpperArm_R.onValueChanged.AddListener((string text) => {
            SetDirtyFlag(true);
        });

        Input_Forearm_L.onValueChanged.AddListener((string text) => {
            SetDirtyFlag(true);
        });

        Input_Forearm_R.onValueChanged.AddListener((string text) => {
            SetDirtyFlag(true);
        });

        Input_Hand_L.onValueChanged.AddListener((string text) => {
            SetDirtyFlag(true);
        });

        Input_Hand_R.onValueChanged.AddListener((string text) => {
            SetDirtyFlag(true);
        });
    }
}
