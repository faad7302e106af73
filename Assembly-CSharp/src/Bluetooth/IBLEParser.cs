namespace Bluetooth
{
    /// <summary>
    /// Reads the packages of its own characteristic and leaves the others alone.
    /// </summary>
    public interface IBLEParser
    {
        void Parse(BLEPackage package);
    }
}
