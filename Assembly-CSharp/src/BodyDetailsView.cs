/*
 * Copies one BodySizeConfig into serialized TextMeshPro labels: its name and seven measurements,
 * each converted with ToString. Nothing is cached, so calling SetBodyConfig again overwrites every
 * label.
 */
using UnityEngine;
using TMPro;

public class BodyDetailsView : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI configName;
    [SerializeField] private TextMeshProUGUI Value_Head;
    [SerializeField] private TextMeshProUGUI Value_Neck;
    [SerializeField] private TextMeshProUGUI Value_Chest;
    [SerializeField] private TextMeshProUGUI Value_Shoulder;
    [SerializeField] private TextMeshProUGUI Value_UpperArm;
    [SerializeField] private TextMeshProUGUI Value_Forearm;
    [SerializeField] private TextMeshProUGUI Value_Hand;

    public void SetBodyConfig(BodySizeConfig bodysize)
    {
        configName.text = bodysize.name;
        Value_Head.text = bodysize.head.ToString();
        Value_Neck.text = bodysize.neck.ToString();
        // The Chest label shows the config's body field.
        Value_Chest.text = bodysize.body.ToString();
        Value_Shoulder.text = bodysize.shoulderWidth.ToString();
        Value_UpperArm.text = bodysize.upperArm.ToString();
        Value_Forearm.text = bodysize.forearm.ToString();
        Value_Hand.text = bodysize.hand.ToString();
    }
}
