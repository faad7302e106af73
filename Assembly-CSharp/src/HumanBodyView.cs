/*
 * Drives the avatar model: each frame it raises OnSegmentUpdateRequest for eight body segments in
 * a fixed order and then OnUpdateLocalRotationRequest, leaving the pose work to listeners.
 * ResizeBodyParts fits the model to a BodySizeConfig by scaling bones and moving the chest. Each
 * limb is measured on the left side, and the same factor is applied to both sides.
 */
using System;
using UnityEngine;

public class HumanBodyView : MonoBehaviour
{
    public delegate void segmentUpdate(BodySegment segment);

    public Animator animator;
    public GameObject HumanModel;
    public GameObject Head;
    public GameObject UpperChest;
    public GameObject LeftShoulder;
    public GameObject RightShoulder;

    public GameObject LeftUpperArm;
    public GameObject LeftLowerArm;
    public GameObject LeftHand;

    public GameObject RightUpperArm;
    public GameObject RightLowerArm;
    public GameObject RightHand;

    [SerializeField] private GameObject Neck;
    [SerializeField] private GameObject Head_end;
    [SerializeField] private GameObject LeftHand_end;
    [SerializeField] private GameObject Waist;
    [SerializeField] private GameObject Chest;

    public segmentUpdate OnSegmentUpdateRequest;

    public event Action OnUpdateLocalRotationRequest;


    private void Start()
    {
    }

    private void Update()
    {
        UpdateFullBody();


        OnUpdateLocalRotationRequest?.Invoke();
    }

    private void UpdateFullBody()
    {
        OnSegmentUpdateRequest?.Invoke(BodySegment.head);
        OnSegmentUpdateRequest?.Invoke(BodySegment.body);
        OnSegmentUpdateRequest?.Invoke(BodySegment.leftUpperArm);
        OnSegmentUpdateRequest?.Invoke(BodySegment.leftLowerArm);
        OnSegmentUpdateRequest?.Invoke(BodySegment.leftHand);
        OnSegmentUpdateRequest?.Invoke(BodySegment.rightUpperArm);
        OnSegmentUpdateRequest?.Invoke(BodySegment.rightLowerArm);
        OnSegmentUpdateRequest?.Invoke(BodySegment.rightHand);
    }


    /// <summary>
    /// Each part's factor comes from the model's joint distances at the time of the call, so the
    /// results depend on the scale and positions the model already has.
    /// </summary>
    public void ResizeBodyParts(BodySizeConfig config)
    {
        ResizeShoulderWidth(config.shoulderWidth);
        ResizeArm(config.upperArm);
        ResizeForeArm(config.forearm);
        ResizeHand(config.hand);
        ResizeNeck(config.neck);
        ResizeHead(config.head);
        ResizeBody(config.body);
    }

    /// <summary>
    /// Measured between the two shoulders, with the factor applied to UpperChest.
    /// </summary>
    private void ResizeShoulderWidth(float length)
    {
        Vector3 start = LeftShoulder.transform.position;
        Vector3 end = RightShoulder.transform.position;

        CalcBodyPart(start, end, UpperChest, length);
    }
    private void ResizeHead(float length)
    {
        Vector3 start = Head.transform.position;
        Vector3 end = Head_end.transform.position;

        CalcBodyPart(start, end, Head, length);
    }

    private void ResizeArm(float length)
    {
        Vector3 start = LeftUpperArm.transform.position;
        Vector3 end = LeftLowerArm.transform.position;

        CalcBodyPart(start, end, LeftUpperArm, length);
        CalcBodyPart(start, end, RightUpperArm, length);
    }

    private void ResizeForeArm(float length)
    {
        Vector3 start = LeftLowerArm.transform.position;
        Vector3 end = LeftHand.transform.position;

        CalcBodyPart(start, end, LeftLowerArm, length);
        CalcBodyPart(start, end, RightLowerArm, length);
    }

    private void ResizeHand(float length)
    {
        Vector3 start = LeftHand.transform.position;
        Vector3 end = LeftHand_end.transform.position;

        CalcBodyPart(start, end, LeftHand, length);
        CalcBodyPart(start, end, RightHand, length);
    }

    private void ResizeNeck(float length)
    {
        Vector3 start = Neck.transform.position;
        Vector3 end = Head.transform.position;

        CalcBodyPart(start, end, Neck, length);
    }

    /// <summary>
    /// Example: a waist-to-neck distance of 0.5 and length 60 give 60 * 0.01 - 0.5 = 0.1, so the
    /// chest moves 0.1 along its local y axis; a shorter length moves it the other way.
    /// </summary>
    private void ResizeBody(float length)
    {
        Vector3 Waist_pos = Waist.transform.position;
        Vector3 Neck_pos = Neck.transform.position;

        float Waist_Neck_Dis = Vector3.Distance(Waist_pos, Neck_pos);
        float result = length * 0.01f - Waist_Neck_Dis;

        Chest.transform.localPosition = Chest.transform.localPosition + new Vector3(0, result, 0);
    }


    /// <summary>
    /// Multiplies the target's existing localScale by length * 0.01 / current distance. Example:
    /// joints 0.3 apart and length 30 give 30 / 0.3 * 0.01 = 1, leaving the scale unchanged, and
    /// length 36 gives 1.2. If the joints coincide the distance is 0, and the float division yields
    /// infinity instead of throwing.
    /// </summary>
    private void CalcBodyPart(Vector3 start, Vector3 end, GameObject target, float length)
    {
        float originLength = Vector3.Distance(start, end);

        float targetScale = length / originLength * 0.01f;
        target.transform.localScale = target.transform.localScale * targetScale;
    }
}
