using Agilent.SA.AppCommon;

namespace Agilent.SA.Cdma2kApplication
{
    /// <summary>
    /// Mode Setup -> Radio menu: the Device key steps Radio Device (BTS/MS)
    /// </summary>
    public class C2KRadioPanelInfo : SoftPanelInfo
    {
        public C2KRadioPanelInfo()
        {
            AddKey("_deviceBtn", "Device").SettingKey = "Radio Device";
        }
    }
}
