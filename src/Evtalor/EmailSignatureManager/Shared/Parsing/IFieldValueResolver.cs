/*
 * Supplies field values while a template is parsed, then gives back the resolved fields and any
 * errors gathered.
 */
using Evtalor.Common;
using System.Collections.Generic;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    public interface IFieldValueResolver
    {
        /// <summary>
        /// The flags say whether the value is for HTML output and whether the field sits inside an
        /// expression.
        /// </summary>
        IResolvedFieldValue ResolveField(string name, bool resolvingForHtml, bool withinExpression, OperationBase parentOperation);

        bool NormaliseWhitespace { get; }

        bool TrimFieldValues { get; }

        ResolvedFieldCollection GetResolvedFields();

        IReadOnlyCollection<string> GetErrors();
    }
}
