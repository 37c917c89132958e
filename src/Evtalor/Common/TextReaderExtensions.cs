/*
 * Chooses the JSON reader for deserialising a model: a plain JsonTextReader when the model names
 * no type property, otherwise a CustomJsonReader given that property name.
 */
using System.IO;
using Newtonsoft.Json;

namespace Evtalor.Common
{
    internal static class TextReaderExtensions
    {
        /// <summary>
        /// Returns a <see cref="JsonReader"/> suitable for deserialising model's object.
        /// </summary>
        /// <param name="sr"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        /// <remarks>
        /// If model has no <see cref="ISerialisableWithTypeName.TypePropertyName"/> specified then
        /// <see cref="JsonTextReader"/> will be returned otherwise an instance of <see cref="CustomJsonReader"/>.
        /// </remarks>
        public static JsonReader BuildForObject(this TextReader sr, ISerialisableWithTypeName model)
        {
            // The model must be present because its TypePropertyName decides which reader is
            // built.
            Guard.NotNull(nameof(model), model, "The model for the object being deserialised must be specified");

            // Null, empty and whitespace-only names all count as absent.
            if(string.IsNullOrWhiteSpace(model.TypePropertyName)) {
                return new JsonTextReader(sr);
            } else {
                return new CustomJsonReader(sr, model.TypePropertyName);
            }
        }
    }
}
