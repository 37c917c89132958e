using Newtonsoft.Json;
using System.IO;

namespace Evtalor.Common
{
    /// <summary>
    /// A wrapping implementation that reads the source JSON and replaces any property names that match a custom type
    /// name with the standard '$type'.
    /// </summary>
    public class CustomJsonReader : JsonTextReader
    {
        private readonly string _typePropertyName;

        public CustomJsonReader(TextReader reader, string typePropertyName)
            : base(reader)
        {
            _typePropertyName = typePropertyName;
        }

        /// <summary>
        /// Reads the next JSON token from the underlying <see cref="T:System.IO.TextReader"/> and advances the reader.
        /// Translated custom type property names to standard '$type' properties at the same time.
        /// </summary>
        public override bool Read()
        {
            var result = base.Read();
            if (result && TokenType == JsonToken.PropertyName && _typePropertyName.Equals(Value))
            {
                SetToken(JsonToken.PropertyName, "$type");
            }
            return result;
        }
    }
}
