/*
 * Colors a bulb image by connection state, choosing one of four serialized colors.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class StatusBulbView : MonoBehaviour
{
    [SerializeField] Image image;

    [SerializeField] Color ConnectedColor; 
    [SerializeField] Color ConnectingColor; 
    [SerializeField] Color DisconnectColor; 
    [SerializeField] Color LowBatteryColor; 

    /// <summary>
    /// A BulbState value without a case leaves the previous color in place.
    /// </summary>
    public void SetState(BulbState state)
    {
        switch(state)
        {
            case BulbState.Connected:
                image.color = ConnectedColor;
                break;

            case BulbState.Connecting:
                image.color = ConnectingColor;
                break;

            case BulbState.LowBattery:
                image.color = LowBatteryColor;
                break;

            case BulbState.Disconnected:
                image.color = DisconnectColor;
                break;
        }
    }
}
