/*
 * Two extension methods decide whether an Exchange item is part of the roaming signature settings.
 * IsRoamingSignatureSettings checks only the extended properties already loaded on the item and
 * makes no server call. IsRoamingSignatureDefinition fetches the item again through the service,
 * asking for one JSON string property. It then compares that JSON against the given folder, so
 * each call costs one round trip.
 */
using Independentsoft.Exchange;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Independentsoft.Exchange
{
    public static class ItemExtensions
    {
        #region Methods - Internal

        /// <summary>
        /// Returns true when any loaded property at identifierPath holds one of the three roaming
        /// signature names.
        /// </summary>
        internal static bool IsRoamingSignatureSettings(this Item item, ExtendedPropertyPath identifierPath)
        {
            // A null item or null property collection gives false, and Any also gives false for an
            // empty collection.
            return item != null
                && item.ExtendedProperties != null
                && item.ExtendedProperties.Any(p =>
                {
                    //
                    // Note: The identifier is NOT case-sensitive, as it may well be one of the "Legacy" identifiers which
                    // cover the old scripting behaviours.
                    //
                    if (p.PropertyPath.IsEqual(identifierPath) && !string.IsNullOrWhiteSpace(p.Value))
                    {
                        string value = p.Value;

                        // TEST FOR NEW SIGNATURE
                        if (value.Equals(
                            "Roaming_New_Signature",
                            StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                        // FOR REPLY SIGNATURE
                        else if (value.Equals(
                            "Roaming_Reply_Signature",
                            StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                        // FOR LIST
                        else if (value.Equals(
                            "Roaming_Signature_List",
                            StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }

                        // A non-matching value rejects only this property; Any keeps scanning, so
                        // a later property at the same path with a matching value still yields
                        // true.
                        return false;
                    }

                    return false;
                });
        }

        /// <summary>
        /// Returns true only when the item's JSON names the folder (by display name, ignoring case)
        /// and gives the signature list as its parent setting; a null item or id returns false
        /// without calling the server.
        /// </summary>
        internal static bool IsRoamingSignatureDefinition(this Item item, Service service, Folder folder)
        {
            bool result = false;

            if (item != null && item.ItemId != null)
            {
                // 
                // Extract the name of the roaming signature from the item
                // 
                var itemShape = new ItemShape(ShapeType.IdOnly);
                // The IdOnly shape plus this single named property keeps the reply small, and the
                // same path object is used below to find the property in it.
                var propertyPath = new CustomPropertyName("RawJSON", "2842957E-8ED9-439B-99B5-F681924BD972", MapiPropertyType.String);
                itemShape.PropertyPaths.Add(propertyPath);

                Item entireItem = service.GetItem(item.ItemId, itemShape);
               
                ExtendedProperty extendedProperty = entireItem
                    .ExtendedProperties
                    .FirstOrDefault(c => c.PropertyPath.IsEqual(propertyPath));

                if (extendedProperty != null)
                {
                    // Text that is not valid JSON makes the deserializer throw, and nothing here
                    // catches it.
                    var json = JsonConvert.DeserializeObject<IDictionary<string, object>>(extendedProperty.Value);

                    object name, parentSetting;
                    // The non-short-circuit | runs both lookups so both out values are assigned;
                    // either key opens the branch, but the string casts below still need both.
                    // Example: {"Name":"Sig","ParentSetting":"Roaming_Signature_List"} with folder
                    // name "sig" gives true.
                    if (json.TryGetValue("Name", out name) | json.TryGetValue("ParentSetting", out parentSetting))
                    {
                        // A non-string JSON value, such as a number, fails this cast and leaves
                        // the result false.
                        var nameString = name as string;
                        if (nameString != null)
                        {
                            var parentSettingString = parentSetting as string;
                            if (parentSettingString != null)
                            {
                                result = nameString.Equals(folder.DisplayName, StringComparison.OrdinalIgnoreCase)
                                    && parentSettingString.Equals(
                                        "roaming_signature_list", 
                                        StringComparison.OrdinalIgnoreCase);
                            }
                        }
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
