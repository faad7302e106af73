using UnityEngine;

/// <summary>
/// Holds a serialized list of device-related objects. No method here acts on that list.
/// </summary>
public class DeviceBodyInfoView : MonoBehaviour
{
    [SerializeField] private GameObject[] DeviceRelatedObjects;

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void ShowDeviceInfo()
    {
    }

    private void HideDeviceInfo()
    {
    }
}
