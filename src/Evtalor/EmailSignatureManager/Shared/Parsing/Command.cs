/*
 * Represents one conditional command found in a template: "$if..." opens a block, "$else" switches
 * branch and a lone "$" closes the block. GetCommand classifies the command text and returns null
 * when it matches none of these. If and Else commands collect the fragments that follow them
 * through AddFragment; EndIf collects none. Under the ConvertToScriban engine, the constructor
 * pre-sets replacement output for Else and EndIf, and SetConvertedFragments can replace it.
 * EmitFragments writes the converted fragments first and then the collected ones.
 */
using System;
using System.Collections.Generic;

using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    internal class Command
    {
        internal enum CommandType
        {
            Unknown,
            If,
            Else,
            EndIf
        }

        private readonly TemplateParser _parser;
        /// <summary>
        /// Created only for If and Else. For EndIf it stays null, and AddFragment then ignores
        /// fragments through the null-conditional call.
        /// </summary>
        private readonly List<IFragment> _fragments;
        /// <summary>
        /// Replacement output is set only under ConvertToScriban. Otherwise it stays null, and
        /// EmitFragments skips it.
        /// </summary>
        private IEnumerable<IFragment> _converted;

        internal Command(TemplateParser parser, string commandText, CommandType type)
        {
            Guard.NotNull("parser", parser);
            Guard.NotNullEmptyOrWhitespace("commandText", commandText);

            _parser = parser;

            Text = commandText;
            Type = type;

            if (type == CommandType.If || type == CommandType.Else)
            {
                _fragments = new List<IFragment>();
            }

            // For an If the collection is left empty here, so any converted text for it comes from
            // a later SetConvertedFragments call.
            if (parser.Engine == ParseEngine.ConvertToScriban)
            {
                SimpleFragmentCollection tagFragmentCollection = new SimpleFragmentCollection(parser);

                if (type == CommandType.Else)
                {
                    // $else -> {{else}}
                    tagFragmentCollection.Add("{{else}}", false);
                }
                else if (type == CommandType.EndIf)
                {
                    // $ -> {{end}}
                    tagFragmentCollection.Add("{{end}}", false);
                }

                SetConvertedFragments(tagFragmentCollection);
            }
        }

        public string Text { get; }

        public CommandType Type { get; }

        internal void AddFragment(IFragment fragment)
        {
            _fragments?.Add(fragment);
        }

        /// <summary>
        /// Replaces, rather than appends to, any earlier converted fragments. Under other engines
        /// the call has no effect, so nothing converted is ever emitted.
        /// </summary>
        internal void SetConvertedFragments(IEnumerable<IFragment> fragments)
        {
            if (_parser.Engine == ParseEngine.ConvertToScriban)
            {
                _converted = fragments;
            }
        }

        /// <summary>
        /// All emission runs under a child ParserOperation that is disposed at the end. Converted
        /// fragments precede the collected ones.
        /// </summary>
        internal void EmitFragments(ParserOperation parentOperation)
        {
            using (ParserOperation op = new ParserOperation("Command", "EmitFragments", parentOperation))
            {
                if (_converted != null)
                {
                    foreach (IFragment fragment in _converted)
                    {
                        fragment.Emit(op);
                    }
                }

                if (_fragments != null)
                {
                    foreach (IFragment fragment in _fragments)
                    {
                        fragment.Emit(op);
                    }
                }
            }
        }

        /// <summary>
        /// Matching examples: "$IF Title" gives If, because the prefix match ignores case. "$Else"
        /// gives Else. "$" gives EndIf. "$else " with a trailing space, or "$x", gives null.
        /// </summary>
        internal static Command GetCommand(TemplateParser parser, string commandText)
        {
            Command cmd = null;

            if (!string.IsNullOrWhiteSpace(commandText))
            {
                if (commandText.StartsWith("$if", StringComparison.OrdinalIgnoreCase))
                {
                    cmd = new Command(parser, commandText, CommandType.If);
                }
                else if (commandText.Equals("$else", StringComparison.OrdinalIgnoreCase))
                {
                    cmd = new Command(parser, commandText, CommandType.Else);
                }
                else if (commandText.Equals("$"))
                {
                    cmd = new Command(parser, commandText, CommandType.EndIf);
                }
            }

            return cmd;
        }
    }
}
