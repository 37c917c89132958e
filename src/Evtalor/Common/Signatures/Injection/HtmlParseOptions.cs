/*
 * Options that control HTML parsing, written to JSON under fixed lower-camel names in a set order.
 * A new instance starts with Normal block-quote handling.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Evtalor.Common.Signatures.Injection
{

    public record HtmlParseOptions
    {
        public HtmlParseOptions()
        {
            // This is set in the constructor, so JSON that omits this key still leaves the value
            // at Normal.
            BlockQuoteHandling = BlockQuoteSeparatorHandling.Normal;
        }

        /// <summary>
        /// The enum is written and read as its member name, not as its number.
        /// </summary>
        [JsonProperty(PropertyName = "blockQuoteHandling", Order = 1, Required = Required.DisallowNull)]
        [JsonConverter(typeof(StringEnumConverter))]
        public BlockQuoteSeparatorHandling BlockQuoteHandling { get; set; }

        /// <summary>
        /// When null, this value is left out of the written JSON.
        /// </summary>
        [JsonProperty("maximumNestedChildNodes", NullValueHandling = NullValueHandling.Ignore, Order = 2, Required = Required.DisallowNull)]
        public UInt16? MaximumNestedChildNodes { get; set; }

        [JsonProperty("handleUnclosedBodyTags", Order = 3, Required = Required.DisallowNull)]
        public bool HandleUnclosedBodyTags { get; set; }
    }
}
