using Newtonsoft.Json;
using System.IO;

namespace Evtalor.Common
{
    /// <summary>
    /// A wrapping implementation that writes the source JSON and replaces any property names that match a
    /// '$type' with the custom type name.
    /// </summary>
    public class CustomJsonWriter : JsonTextWriter
    {
        private readonly string _typePropertyName;

        public CustomJsonWriter(TextWriter writer, string typePropertyName)
            : base(writer)
        {
            _typePropertyName = typePropertyName;
        }

        /// <summary>
        /// Writes out the given property name.
        /// Translated standard '$type' properties to the custom type name at the same time.
        /// </summary>
        public override void WritePropertyName(string name, bool escape)
        {
            if (name.Equals("$type"))
            {
                base.WritePropertyName(_typePropertyName, escape);
            }
            else
            {
                base.WritePropertyName(name, escape);
            }
        }
    }
}
