/*
 * Chooses the JSON writer for serialising an object: a plain JsonTextWriter when the object names
 * no type property, otherwise a CustomJsonWriter given that property name.
 */
using System.IO;
using Newtonsoft.Json;

namespace Evtalor.Common
{
    internal static class TextWriterExtensions
    {
        /// <summary>
        /// Returns a writer suitable for serialising the object.
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        /// <remarks>
        /// If the object being serialised has no TypePropertyName then this returns an instance of
        /// <see cref="JsonTextWriter"/> otherwise it returns an instance of
        /// <see cref="CustomJsonWriter"/>.
        /// </remarks>
        public static JsonWriter BuildForObject(this TextWriter sw, ISerialisableWithTypeName obj)
        {
            // The object must be present because its TypePropertyName decides which writer is
            // built.
            Guard.NotNull(nameof(obj), obj, "The object being serialised must be specified");

            // Null, empty and whitespace-only names all count as absent.
            if(string.IsNullOrWhiteSpace(obj.TypePropertyName)) {
                return new JsonTextWriter(sw);
            } else {
                return new CustomJsonWriter(sw, obj.TypePropertyName);
            }
        }
    }
}
