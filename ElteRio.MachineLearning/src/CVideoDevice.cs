namespace ElteRio.MachineLearning
{
    /// <summary>
    /// Class CVideoDevice is one video input device as DirectShow lists it.
    /// </summary>
    public class CVideoDevice
    {
        public CVideoDevice(int _DeviceIndex, string _Name)
        {
            this.DeviceIndex = _DeviceIndex;
            this.Name = _Name;
        }

        /// <summary>
        /// Gets the place of the device in DirectShow's list, which is the index VideoCapture takes.
        /// </summary>
        public int DeviceIndex { get; private set; }

        /// <summary>
        /// Gets the device's friendly name.
        /// </summary>
        public string Name { get; private set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
