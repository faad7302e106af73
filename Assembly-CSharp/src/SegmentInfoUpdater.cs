/*
 * Turns queued sensor orientation samples into per-segment rotations on a System.Timers.Timer.
 * Each tick, Update walks the eight segments, finds the device bound to each in the
 * BodyDeviceData, takes one sample for it, drops samples closer in timestamp than updateInterval,
 * swaps the axes into Unity's frame and stores front transform * raw * inverse calibration in
 * RotationBySegment. The two calibrations snapshot the latest raw rotations:
 * Calibration_FrontDirection goes first, since Calibration_LocalSegment uses its result, and
 * SetFront before both. The dictionaries are shared between timer threads and callers under one
 * lock.
 */
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using CustomLog;

using Bluetooth;

public class SegmentInfoUpdater
{
    const string LOG_PREFIX = "[SegmentInfoUpdater]";
    /// <summary>
    /// The loops cast 0 to 7 to BodySegment, so those enum values must be the eight keys filled in
    /// the constructor, or the dictionary lookups throw.
    /// </summary>
    const int SEGMENT_NUM = 8;
    BodyDeviceData bodyDeviceData;
    Dictionary<BodySegment, int> LastUpdateTimeBySegment;
    /// <summary>
    /// Axis-swapped sensor rotation before any front or calibration correction; both calibrations
    /// read it.
    /// </summary>
    Dictionary<BodySegment, Quaternion> RawRotationBySegment;
    Dictionary<BodySegment, Quaternion> CalibrationBySegment;
    Dictionary<BodySegment, Quaternion> FrontTransformBySegment;

    DataQueueByDevice<Rotation> dataQueue;
    System.Timers.Timer updateTimer;

    public bool IsUpdating { get; private set; } = false;
    /// <summary>
    /// Starts empty: a segment gets a key only when its first sample is accepted. The getter
    /// returns the live dictionary, so the lock covers only the fetch.
    /// </summary>
    public Dictionary<BodySegment, Quaternion> RotationBySegment { 
        get { lock (locker) { return _RotationBySegment; } }
    }
    Dictionary<BodySegment, Quaternion> _RotationBySegment = new Dictionary<BodySegment, Quaternion>();

    object locker = new object();

    /// <summary>
    /// Milliseconds; used both as the timer period and as the minimum timestamp gap between
    /// accepted samples.
    /// </summary>
    int updateInterval = 20;
    Quaternion frontQuaternion = Quaternion.identity;
    public SegmentInfoUpdater(DataQueueByDevice<Rotation> dataQueue)
    {
        CalibrationBySegment = new Dictionary<BodySegment, Quaternion>(){
        {BodySegment.body, Quaternion.identity},
        {BodySegment.head, Quaternion.identity},
        {BodySegment.leftUpperArm, Quaternion.identity},
        {BodySegment.leftLowerArm, Quaternion.identity},
        {BodySegment.leftHand, Quaternion.identity},
        {BodySegment.rightUpperArm, Quaternion.identity},
        {BodySegment.rightLowerArm, Quaternion.identity},
        {BodySegment.rightHand, Quaternion.identity}};
        LastUpdateTimeBySegment = new Dictionary<BodySegment, int>(){
        {BodySegment.body, 1},
        {BodySegment.head, 1},
        {BodySegment.leftUpperArm, 1},
        {BodySegment.leftLowerArm, 1},
        {BodySegment.leftHand, 1},
        {BodySegment.rightUpperArm, 1},
        {BodySegment.rightLowerArm, 1},
        {BodySegment.rightHand, 1}};
        RawRotationBySegment = new Dictionary<BodySegment, Quaternion>(){
        {BodySegment.body, Quaternion.identity},
        {BodySegment.head, Quaternion.identity},
        {BodySegment.leftUpperArm, Quaternion.identity},
        {BodySegment.leftLowerArm, Quaternion.identity},
        {BodySegment.leftHand, Quaternion.identity},
        {BodySegment.rightUpperArm, Quaternion.identity},
        {BodySegment.rightLowerArm, Quaternion.identity},
        {BodySegment.rightHand, Quaternion.identity}};
        FrontTransformBySegment = new Dictionary<BodySegment, Quaternion>(){
        {BodySegment.body, Quaternion.identity},
        {BodySegment.head, Quaternion.identity},
        {BodySegment.leftUpperArm, Quaternion.identity},
        {BodySegment.leftLowerArm, Quaternion.identity},
        {BodySegment.leftHand, Quaternion.identity},
        {BodySegment.rightUpperArm, Quaternion.identity},
        {BodySegment.rightLowerArm, Quaternion.identity},
        {BodySegment.rightHand, Quaternion.identity}};

        // A new System.Timers.Timer is disabled, so nothing runs until StartUpdate.
        this.dataQueue = dataQueue;
        SetUpdateTimer();
    }

    public void SetUpdateInterval(int updateInterval)
    {
        this.updateInterval = updateInterval;
        // System.Timers.Timer throws ArgumentException for an interval of zero or less.
        updateTimer.Interval = updateInterval;
    }

    public void StartUpdate()
    {
        if( updateTimer != null)
        {
            updateTimer.Enabled = true;
            IsUpdating = true;
        }
    }

    public void StopUpdate()
    {
        if( updateTimer != null)
        {
            updateTimer.Enabled = false;
            IsUpdating = false;
        }
    }

