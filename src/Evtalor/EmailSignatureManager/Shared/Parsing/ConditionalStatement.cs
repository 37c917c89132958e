/*
 * Handles one conditional block in a template. The parser routes the fragments read between the
 * commands through AddFragment, and a nested statement adds itself to its parent's current branch.
 * When the statement is emitted, the condition text of the if command is lexed and checked. In the
 * classic engine the expressions are folded into a nullable result that picks a branch. In the
 * conversion engine they are rewritten as a Scriban if tag, and both branches are emitted as they
 * are. Any malformed condition throws a ParseException that carries the command parser and, where
 * available, the offending token.
 */
using System;
using Evtalor.Common;
using static Evtalor.EmailSignatureManager.Shared.Parsing.CommandParser;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    /// <summary>
    /// One $if/$ifno block with its optional else and endif. Fragments go to the if branch until
    /// ElseCommand is set, then to the else branch.
    /// </summary>
    internal class ConditionalStatement : IFragment
    {
        /// <summary>
        /// Owning template parser. Evaluate reads its Engine mode and DefinitionIsHtml flag, and it
        /// is also handed to each new Expression and to the converted fragment collection.
        /// </summary>
        private readonly TemplateParser _parser;

        /// <summary>
        /// Unknown means no keyword has been read yet. Any non-whitespace token other than the
        /// keyword is rejected while the type is still Unknown.
        /// </summary>
        internal enum IfCommandType
        {
            Unknown = 0,
            If = 1,
            IfNo = 2
        }

        /// <summary>
        /// Operator joining the pending expression to the result so far. It stays Unknown for the
        /// first expression, which therefore has nothing to combine with.
        /// </summary>
        internal enum IfOperatorType
        {
            Unknown = 0,
            And = 1,
            Or = 2
        }

        /// <summary>
        /// parent is null for a top-level statement. A non-null parent receives this statement
        /// through its own AddFragment, so the parent's ElseCommand state decides which branch
        /// holds it.
        /// </summary>
        internal ConditionalStatement(TemplateParser parser, Command ifCommand, ConditionalStatement parent)
        {
            Guard.NotNull("parser", parser);
            Guard.NotNull("ifCommand", ifCommand);

            _parser = parser;
            IfCommand = ifCommand;
            // Else and endif start unset. AddFragment relies on ElseCommand being null to send
            // fragments to the if branch.
            ElseCommand = null;
            EndIfCommand = null;

            // Nested statements register themselves with the enclosing statement's current branch,
            // so only the outermost one is emitted directly.
            if (parent != null)
            {
                parent.AddFragment(this);
            }
        }

        internal Command IfCommand { get; }

        /// <summary>
        /// Setting this moves every later AddFragment call to the else branch, so it must be set as
        /// soon as the else command is read.
        /// </summary>
        internal Command ElseCommand { get; set; }

        internal Command EndIfCommand { get; set; }

        /// <summary>
        /// Lexes the condition text left to right. In direct mode it folds the expressions into a
        /// result; in conversion mode it builds equivalent Scriban text instead and returns null.
        /// </summary>
        private bool? Evaluate(ParserOperation parentOperation)
        {
            // Evaluation stays null in conversion mode. In classic mode it also stays null when no
            // expression is given, for example a bare "$if", and Emit then outputs neither branch.
            bool? evaluation = null;
            using (ParserOperation operation = new ParserOperation(
                "ConditionalStatement",
                "Evaluate",
                parentOperation))
            {
                IfCommandType ifCommandType = IfCommandType.Unknown;
                Expression expression = null;
                IfOperatorType operatorType = IfOperatorType.Unknown;

                // The condition is lexed from the if command's own text. GetToken returns null at
                // the end, which ends the loop.
                CommandParser parser = new CommandParser(IfCommand.Text);

                // Scriban pieces are collected here. This collection is created in both modes but
                // only filled and used when converting.
                SimpleFragmentCollection converted = new SimpleFragmentCollection(_parser);

                Token token = parser.GetToken();
                while (token != null)
                {
                    // isWhiteSpace doubles as "token consumed": every branch that handles a token
                    // sets it, and anything still unconsumed at the end is a syntax error.
                    bool isWhiteSpace = (token.Type == TokenType.Whitespace || token.Type == TokenType.NewLine);
                    // In HTML definitions, characters such as non-breaking spaces come through as
                    // Undefined and are treated as whitespace.
                    if (token.Type == TokenType.Undefined && _parser.DefinitionIsHtml)
                    {
                        if (token.Value.Length > 0 && string.IsNullOrWhiteSpace(token.Value))
                        {
                            isWhiteSpace = true;
                        }
                    }

                    if (!isWhiteSpace)
                    {
                        // The command keyword must come first; any other non-whitespace token
                        // before it fails with "command type not specified".
                        if (token.Type == TokenType.If)
                        {
                            // A second keyword, as in "$if $if a", fails here.
                            if (ifCommandType != IfCommandType.Unknown)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (command type already specified)", parser, token);
                            }
                            if (_parser.Engine == ParseEngine.ConvertToScriban)
                            {
                                converted.Add("{{if ", false);
                            }
                            ifCommandType = IfCommandType.If;
                            isWhiteSpace = true;
                        }
                        else if (token.Type == TokenType.IfNo)
                        {
                            if (ifCommandType != IfCommandType.Unknown)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (command type already specified)", parser, token);
                            }
                            // Only the opening text differs from the $if case. The rest of the
                            // condition is converted the same way.
                            if (_parser.Engine == ParseEngine.ConvertToScriban)
                            {
                                // $ifno negates the whole converted condition, not just the first
                                // expression.
                                converted.Add("{{if !", false);
                            }
                            ifCommandType = IfCommandType.IfNo;
                            isWhiteSpace = true;
                        }
                        else if (ifCommandType == IfCommandType.Unknown)
                        {
                            throw new ParseException("Unexpected token '" + token.Value + "' (command type not specified)", parser, token);
                        }
                    }

                    if (!isWhiteSpace)
                    {
                        // A bare word is the field name when no expression exists yet, and
                        // otherwise the comparison value after a comparator. $ifno accepts no
                        // comparison value.
                        if (token.Type == TokenType.StringOrField)
                        {
                            // The first bare word starts an expression. For example, in "$if Title
                            // = Manager", "Title" becomes the field and "Manager" later becomes
                            // the comparison value.
                            if (expression == null)
                            {
                                expression = new Expression(_parser, parser, ifCommandType, token.Value);
                            }
                            else
                            {
                                // Two bare words with no comparator between them, as in "$if a b",
                                // fail here.
                                if (expression.Comparator == Expression.ComparatorType.Unknown)
                                {
                                    throw new ParseException("Unexpected token '" + token.Value + "' (comparator not specified)", parser, token);
                                }
                                else if (expression.ComparisonValue != null)
                                {
                                    throw new ParseException("Unexpected token '" + token.Value + "' (comparison value already specified)", parser, token);
                                }
                                else if (ifCommandType == IfCommandType.IfNo)
                                {
                                    // A $ifno condition is only a field name: "$ifno Title" is
                                    // valid, but no value may follow it.
                                    throw new ParseException("Unexpected token '" + token.Value + "' (cannot specify a comparison value for the $ifno command)", parser, token);
                                }
                                else
                                {
                                    expression.ComparisonValue = token.Value;
                                }
                            }
                            isWhiteSpace = true;
                        }
                        else if (token.Type == TokenType.ActiveDirectoryField)
                        {
                            // An Active Directory field token can only start an expression. In any
                            // later position it fails because an expression already exists.
                            if (expression != null)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (field name already specified)", parser, token);
                            }
                            else
                            {
                                expression = new Expression(_parser, parser, ifCommandType, token.Value);
                            }
                            isWhiteSpace = true;
                        }
                        else if (token.Type == TokenType.String)
                        {
                            if (expression == null)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (field name not specified)", parser, token);
                            }
                            else if (expression.Comparator == Expression.ComparatorType.Unknown)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (comparator not specified)", parser, token);
                            }

                            // Unlike the bare-word case, a quoted string does not check for an
                            // existing comparison value or the $ifno form. The quotes are kept in
                            // the value.
                            expression.ComparisonValue = token.Value;
                            isWhiteSpace = true;
                        }
                        else if (token.Type == TokenType.Equals)
                        {
                            // The Equals, NotEquals and Like branches share the same checks. Each
                            // needs a field already read, no earlier comparator, and an $if
                            // keyword.
                            if (expression == null)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (field name not specified)", parser, token);
                            }
                            else if (expression.Comparator != Expression.ComparatorType.Unknown)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (comparator already specified)", parser, token);
                            }
                            else if (ifCommandType == IfCommandType.IfNo)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (cannot specify a comparator for the $ifno command)", parser, token);
                            }
                            else
                            {
                                expression.Comparator = Expression.ComparatorType.Equals;
                            }
                            isWhiteSpace = true;
                        }
                        else if (token.Type == TokenType.NotEquals)
                        {
                            if (expression == null)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (field name not specified)", parser, token);
                            }
                            else if (expression.Comparator != Expression.ComparatorType.Unknown)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (comparator already specified)", parser, token);
                            }
                            else if (ifCommandType == IfCommandType.IfNo)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (cannot specify a comparator for the $ifno command)", parser, token);
                            }
                            else
                            {
                                expression.Comparator = Expression.ComparatorType.NotEquals;
                            }
                            isWhiteSpace = true;
                        }
                        else if (token.Type == TokenType.Like)
                        {
                            if (expression == null)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (field name not specified)", parser, token);
                            }
                            else if (expression.Comparator != Expression.ComparatorType.Unknown)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (comparator already specified)", parser, token);
                            }
                            else if (ifCommandType == IfCommandType.IfNo)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (cannot specify a comparator for the $ifno command)", parser, token);
                            }
                            else
                            {
                                expression.Comparator = Expression.ComparatorType.Like;
                            }
                            isWhiteSpace = true;
                        }
                    }

                    if (!isWhiteSpace)
                    {
                        // On $and/$or, the pending expression is combined using the operator that
                        // preceded it, and the new operator applies to the next expression. So "a
                        // $and b $or c" evaluates left to right as ((a && b) || c), with no
                        // precedence.
                        if (token.Type == TokenType.And)
                        {
                            // An operator with no expression before it fails here. This covers a
                            // leading one, as in "$if $and a", and doubled ones, as in "$if a $and
                            // $or b".
                            if (expression == null)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (expression not specified)", parser, token);
                            }
                            if (_parser.Engine == ParseEngine.ConvertToScriban)
                            {
                                // In conversion mode, the expression is added together with the
                                // operator that came before it. That operator is Unknown for the
                                // first expression.
                                converted.Add(expression, operatorType, operation);
                            }
                            else
                            {
                                // The previous result and operator are passed in, so each call
                                // folds one more expression into the running result.
                                evaluation = expression.Evaluate(evaluation, operatorType, operation);
                            }
                            // The pending expression is cleared so that the next bare word or
                            // field starts a new one.
                            operatorType = IfOperatorType.And;
                            isWhiteSpace = true;
                            expression = null;
                        }
                        else if (token.Type == TokenType.Or)
                        {
                            if (expression == null)
                            {
                                throw new ParseException("Unexpected token '" + token.Value + "' (expression not specified)", parser, token);
                            }
                            if (_parser.Engine == ParseEngine.ConvertToScriban)
                            {
                                converted.Add(expression, operatorType, operation);
                            }
                            else
                            {
                                evaluation = expression.Evaluate(evaluation, operatorType, operation);
                            }
                            operatorType = IfOperatorType.Or;
                            isWhiteSpace = true;
                            expression = null;
                        }
                    }

                    if (!isWhiteSpace)
                    {
                        // An Undefined token that was not accepted as whitespace produces a
                        // generic syntax error with no token position.
                        if (token.Type != TokenType.Undefined)
                        {
                            throw new ParseException("Unexpected token '" + token.Value + "'", parser, token);
                        }
                        else
                        {
                            throw new ParseException("Syntax error", parser);
                        }
                    }

                    token = parser.GetToken();
                }

                // The final expression is combined after the loop. A trailing $and/$or with no
                // expression after it is a syntax error.
                if (expression != null)
                {
                    // The last expression is always combined here. For "$if a = b $or c", the $or
                    // token folds "a = b" with an Unknown operator and then sets the operator to
                    // Or. Token "c" starts a new expression, which is folded here with Or.
                    if (_parser.Engine == ParseEngine.ConvertToScriban)
                    {
                        converted.Add(expression, operatorType, operation);
                    }
                    else
                    {
                        evaluation = expression.Evaluate(evaluation, operatorType, operation);
                    }
                }
                else if (operatorType != IfOperatorType.Unknown)
                {
                    // A trailing operator, as in "$if a $and", leaves the operator set with no
                    // expression and fails here.
                    throw new ParseException("Syntax error", parser);
                }

                // The converted condition replaces the if command's own text when it is emitted.
                if (_parser.Engine == ParseEngine.ConvertToScriban)
                {
                    // The closing tag completes the converted condition before it is stored on the
                    // if command.
                    converted.Add("}}", false);
                    IfCommand.SetConvertedFragments(converted);
                }
            }
            return evaluation;
        }

        internal void AddFragment(IFragment fragment)
        {
            // Nested content follows the same rule: a child statement read after the else lands in
            // the else branch.
            if (ElseCommand == null)
            {
                IfCommand.AddFragment(fragment);
            }
            else
            {
                ElseCommand.AddFragment(fragment);
            }
        }

        /// <summary>
        /// In direct mode, a null evaluation emits neither branch. In conversion mode both branches
        /// and the endif are always emitted, and the Scriban engine chooses between them later.
        /// </summary>
        void IFragment.Emit(ParserOperation parentOperation)
        {
            using (ParserOperation operation = new ParserOperation(
                "ConditionalStatement",
                "Emit",
                parentOperation))
            {
                // The condition is lexed again on every Emit. In conversion mode this call also
                // stores the converted fragments on the if command, so it must run before
                // IfCommand.EmitFragments.
                bool? evaluation = Evaluate(operation);
                if (_parser.Engine == ParseEngine.Classic)
                {
                    if (evaluation.HasValue)
                    {
                        // A false result with no else command emits nothing.
                        if (evaluation.Value)
                        {
                            IfCommand.EmitFragments(operation);
                        }
                        else if (ElseCommand != null)
                        {
                            ElseCommand.EmitFragments(operation);
                        }
                    }
                }
                else if (_parser.Engine == ParseEngine.ConvertToScriban)
                {
                    // Each command's fragments are emitted in order: the if branch, then the else
                    // branch if one exists, then the endif.
                    IfCommand.EmitFragments(operation);
                    ElseCommand?.EmitFragments(operation);
                    // EndIfCommand is set by the stack before emitting, so it is non-null on that
                    // path.
                    EndIfCommand.EmitFragments(operation);
                }
            }
        }
    }
}
