/*
 * Maps classic template field references to converted field text during template conversion. The
 * parser passes each field name to ResolveField, which splits it at the first colon into a field
 * name and a modifier, maps each part through Tokens, and returns a ConvertedFieldName. Fields
 * that map are recorded as ResolvedField entries for the ConvertToScriban engine. Each name or
 * modifier that cannot be mapped adds a tab-separated message to an error list. Both lists build
 * up across calls on the same instance and are read back through GetResolvedFields and GetErrors.
 */
using System.Collections.Generic;

using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    internal class ClassicFieldConverter : IFieldValueResolver
    {
        private readonly ResolvedFieldCollection _convertedFields = new ResolvedFieldCollection();
        private readonly List<string> _errors = new List<string>();

        internal ClassicFieldConverter()
        {
        }

        IResolvedFieldValue IFieldValueResolver.ResolveField(string name, bool resolvingForHtml, bool withinExpression, OperationBase parentOperation)
        {
            string converted = null;
            bool isConverted = false;

            // IndexOf finds the first colon, so "Title:upper:x" splits into field "Title" and
            // modifier "upper:x".
            int pos = name.IndexOf(":");

            // Modifiers are handled only outside expressions; a colon inside an expression falls
            // through to the final else, which reports an error and leaves converted null.
            if (pos != -1 && !withinExpression)
            {
                string fieldName = name.Substring(0, pos);
                string modifier = name.Substring(pos + 1);
                string convertedName = Tokens.ConvertFieldNameToSignature365(fieldName);
                string convertedModifier = Tokens.ConvertModifierToSignature365(modifier, resolvingForHtml);

                if (convertedName != null)
                {
                    isConverted = true;
                }
                else
                {
                    // The doubled braces in the interpolated string are literal braces, so for
                    // fieldName Title the message reads {{Title}}.
                    _errors.Add($"{fieldName}\tUnknown field name; will be converted to {{{{{fieldName}}}}}");
                    // Falling back to the raw name still produces output, but isConverted stays
                    // false, so the field is not recorded below.
                    convertedName = fieldName;
                }

                if (convertedModifier == null)
                {
                    _errors.Add($"{modifier}\tFailed to convert the modifier (there is no Signature 365 equivalent); will be converted to !!{modifier}!!");
                    // An unmapped modifier does not clear isConverted, so a known field with an
                    // unknown modifier is still recorded, with the marked modifier in its text.
                    convertedModifier = $"!!{modifier}!!";
                }

                // The name and modifier are joined with " | ", so a mapped name N with a mapped
                // modifier M gives "N | M".
                converted = $"{convertedName} | {convertedModifier}";

                if (isConverted)
                {
                    AddConvertedField(name, converted);
                }
            }
            else if (pos == -1)
            {
                // Without a colon the whole name is mapped; converted stays null when there is no
                // mapping.
                converted = Tokens.ConvertFieldNameToSignature365(name);

                if (converted != null)
                {
                    isConverted = true;

                    AddConvertedField(name, converted);
                }
                else if (!withinExpression)
                {
                    _errors.Add($"{name}\tUnknown field name; will be converted to {{{{{name}}}}}");
                }
                else
                {
                    _errors.Add($"{name}\tUnknown field name in expression");
                }
            }
            else
            {
                _errors.Add("Cannot apply modifiers within expressions");
            }

            // Returned in every case, with converted possibly null; isConverted tells the caller
            // whether the mapping succeeded.
            return new ConvertedFieldName(name, converted, isConverted, withinExpression);
        }

        private void AddConvertedField(string original, string converted)
        {
            ResolvedField addedField = new ResolvedField(original, converted, ParseEngine.ConvertToScriban);
            _convertedFields.Add(addedField);
        }

        bool IFieldValueResolver.NormaliseWhitespace => false;

        bool IFieldValueResolver.TrimFieldValues => false;

        ResolvedFieldCollection IFieldValueResolver.GetResolvedFields()
        {
            return _convertedFields;
        }

        IReadOnlyCollection<string> IFieldValueResolver.GetErrors()
        {
            // AsReadOnly wraps the live list, so errors added by later ResolveField calls also
            // appear in a collection that was returned earlier.
            return _errors.AsReadOnly();
        }
    }
}
