using System;

namespace Evtalor.Common
{
    /// <summary>
    /// Gives an enumerated value the string it is serialised as (and an optional alternate string also accepted when reading).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerialisableEnumAttribute : Attribute, IEnumLookupValueAttribute<string>
    {
        public SerialisableEnumAttribute(string mainValue, string alternateValue = null, bool flag = false)
        {
            MainValue = mainValue;
            AlternateValue = alternateValue;
            Flag = flag;
        }

        public string MainValue { get; }

        public string AlternateValue { get; }

        public bool Flag { get; }
    }
}
