/*
 * Wraps another field resolver and parses field references of the form name:modifier. The name is
 * resolved through the inner resolver, then the modifier and whitespace formatting are applied to
 * a copy of the result. Each matched field is recorded under its original reference, and each miss
 * adds an error message. Both lists keep growing for the lifetime of the instance. The whitespace
 * and trimming choices start from the inner resolver's and can be overridden with the chainable
 * With methods before resolving.
 */
using System;
using System.Collections.Generic;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Exceptions;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Parsing;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.EmailSignatureManager.Shared
{
    public class TemplateFieldResolver : IFieldValueResolver
    {
        #region Private fields

        private readonly IFieldValueResolver _resolver;
        private bool _normaliseWhitespace;
        private bool _trimFieldValues;
        private readonly ResolvedFieldCollection _resolvedFields = new ResolvedFieldCollection();
        private readonly List<string> _errors = new List<string>();

        #endregion

        public TemplateFieldResolver(IFieldValueResolver resolver)
        {
            Guard.NotNull(nameof(resolver), resolver);

            _resolver = resolver;
            _normaliseWhitespace = resolver.NormaliseWhitespace;
            _trimFieldValues = resolver.TrimFieldValues;
        }

        /// <summary>
        /// Returns the same instance, so calls can be chained after construction.
        /// </summary>
        public TemplateFieldResolver WithNormaliseWhitespace(bool normaliseWhitespace)
        {
            _normaliseWhitespace = normaliseWhitespace;
            return this;
        }

        public TemplateFieldResolver WithTrimFieldValues(bool trimFieldValues)
        {
            _trimFieldValues = trimFieldValues;
            return this;
        }

        #region IFieldValueResolver Implementation

        IResolvedFieldValue IFieldValueResolver.ResolveField(string name, bool resolvingForHtml, bool withinExpression, OperationBase parentOperation)
        {
            Guard.NotNull(nameof(name), name);

            var normalisedName = name.Trim();
            string modifier = null;

            // Only the first colon splits: "Title:Upper" gives name Title and modifier Upper, and
            // "a:b:c" gives name a and modifier b:c. Without a colon the modifier stays null.
            var colonIndex = normalisedName.IndexOf(":");
            if (colonIndex != -1)
            {
                modifier = normalisedName.Substring(colonIndex + 1);
                normalisedName = normalisedName.Substring(0, colonIndex);
            }

            var result = ResolveValue(normalisedName, resolvingForHtml, withinExpression, parentOperation);
            if (result.WasMatched)
            {
                // The modifier is applied before whitespace formatting. The recorded field keys on
                // the untrimmed original reference and holds the final value.
                result.ApplyModifier(modifier, resolvingForHtml);
                result.ApplyFormatting(_normaliseWhitespace, _trimFieldValues);
                AddResolvedField(name, result);
            }
            else
            {
                _errors.Add($"Failed to lookup the value of field '{normalisedName}'");
            }

            return result;
        }

        private GetFieldValueResult ResolveValue(string fieldName, bool resolvingForHtml, bool withinExpression, OperationBase parentOperation)
        {
            // Wrapping the inner result in a new object means the modifier and formatting steps
            // change this copy, not the instance the inner resolver returned.
            return new GetFieldValueResult(_resolver.ResolveField(fieldName, resolvingForHtml, withinExpression, parentOperation));
        }

        private void AddResolvedField(string original, GetFieldValueResult result)
        {
            var resolvedField = new ResolvedField(original, result.Value, ParseEngine.Classic);
            _resolvedFields.Add(resolvedField);
        }

        bool IFieldValueResolver.NormaliseWhitespace => _normaliseWhitespace;

        bool IFieldValueResolver.TrimFieldValues => _trimFieldValues;

        ResolvedFieldCollection IFieldValueResolver.GetResolvedFields()
        {
            return _resolvedFields;
        }

        IReadOnlyCollection<string> IFieldValueResolver.GetErrors()
        {
            return _errors.AsReadOnly();
        }

        #endregion

        #region Execution

        /// <summary>
        /// Resolves fields from the Active Directory entry of the current user.
        /// </summary>
        public static TemplateFieldResolver BuildForCurrentUser()
        {
            return new TemplateFieldResolver(new UserData(ADUser.GetCurrentUser()));
        }

        #endregion
    }
}
