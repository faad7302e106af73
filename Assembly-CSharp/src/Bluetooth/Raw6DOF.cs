namespace Bluetooth
{
    /// <summary>
    /// One raw sample: acceleration and angular rate on the sensor's three axes, with the sensor's
    /// time in milliseconds.
    /// </summary>
    public struct Raw6DOF
    {
        public float accelX;
        public float accelY;
        public float accelZ;
        public float gyroX;
        public float gyroY;
        public float gyroZ;
        public double timestamp;

        public Raw6DOF(float accelX, float accelY, float accelZ, float gyroX, float gyroY, float gyroZ, double timestamp)
        {
            this.accelX = accelX;
            this.accelY = accelY;
            this.accelZ = accelZ;
            this.gyroX = gyroX;
            this.gyroY = gyroY;
            this.gyroZ = gyroZ;
            this.timestamp = timestamp;
        }
    }
}
