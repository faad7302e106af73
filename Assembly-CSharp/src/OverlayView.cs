/*
 * Holds the overlay items. The two typed accessors cast the serialized items to their subclasses,
 * so an item of another type throws InvalidCastException when accessed.
 */
using UnityEngine;

public class OverlayView : MonoBehaviour
{
    [SerializeField] OverlayItem turnoffBluetooth;
    [SerializeField] OverlayItem tips;
    [SerializeField] OverlayItem calibration;

    public MessageboxView TurnOffDevices => (MessageboxView)turnoffBluetooth;
    public CalibrationView CalibrationView => (CalibrationView)calibration;

    public void SetTipsPageActive(bool enable)
    {
        tips.gameObject.SetActive(enable);
    }
}
