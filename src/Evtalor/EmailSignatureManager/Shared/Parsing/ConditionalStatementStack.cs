/*
 * Tracks nested conditional blocks while a template is processed: HandleCommand receives the text
 * of each command and HandleFragment each piece of plain text. An If opens a ConditionalStatement
 * under the current top, an Else attaches to the top, and an EndIf closes it. Plain text goes
 * straight to the TemplateParser when no block is open and into the innermost open statement
 * otherwise. A conditional block reaches the parser's output only when its outermost EndIf empties
 * the stack.
 */
using System.Collections.Generic;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    internal class ConditionalStatementStack : Stack<ConditionalStatement>
    {
        private readonly TemplateParser _parser;

        internal ConditionalStatementStack(TemplateParser parser)
        {
            Guard.NotNull("parser", parser);
            _parser = parser;
        }

        internal bool HandleCommand(string commandText, ParserOperation parentOperation)
        {
            bool handled = false;
            using (ParserOperation operation = new ParserOperation(
                "ConditionalStatementStack",
                "HandleCommand",
                parentOperation))
            {
                // This returns false only when GetCommand yields null or a type other than If,
                // Else and EndIf, leaving the text for the caller.
                Command command = Command.GetCommand(_parser, commandText);
                if (command != null)
                {
                    if (command.Type == Command.CommandType.If)
                    {
                        // The current top, or null at the outermost level, becomes the parent,
                        // which is how nesting is recorded.
                        ConditionalStatement parent = PeekIfNotEmpty();
                        ConditionalStatement cs = new ConditionalStatement(_parser, command, parent);

                        Push(cs);
                        handled = true;
                    }
                    else if (command.Type == Command.CommandType.Else)
                    {
                        // An Else with no open If is dropped, but it is still reported as handled,
                        // as is a stray EndIf.
                        ConditionalStatement cs = PeekIfNotEmpty();
                        if (cs != null)
                        {
                            cs.ElseCommand = command;
                        }
                        handled = true;
                    }
                    else if (command.Type == Command.CommandType.EndIf)
                    {
                        ConditionalStatement cs = PopIfNotEmpty();
                        if (cs != null)
                        {
                            cs.EndIfCommand = command;
                            // Only closing the outermost statement emits anything; a nested
                            // statement popped here is not emitted by this method.
                            if (IsEmpty)
                            {
                                IFragment fragment = cs;
                                if (fragment != null)
                                {
                                    // With RecordParseExceptions set, an error while emitting goes
                                    // to NotifyException and processing continues; otherwise it
                                    // propagates out of HandleCommand.
                                    try
                                    {
                                        fragment.Emit(operation);
                                    }
                                    catch (ParseException ex) when (_parser.RecordParseExceptions)
                                    {
                                        _parser.NotifyException(ex);
                                    }
                                }
                            }
                        }
                        handled = true;
                    }
                }
            }
            return handled;
        }

        internal void HandleFragment(string fragment)
        {
            if (IsEmpty)
            {
                // We're not inside of an if, so append directly on to converted through _parser
                _parser.Emit(fragment, false);
            }
            else
            {
                // We're inside of an if statement, so pass the fragment into the ConditionalStatement (to the top of the stack)
                ConditionalStatement cs = Peek();
                // The innermost open statement holds the fragment instead of emitting it now. Text
                // inside an If that never gets its EndIf is therefore not emitted by this class.
                SimpleFragment sf = new SimpleFragment(_parser, fragment);
                cs.AddFragment(sf);
            }
        }

        private ConditionalStatement PeekIfNotEmpty()
        {
            if (!IsEmpty)
            {
                return Peek();
            }
            else
            {
                return null;
            }
        }

        private ConditionalStatement PopIfNotEmpty()
        {
            if (!IsEmpty)
            {
                return Pop();
            }
            else
            {
                return null;
            }
        }

        public bool IsEmpty
        {
            get { return (Count == 0); }
        }
    }
}
