namespace Bluetooth
{
    /// <summary>
    /// A sensor's orientation as a quaternion in the sensor's frame, with the sensor's time in
    /// milliseconds.
    /// </summary>
    public struct Rotation
    {
        public float x;
        public float y;
        public float z;
        public float w;
        public double timestamp;

        public Rotation(float x, float y, float z, float w, double timestamp)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
            this.timestamp = timestamp;
        }
    }
}
