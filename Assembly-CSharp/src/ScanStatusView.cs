/*
 * Switches between the scanning and non-scanning indicator objects; each setter activates one and
 * deactivates the other, so exactly one shows after any call.
 */
using UnityEngine;

public class ScanStatusView : MonoBehaviour
{
    [SerializeField] GameObject scanning;
    [SerializeField] GameObject non_scanning;

    public void SetScanningStatus()
    {
        scanning.SetActive(true);
        non_scanning.SetActive(false);
    }

    public void SetNonScanningStatus()
    {
        scanning.SetActive(false);
        non_scanning.SetActive(true);
    }
}
