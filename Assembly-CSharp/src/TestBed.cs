/*
 * Starts a device scan when Space is pressed. While any device is connected, it calls
 * StartUpdateSensorAndSegment every frame, and disabling the component stops the updates.
 */
using UnityEngine;

public class TestBed : MonoBehaviour
{
    void Start()
    {
        CustomLog.LoggerEx.LogInfo("START");
    }

    ModelsManager manager = new ModelsManager();
    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            manager.StartScanningDevice();
        }
        if(manager.ConnectedList.Count>0)
        {
            manager.StartUpdateSensorAndSegment();
        }
    }

    private void OnDisable()
    {
        manager.StopUpdateSensorAndSegment();
    }

}
