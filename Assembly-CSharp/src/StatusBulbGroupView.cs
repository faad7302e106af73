/*
 * Maps body segments to eight bulb views and polls device status. While the component is enabled,
 * a coroutine invokes GetDeviceRequest once per BodySegment name, passing this view, then waits
 * updateInverval seconds and repeats. Handlers can reply by calling SetBulbStatus. Disabling stops
 * the coroutine and clears its handle, and re-enabling starts a fresh one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatusBulbGroupView : MonoBehaviour
{
    [SerializeField] private StatusBulbView headBulb;
    [SerializeField] private StatusBulbView chestBulb;
    [SerializeField] private StatusBulbView L_upperArmBulb;
    [SerializeField] private StatusBulbView R_upperArmBulb;
    [SerializeField] private StatusBulbView L_forearmBulb;
    [SerializeField] private StatusBulbView R_forearmBulb;
    [SerializeField] private StatusBulbView L_handBulb;
    [SerializeField] private StatusBulbView R_handBulb;

    /// <summary>
    /// Whole seconds between polling passes, passed to WaitForSeconds as a float.
    /// </summary>
    [SerializeField] private int updateInverval = 1;
    private Coroutine coroutine;

    /// <summary>
    /// A public delegate field, so assigning it with = replaces all existing handlers, and any
    /// class can invoke it.
    /// </summary>
    public RequestEvent GetDeviceRequest;

    public delegate void RequestEvent(StatusBulbGroupView view, BodySegment segment);

    /// <summary>
    /// A segment without a case here leaves every bulb unchanged.
    /// </summary>
    public void SetBulbStatus(BodySegment segment,BulbState state)
    {
        switch(segment)
        {
            case BodySegment.head:
                headBulb.SetState(state);
                break;

            case BodySegment.body:
                chestBulb.SetState(state);
                break;

            case BodySegment.leftUpperArm:
                L_upperArmBulb.SetState(state);
                break;

            case BodySegment.rightUpperArm:
                R_upperArmBulb.SetState(state);
                break;
            
            case BodySegment.leftLowerArm:
                L_forearmBulb.SetState(state);
                break;

            case BodySegment.rightLowerArm:
                R_forearmBulb.SetState(state);
                break;

            case BodySegment.leftHand:
                L_handBulb.SetState(state);
                break;

            case BodySegment.rightHand:
                R_handBulb.SetState(state);
                break;

        }
    }

    /// <summary>
    /// Each call starts another coroutine and keeps only the newest handle in coroutine.
    /// </summary>
    public void StartUpdatingDeviceStatus()
    {
        coroutine = StartCoroutine(UpdateStatusCoroutine());
    }

    private void StopUpdatingDeviceStatus()
    {
        if(coroutine != null) 
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    private void OnEnable()
    {
        StartUpdatingDeviceStatus();
    }

    private void OnDisable()
    {
        StopUpdatingDeviceStatus();
    }

    IEnumerator UpdateStatusCoroutine()
    {
        while(true)
        {
            // Each index is cast to BodySegment, so this relies on the enum's values running from
            // 0 to N-1; with eight names, segments 0 through 7 are requested.
            for (int i = 0; i < System.Enum.GetNames(typeof(BodySegment)).Length; i++)
                {
                    GetDeviceRequest?.Invoke(this,(BodySegment)i);
                }
                
            // The first pass runs immediately on enable; with an interval of 1, later passes come
            // about one second apart.
            yield return new WaitForSeconds(updateInverval);
        }
    }
}
