/*
 * Splits the text of a template command into tokens: $if, $ifno, $and and $or, quoted strings,
 * plain and #-prefixed field names, comparators, whitespace and line breaks. Setting InputString
 * runs every pattern once over the whole input and stores the matches per token type. GetToken
 * then consumes tokens from the shared _index. Peek looks ahead from any position and puts _index
 * back before returning. Characters that no pattern covers come back one at a time as Undefined
 * tokens.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    internal class CommandParser
    {
        public enum TokenType
        {
            Undefined,
            If,
            IfNo,
            String,
            StringOrField,
            ActiveDirectoryField,
            Whitespace,
            NewLine,
            Equals,
            NotEquals,
            Like,
            And,
            Or
        }

        private readonly Dictionary<TokenType, string> _tokens;
        private readonly Dictionary<TokenType, MatchCollection> _regExMatchCollection;

        public CommandParser(string inputString)
        {
            _regExMatchCollection = new Dictionary<TokenType, MatchCollection>();
            _tokens = new Dictionary<TokenType, string>();

            // GetToken and Peek take the first pattern, in the dictionary's enumeration order,
            // whose match starts at the current position. Listing IfNo ahead of If lets "$ifno" be
            // read whole rather than as "$if" followed by the field "no".
            _tokens.Add(TokenType.IfNo, "[$][iI][fF][nN][oO]");
            _tokens.Add(TokenType.If, "[$][iI][fF]");
            _tokens.Add(TokenType.And, "[$][aA][nN][dD]");
            _tokens.Add(TokenType.Or, "[$][oO][rR]");
            _tokens.Add(TokenType.String, "\".*?\"");
            _tokens.Add(TokenType.StringOrField, "[a-zA-Z_][a-zA-Z0-9()_]*");
            _tokens.Add(TokenType.ActiveDirectoryField, @"[#][a-zA-Z_][a-zA-Z0-9()_-]*");
            _tokens.Add(TokenType.Whitespace, @"[ \t]+");
            _tokens.Add(TokenType.NewLine, @"[\r\n]+");
            _tokens.Add(TokenType.Equals, "=");
            _tokens.Add(TokenType.NotEquals, "<>");
            _tokens.Add(TokenType.Like, "%");

            // A null or empty input leaves _inputString empty with no matches prepared, so
            // GetToken and Peek return null at once.
            if (!string.IsNullOrEmpty(inputString))
            {
                InputString = inputString;
            }
        }

        private int _index;
        private string _inputString = string.Empty;

        public string InputString
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _inputString; }
            // The setter rebuilds the match tables but leaves _index where it was; ResetParser is
            // what rewinds to the start.
            set
            {
                _inputString = value;
                PrepareRegex();
            }
        }

        private void PrepareRegex()
        {
            _regExMatchCollection.Clear();
            foreach (KeyValuePair<TokenType, string> p in _tokens)
            {
                TokenType type = p.Key;
                string pattern = p.Value;
                MatchCollection matches = Regex.Matches(_inputString, pattern);
                _regExMatchCollection.Add(type, matches);
            }
        }

        #region Public Methods

        public void ResetParser()
        {
            _index = 0;
            _inputString = string.Empty;
            _regExMatchCollection.Clear();
        }

        public Token GetToken()
        {
            if (_index >= _inputString.Length)
            {
                return null;
            }

            // GetToken uses the matches precomputed from the start of the input. For $if Title =
            // "CEO" it yields If at 0, Whitespace at 3, StringOrField at 4, Whitespace at 9,
            // Equals at 10, Whitespace at 11 and String at 12.
            foreach (KeyValuePair<TokenType, MatchCollection> tokenMatchesPair in _regExMatchCollection)
            {
                TokenType type = tokenMatchesPair.Key;
                MatchCollection matches = tokenMatchesPair.Value;

                foreach (Match match in matches)
                {
                    if (match.Index == _index)
                    {
                        _index += match.Length;
                        return new Token(type, match.Value, match.Index);
                    }
                    // Matches come in ascending position order, so once one lies beyond _index, no
                    // later match of this type can start there.
                    if (match.Index > _index)
                    {
                        break;
                    }
                }
            }

            // When no pattern starts here, the single character is returned as Undefined and the
            // position advances by one, so the parser always moves on.
            int index = _index;
            string strToken = Convert.ToString(_inputString[index]);
            _index++;

            return new Token(TokenType.Undefined, strToken, index);
        }

        public PeekToken Peek()
        {
            return Peek(_index);
        }

        public PeekToken Peek(PeekToken peekToken)
        {
            if (peekToken == null)
            {
                throw new ArgumentNullException("peekToken");
            }

            return Peek(peekToken.Index);
        }

        #endregion

        #region Private Methods

        private PeekToken Peek(int index)
        {
            if (index >= _inputString.Length)
            {
                return null;
            }

            // Peeking must not consume input. _index is borrowed for the scan and restored on
            // every return path, and each pattern is matched afresh from the requested position.
            int currentIndex = _index;
            _index = index;

            foreach (KeyValuePair<TokenType, string> p in _tokens)
            {
                Regex reg = new Regex(p.Value);
                Match match = reg.Match(_inputString, _index);
                if (match.Success && match.Index == _index)
                {
                    _index += match.Length;
                    PeekToken pt = new PeekToken(_index, new Token(p.Key, match.Value, match.Index));
                    _index = currentIndex;
                
                    return pt;
                }
            }

            // When nothing matches, the token has a null value and index -1, and Index moves one
            // character on so that a chained Peek skips past it.
            PeekToken pt2 = new PeekToken(_index + 1, new Token(TokenType.Undefined, null, -1));
            _index = currentIndex;
            return pt2;
        }
        #endregion
    }

    internal class Token
    {
        internal Token(CommandParser.TokenType type, string value, int index)
        {
            Type = type;
            Value = value;
            Index = index;
        }

        public CommandParser.TokenType Type { get; }

        public string Value { get; }

        public int Index { get; }
    }

    /// <summary>
    /// This is the result of a look-ahead. Index is the position just after the peeked token, so
    /// passing the PeekToken back to Peek(PeekToken) reads the token that follows.
    /// </summary>
    internal class PeekToken
    {
        public PeekToken(int index, Token token)
        {
            Index = index;
            Token = token;
        }

        internal int Index { get; private set; }

        public Token Token { get; private set; }
    }
}
