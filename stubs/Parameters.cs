// Stand-in for the instrument framework's parameters, data dictionary and dependency resolver.
// Only the members the Cdma2k mode calls; a parameter keeps its value and raises ValueChanged.
using System;
using System.Collections.Generic;

namespace Keysight.SA.Data
{
    public enum SaveRecallType
    {
        None,
        StopApp
    }

    public interface ISetting
    {
        SaveRecallType SaveRecallType { get; set; }
    }

    /// <summary>
    /// What every parameter has, its value seen as an object.
    /// </summary>
    public interface IParameter : ISetting
    {
        string Key { get; set; }
        object Value { get; set; }
        bool Enabled { get; set; }
        bool AllowReentrantCalls { get; set; }
        bool CustomerVisible { get; set; }
        string DisabledErrorMessage { get; set; }
        IFormatProvider FormatProvider { get; set; }
        bool WrapAround { get; set; }
        event EventHandler ValueChanged;
    }

    public interface IParameter<T> : IParameter
    {
        new T Value { get; set; }
        T DefaultValue { get; set; }
    }

    public interface IEnumParameter : IParameter
    {
        object DefaultValue { get; set; }
    }

    public interface IEnumParameter<T> : IParameter<T>
    {
    }

    public interface IBooleanParameter : IParameter<bool>
    {
    }

    public interface IOnOffParameter : IParameter<bool>
    {
    }

    public interface IRelativeAmplitudeParameter : IParameter<double>
    {
    }

    public interface ITimeParameter : IParameter<double>
    {
        int Accuracy { get; set; }
        string DisplayName { get; set; }
        object DynamicMax { get; set; }
        object DynamicMin { get; set; }
        object EntryQuantizer { get; set; }
        string FormatString { get; set; }
        double MinValue { get; set; }
        double MaxValue { get; set; }
        bool NanAllowed { get; set; }
    }

    public class Parameter<T> : IParameter<T>
    {
        private T m_value;

        public event EventHandler ValueChanged;

        public string Key { get; set; }
        public T DefaultValue { get; set; }
        public bool Enabled { get; set; } = true;
        public bool AllowReentrantCalls { get; set; }
        public bool CustomerVisible { get; set; }
        public string DisabledErrorMessage { get; set; }
        public IFormatProvider FormatProvider { get; set; }
        public bool WrapAround { get; set; }
        public SaveRecallType SaveRecallType { get; set; }

        public T Value
        {
            get { return m_value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_value, value))
                {
                    return;
                }
                m_value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        object IParameter.Value
        {
            get { return Value; }
            set { Value = (T)value; }
        }
    }

    public class EnumParameter<T> : Parameter<T>, IEnumParameter<T>, IEnumParameter where T : struct
    {
        public EnumParameter(bool isScpiEnum, IFormatProvider formatProvider)
        {
            FormatProvider = formatProvider;
        }

        object IEnumParameter.DefaultValue
        {
            get { return DefaultValue; }
            set { DefaultValue = (T)value; }
        }
    }

    public class BooleanParameter : Parameter<bool>, IBooleanParameter, IOnOffParameter
    {
    }

    public class RelativeAmplitudeParameter : Parameter<double>, IRelativeAmplitudeParameter
    {
    }

    public class TimeParameter : Parameter<double>, ITimeParameter
    {
        public int Accuracy { get; set; }
        public string DisplayName { get; set; }
        public object DynamicMax { get; set; }
        public object DynamicMin { get; set; }
        public object EntryQuantizer { get; set; }
        public string FormatString { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public bool NanAllowed { get; set; }
    }

    /// <summary>
    /// An action; running it invokes its CallbackDelegate.
    /// </summary>
    public class ImmediateAction
    {
        public Delegate CallbackDelegate { get; set; }

        public void Run()
        {
            CallbackDelegate?.DynamicInvoke();
        }
    }
}

namespace Keysight.Ccl.Api.UI
{
    public static class AccuracyFactory
    {
        /// <summary>
        /// A fixed number of digits.
        /// </summary>
        public static int Fixed(int digits)
        {
            return digits;
        }
    }
}

namespace Agilent.SA.Data
{
    /// <summary>
    /// The application's data objects by key; a missing key reads as null.
    /// </summary>
    public class DataDictionary
    {
        private readonly Dictionary<string, object> m_items = new Dictionary<string, object>();

        public object this[string key]
        {
            get
            {
                object item;
                return m_items.TryGetValue(key, out item) ? item : null;
            }
        }

        public void Add(string key, object item)
        {
            m_items.Add(key, item);
        }

        public T SafeGet<T>(string key)
        {
            return this[key] is T ? (T)this[key] : default(T);
        }
    }
}

namespace Common.DR
{
    using Keysight.SA.Data;

    /// <summary>
    /// A parameter and the DependencyInfo types whose parameters it depends on.
    /// </summary>
    public abstract class DependencyInfo
    {
        protected DependencyInfo(IParameter parameter, params Type[] dependsOn)
        {
            Parameter = parameter;
            DependsOn = dependsOn;
        }

        public IParameter Parameter { get; }
        public Type[] DependsOn { get; }

        /// <summary>
        /// Sets the parameter from the parameters it depends on.
        /// </summary>
        public virtual void Resolve()
        {
        }
    }

    public class DependencyResolver
    {
        private readonly List<DependencyInfo> m_infos = new List<DependencyInfo>();

        public void Add(DependencyInfo info)
        {
            m_infos.Add(info);
        }

        /// <summary>
        /// From now on a change of an info's parameter resolves the infos that depend on its type.
        /// </summary>
        public void Init()
        {
            foreach (DependencyInfo info in m_infos)
            {
                Type changed = info.GetType();
                if (info.Parameter != null)
                {
                    info.Parameter.ValueChanged += (sender, e) =>
                        m_infos.FindAll(d => Array.IndexOf(d.DependsOn, changed) >= 0).ForEach(d => d.Resolve());
                }
            }
        }
    }
}
