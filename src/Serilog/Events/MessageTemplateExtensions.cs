/*
 * Builds Serilog properties by pairing supplied values, in order, with the property names found in
 * a message template. Each value is wrapped as a ScalarValue and is not destructured.
 */
using System.Collections.Generic;
using Serilog.Parsing;

namespace Serilog.Events
{
    public static class MessageTemplateExtensions
    {
        internal static List<LogEventProperty> GetProperties(this MessageTemplate template, params object[] values)
        {
            var result = new List<LogEventProperty>();

            var propertyNames = GetPropertyNames(template);

            // Stops at the shorter of the two lists: for example, three names and two values give
            // two properties, and any extra values are dropped.
            for (var index = 0; index < values.Length && index < propertyNames.Count; index++)
            {
                var key = propertyNames[index];
                var invalidValue = new ScalarValue(values[index]);

                var prop = new LogEventProperty(key, invalidValue);
                result.Add(prop);
            }

            return result;
        }

        private static List<string> GetPropertyNames(this MessageTemplate template)
        {
            var result = new List<string>();

            foreach (var token in template.Tokens)
            {
                // Only property tokens are collected and text tokens are skipped; a repeated name
                // is kept each time, so each occurrence takes its own value.
                if (token is PropertyToken property)
                {
                    result.Add(property.PropertyName);
                }
            }

            return result;
        }
    }
}