    void SetUpdateTimer()
    {
        //創建一個計時器
        updateTimer = new Timer(updateInterval);
        //增加這個計時器的Elapsed事件
        updateTimer.Elapsed += new ElapsedEventHandler((object sender,ElapsedEventArgs arg)=>{Update();});
        //設定是否重複計時
        updateTimer.AutoReset = true;
        //增加這個計時器的Elapsed事件
        updateTimer.Elapsed += new ElapsedEventHandler((object sender, ElapsedEventArgs arg) =>
               {
                   // The same Elapsed event has two handlers, so every tick calls Update twice,
                   // one after the other.
                   Update();
               });
    }

    /// <summary>
    /// Stored by reference and read on each tick, so bindings changed in that object take effect on
    /// the next tick.
    /// </summary>
    public void SetDeviceSegmentBindingInfo(BodyDeviceData bodyDeviceData)
    {
        this.bodyDeviceData = bodyDeviceData;
    }

    public void SetFront(Quaternion front)
    {
        // Only the calibrations read this, so rotations change only after the next calibration.
        frontQuaternion = front;
    }

    void Update()
    {
        // Runs on a thread-pool thread; SetDeviceSegmentBindingInfo must have been called, or
        // bodyDeviceData is null and this throws. Ticks may overlap, and calibration runs on the
        // main thread, so the dictionaries are written under the lock.
        lock (locker)
        for(int i = 0 ; i<SEGMENT_NUM ;i++)
        {
            BodySegment segment = (BodySegment)i;
            string deviceName = string.Empty;
            // A segment with no binding, an empty name or no queued sample keeps its previous
            // rotation.
            if(bodyDeviceData.TryGetDeviceName(segment, out deviceName))
            {
                Rotation rotation;
                if(!string.IsNullOrEmpty(deviceName) && dataQueue.TryDequeue(deviceName, out rotation))
                {
                    int lastUpdateTime = LastUpdateTimeBySegment[segment];
                    double datatime_interval = rotation.timestamp - lastUpdateTime;
                    // Example with updateInterval 20: last 1 and timestamp 15 give 14, so the
                    // sample is taken from the queue but dropped; timestamp 25 gives 24 and is
                    // applied, making 25 the new last. A negative gap, as after the timestamp
                    // restarts, is always applied.
                    if(datatime_interval > updateInterval || datatime_interval < 0) //every updateInterval ms update a data
                    {
                        Quaternion rawRotation = SensorToUnityTransform(new Quaternion(rotation.x,rotation.y,rotation.z,rotation.w));
                        CalculateTransformByBody(segment, rawRotation);
                        LastUpdateTimeBySegment[segment] = (int)rotation.timestamp;
                    }
                }
            }
        }
    }

    void CalculateTransformByBody(BodySegment segment, Quaternion rawRotation)
    {
        Quaternion calibration = Q_Conjugate(CalibrationBySegment[segment]);
        RawRotationBySegment[segment] = rawRotation;
        // Written through the locking getter; Monitor locks are re-entrant, so this thread,
        // already holding locker, does not block itself.
        RotationBySegment[segment] = FrontTransformBySegment[segment] * rawRotation * calibration;
    }

    Quaternion SensorToUnityTransform(Quaternion quaternion)
    {
        // Example: (0.1, 0.2, 0.3, 0.9) becomes (0.1, -0.3, 0.2, 0.9).
        return new Quaternion(quaternion.x, -1f * quaternion.z, quaternion.y, quaternion.w);
    }

    //Rawdata to transform
    public void Calibration_FrontDirection()
    {
        lock (locker)
        for(int i = 0 ; i<SEGMENT_NUM ;i++)
        {
            BodySegment segment = (BodySegment)i;
            // Segments never sampled still hold identity, which gives them a front transform equal
            // to frontQuaternion.
            Quaternion rawRotation = RawRotationBySegment[segment];
            //remove quaternion y
            Quaternion twist;
            Quaternion swing;
            // Keeps only the twist about the up axis, so tilt held during calibration is not
            // folded into the front transform.
            swing_twist_decomposition(rawRotation, Vector3.up, out swing, out twist);
            rawRotation = twist;

            // The inverse of identity is identity, so this is frontQuaternion * inverse(twist).
            // Example: a twist of 30 degrees about up with an identity front gives -30 degrees, so
            // the calibration yaw maps to straight ahead.
            Quaternion transform = frontQuaternion * Quaternion.Inverse(Quaternion.identity) * Quaternion.Inverse(rawRotation);
            FrontTransformBySegment[segment] = transform;
        }
    }

    public void Calibration_LocalSegment()
    {
        lock (locker)
        for(int i = 0 ; i<SEGMENT_NUM ;i++)
        {
            BodySegment segment = (BodySegment)i;
            Quaternion local = Quaternion.identity;// identity -> front -> target
            // As the conjugate undoes itself, conj(local) = inverse(F * R) * front; in
            // CalculateTransformByBody the same pose then yields F * R * inverse(F * R) * front =
            // frontQuaternion.
            local = Q_Conjugate( Quaternion.Inverse(FrontTransformBySegment[segment] * RawRotationBySegment[segment]) * frontQuaternion);
            CalibrationBySegment[segment] = local;
        }
    }

    Quaternion Q_Conjugate(Quaternion q)
    {
        return new Quaternion(-q.x, -q.y, -q.z, q.w);
    }

    void swing_twist_decomposition(Quaternion rotation, Vector3 direction, out Quaternion swing, out Quaternion twist)
    {
        // Projecting the vector part onto up keeps only its y part: (x, y, z, w) gives a twist of
        // (0, y, 0, w) before normalizing.
        Vector3 ra = Vector3.Project(new Vector3(rotation.x, rotation.y, rotation.z), direction);
        twist = new Quaternion(ra.x, ra.y, ra.z, rotation.w);
        twist = twist.normalized;
        // rotation = swing * twist, with the twist applied first.
        swing = rotation * Q_Conjugate(twist);
    }
}
