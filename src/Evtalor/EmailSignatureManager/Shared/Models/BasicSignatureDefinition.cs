/*
 * Holds a signature's name, description, HTML body and plain-text body, and moves them to and from
 * indented JSON, either as a string or through a file. The file methods wrap the string methods,
 * so the JSON shape is set in one place, by the property attributes. Through ISignature the object
 * also turns itself into a SignatureDefinition, passing itself and null.
 */
using Newtonsoft.Json;
using Evtalor.Common;
using Evtalor.Common.Signatures.Injection;
using SmartAssembly.Attributes;
using System.IO;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    [DoNotObfuscateType, DoNotPruneType]
    public class BasicSignatureDefinition : ISignature
    {
        #region Properties

        /// <summary>
        /// Required.DisallowNull lets the key be missing from the JSON but rejects an explicit null
        /// when reading. NullValueHandling.Ignore leaves a null property out when writing. Order
        /// fixes the written sequence as name, description, html, plainText.
        /// </summary>
        [JsonProperty("name", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore, Order = 1)]
        public string Name { get; set; }

        [JsonProperty("description", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore, Order = 2)]
        public string Description { get; set; }
        
        [JsonProperty("html", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore, Order = 3)]
        public string Html { get; set; }
        
        [JsonProperty("plainText", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore, Order = 4)]
        public string PlainText { get; set; }

        #endregion

        #region Public Methods

        #region Serialisation

        public string Serialise()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public void SerialiseTo(FileInfo info)
        {
            Guard.NotNull(nameof(info), info);
            string json = Serialise();

            // WriteAllText replaces any file already at that path.
            File.WriteAllText(info.FullName, json);
        }

        public static BasicSignatureDefinition Deserialise(string json)
        {
            return JsonConvert.DeserializeObject<BasicSignatureDefinition>(json);
        }

        public static BasicSignatureDefinition DeserialiseFrom(FileInfo info)
        {
            Guard.EnsureExists(nameof(info), info, true);
            string json = File.ReadAllText(info.FullName);

            return Deserialise(json);
        }

        #endregion

        #region ISignature Implementation

        /// <summary>
        /// This is an explicit interface implementation, so the conversion can be called only
        /// through an ISignature reference, not on the class itself.
        /// </summary>
        SignatureDefinition ISignature.ToSignatureDefinition()
        {
            return new SignatureDefinition(this, null);
        }

        #endregion

        #endregion
    }
}
