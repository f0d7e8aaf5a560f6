using Agilent.SA.Application;

namespace Agilent.SA.Cdma2kApplication
{
    public partial class Cdma2kApplication
    {
        /// <summary>
        /// Puts the mode's own data objects (Radio Device, DataSource, IsCaptureBufferValid, ...) into the DataDictionary
        /// </summary>
        private void InitializeDataObjectByMode()
        {
            DataCollector.Collect(this, this, false, ScpiExtender);
        }
    }
}
