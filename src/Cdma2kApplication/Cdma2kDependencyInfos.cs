using System;
using Agilent.SA.Data;
using Agilent.SA.Types;
using Common.DR;
using Keysight.SA.Data;

namespace Agilent.SA.Cdma2kApplication
{
    /// <summary>
    /// Radio Device, which the external gain follows
    /// </summary>
    public class RadioDeviceDepInfo : DependencyInfo
    {
        public RadioDeviceDepInfo(DataDictionary dataDictionary)
            : base(dataDictionary["Radio Device"] as IParameter)
        {
        }
    }

    /// <summary>
    /// ExtGainEnum: BTS gain for a base station, MS gain for a mobile
    /// </summary>
    public class ExtGainEnumDepInfo : DependencyInfo
    {
        private readonly DataDictionary m_dataDictionary;

        public ExtGainEnumDepInfo(DataDictionary dataDictionary, Type[] dependsOn)
            : base(dataDictionary["ExtGainEnum"] as IParameter, dependsOn)
        {
            m_dataDictionary = dataDictionary;
        }

        public override void Resolve()
        {
            IEnumParameter<RadioDevice> device = m_dataDictionary.SafeGet<IEnumParameter<RadioDevice>>("Radio Device");
            Parameter.Value = (device.Value == RadioDevice.Bts) ? ExtGain.ExtGainBTS : ExtGain.ExtGainMS;
        }
    }
}
