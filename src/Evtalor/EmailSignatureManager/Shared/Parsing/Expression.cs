/*
 * Represents one comparison inside a conditional command: a field name, an optional comparator and
 * an optional comparison value, the last two set after construction. It is used in two ways.
 * Evaluate resolves the field through the TemplateParser, compares it and folds the outcome into
 * the running result of an And/Or chain. It throws ParseException when the field is unresolved or
 * the condition incomplete. Convert instead renders the expression as text fragments using &&, ||,
 * ==, != and string.like.
 */
using System;
using Evtalor.Common;
using static Evtalor.EmailSignatureManager.Shared.Parsing.ConditionalStatement;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    internal partial class Expression
    {
        public enum ComparatorType
        {
            Equals,
            NotEquals,
            Like,
            Unknown
        }

        private readonly TemplateParser _templateParser;
        private readonly CommandParser _commandParser;
        private readonly IfCommandType _commandType;

        internal Expression(TemplateParser templateParser, CommandParser commandParser, IfCommandType commandType, string fieldName)
        {
            Guard.NotNull("templateParser", templateParser);
            Guard.NotNull("commandParser", commandParser);

            _templateParser = templateParser;
            _commandParser = commandParser;
            _commandType = commandType;
            FieldName = fieldName;
            Comparator = ComparatorType.Unknown;
            ComparisonValue = null;
        }

        public string FieldName { get; }

        public ComparatorType Comparator { get; internal set; }

        public string ComparisonValue { get; internal set; }

        /// <summary>
        /// currentResult is null for the first expression of a condition, which returns its own
        /// result. Later expressions fold in with And or Or, so false And true gives false. The
        /// field is still resolved and compared when the running result already decides the
        /// outcome.
        /// </summary>
        internal bool Evaluate(bool? currentResult, IfOperatorType operatorType, ParserOperation parentOperation)
        {
            using (ParserOperation operation = new ParserOperation(
                "Expression",
                "Evaluate",
                parentOperation))
            {
                bool? evaluation = Evaluate(operation);
                // The inner Evaluate returns null when the resolver does not match the field, and
                // that becomes a ParseException naming the field.
                if (!evaluation.HasValue)
                {
                    throw new ParseException("Failed to evaluate the expression: could not resolve value of field '" + FieldName + "'", _commandParser);
                }

                if (currentResult.HasValue)
                {
                    if (operatorType == IfOperatorType.And)
                    {
                        return (currentResult.Value && evaluation.Value);
                    }
                    else if (operatorType == IfOperatorType.Or)
                    {
                        return (currentResult.Value || evaluation.Value);
                    }
                    else
                    {
                        throw new ParseException("Invalid operator type to evaluate expression", _commandParser);
                    }
                }
                else
                {
                    return evaluation.Value;
                }
            }
        }

        private bool? Evaluate(ParserOperation parentOperation)
        {
            bool? evaluation = null;
            using (ParserOperation operation = new ParserOperation(
                "Expression",
                "Evaluate",
                parentOperation))
            {
                // This may change Comparator and ComparisonValue, and it throws on an incomplete
                // condition, so below the comparator is always Equals, NotEquals or Like.
                PrepareToEvaluate();
                IResolvedFieldValue value = _templateParser.GetResolvedFieldValue(FieldName, true, operation);
                if (value.WasMatched)
                {
                    // A null field value counts as empty, so a bare $if on it evaluates to false.
                    string resolvedFieldValue = value.Value ?? string.Empty;
                    string comparisonValue = GetComparisonValue();

                    if (Comparator == ComparatorType.Equals)
                    {
                        // The comparison is ordinal and ignores case, so "CEO" equals "ceo".
                        bool stringEquals = (string.Equals(resolvedFieldValue, comparisonValue, StringComparison.OrdinalIgnoreCase));
                        evaluation = stringEquals;
                    }
                    else if (Comparator == ComparatorType.NotEquals)
                    {
                        bool stringEquals = (string.Equals(resolvedFieldValue, comparisonValue, StringComparison.OrdinalIgnoreCase));
                        evaluation = (!stringEquals);
                    }
                    else if (Comparator == ComparatorType.Like)
                    {
                        Wildcard wildcard = new Wildcard(comparisonValue, false, false, false);
                        bool isMatch = wildcard.IsMatch(resolvedFieldValue);
                        evaluation = isMatch;
                    }
                }
            }
            return evaluation;
        }

        private void PrepareToEvaluate()
        {
            // A bare $if Field becomes Field <> "", which is true when the field is non-empty.
            // $ifno always becomes Field = "", replacing any comparator or value it was given.
            // These assignments persist on the object, so later calls, including Convert, see the
            // filled-in values.
            if ((_commandType == IfCommandType.If) && (Comparator == ComparatorType.Unknown) && (ComparisonValue == null))
            {
                Comparator = ComparatorType.NotEquals;
                ComparisonValue = string.Empty;
            }
            else if (_commandType == IfCommandType.IfNo)
            {
                Comparator = ComparatorType.Equals;
                ComparisonValue = string.Empty;
            }

            // The checks run after the defaults. Only a $if with a comparator but no value, a $if
            // with a value but no comparator, or an expression without a field name fails here.
            if (string.IsNullOrEmpty(FieldName))
            {
                throw new ParseException("No field specified in the conditional statement", _commandParser);
            }
            if (Comparator == ComparatorType.Unknown)
            {
                throw new ParseException("No comparator specified for the conditional statement", _commandParser);
            }
            if (ComparisonValue == null)
            {
                throw new ParseException("No comparison value specified in the conditional statement", _commandParser);
            }
        }

        internal SimpleFragmentCollection Convert(IfOperatorType operatorType, ParserOperation parentOperation)
        {
            // Unlike Evaluate, Convert applies no defaults. A missing comparator is allowed and
            // renders the field alone, but a comparator without a value is rejected.
            if ((Comparator != ComparatorType.Unknown) && (ComparisonValue == null))
            {
                throw new ParseException("No comparison value specified in the conditional statement", _commandParser);
            }

            SimpleFragmentCollection converted = new SimpleFragmentCollection(_templateParser);

            using (ParserOperation operation = new ParserOperation(
                "Expression",
                "Convert",
                parentOperation))
            {
                IResolvedFieldValue value = _templateParser.GetResolvedFieldValue(FieldName, true, operation);

                // The first expression of a condition gets no joining operator; later ones are
                // prefixed with " && " or " || ".
                if (operatorType == IfOperatorType.And)
                {
                    converted.Add(" && ", false);
                }
                else if (operatorType == IfOperatorType.Or)
                {
                    converted.Add(" || ", false);
                }

                // A Like comparison renders as "(string.like ", then the field's resolved text, a
                // space, the comparison value and ")".
                if (Comparator == ComparatorType.Like)
                {
                    converted.Add("(string.like ", false);
                    converted.Add(value.Value, false);
                    converted.Add(" ", false);
                    converted.Add(ComparisonValue, true);
                    converted.Add(")", false);
                }
                else if (Comparator != ComparatorType.Unknown)
                {
                    // Equals and NotEquals render as the field text, then " == " or " != ", then
                    // the comparison value. The comparison value is the only part added with true
                    // as the second argument.
                    converted.Add(value.Value, false);

                    if (Comparator == ComparatorType.Equals)
                    {
                        converted.Add(" == ", false);
                    }
                    else if (Comparator == ComparatorType.NotEquals)
                    {
                        converted.Add(" != ", false);
                    }
                    else
                    {
                        converted.Add(" !! ", false);
                    }

                    converted.Add(ComparisonValue, true);
                }
                else
                {
                    // With no comparator, the expression is just the field's resolved text.
                    converted.Add(value.Value, false);
                }
            }

            return converted;
        }
    }
}
