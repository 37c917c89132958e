using System.Collections;
using System.Collections.Generic;
using Evtalor.Common;
using Microsoft.Win32;

namespace Evtalor.RuntimeSupport
{
    /// <summary>A named registry value of a <see cref="RegistryKeyEx"/>: its kind and, once read or set, its data.</summary>
    public class RegistryValue
    {
        /// <summary>A value whose data has not been read (as listed by an enumeration).</summary>
        public RegistryValue(string name, RegistryValueKind kind)
        {
            Name = name;
            Kind = kind;
        }

        /// <summary>A value with its data.</summary>
        public RegistryValue(string name, RegistryValueKind kind, object data)
            : this(name, kind)
        {
            SetData(data);
        }

        public string Name { get; }

        public RegistryValueKind Kind { get; }

        public object Data { get; private set; }

        /// <summary>True once the data has been read or set.</summary>
        public bool DataRead { get; private set; }

        public void SetData(object data)
        {
            Data = data;
            DataRead = true;
        }

        /// <summary>The data converted to <typeparamref name="T"/>; <paramref name="defaultIfMissing"/> if there is none or it does not convert.</summary>
        public T GetData<T>(T defaultIfMissing)
        {
            return DataRead ? RegistryUtilities.ConvertValue(Data, defaultIfMissing) : defaultIfMissing;
        }
    }

    /// <summary>The values of a registry key, as listed by <see cref="RegistryKeyEx.EnumerateValues"/>.</summary>
    public class RegistryValueCollection : IEnumerable<RegistryValue>
    {
        private readonly List<RegistryValue> _values;

        public RegistryValueCollection(List<RegistryValue> values)
        {
            _values = values;
        }

        public int Count => _values.Count;

        public IEnumerator<RegistryValue> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _values.GetEnumerator();
    }
}
