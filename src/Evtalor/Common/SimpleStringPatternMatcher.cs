using System;
using System.Collections.Generic;

namespace Evtalor.Common;

/// <summary>
/// Class to help with matching patterns of strings.
/// It's a simple version of a Regex that isn't regex.
/// </summary>
// ReSharper disable once UnusedType.Global
public class SimpleStringPatternMatcher
{
    public SimpleStringPatternMatcher( ReadOnlySpan<char> input, StringComparison comparison )
    {
        _input = input.ToString();
        _comparison = comparison;
    }

    /// <summary>
    /// Ensures the sting starts with the specified value.
    /// </summary>
    /// <returns>
    /// Instance on which the method was called, mutated.
    /// </returns>
    // ReSharper disable once UnusedMethodReturnValue.Global
    public SimpleStringPatternMatcher StartsWith( string value )
    {
        if ( value == null || value.Length == 0 )
        {
            _hasFaulted = true;
        }
        else if ( !_hasFaulted )
        {
            bool okay = false;
            if ( !_haveCalledStartsWith && !_haveCalledFind )
            {
                _haveCalledStartsWith = true;
                okay                  = _input.StartsWith( value, _comparison );
                if ( okay )
                {
                    _startsWith = value;
                    _index      = value.Length;
                }
            }

            if ( !okay )
            {
                _hasFaulted = true;
            }
        }

        return this;
    }

    /// <summary>
    /// Ensured the string contains the specified value.
    /// </summary>
    /// <returns>
    /// Instance on which the method was called, mutated.
    /// </returns>
    public SimpleStringPatternMatcher Find( string value, bool isOptional = false )
    {
        if ( value == null || value.Length == 0 )
        {
            _hasFaulted = true;
        }
        else if ( !_hasFaulted )
        {
            bool okay = false;

            if ( !_haveCalledStartsWith && !_haveCalledFind )
            {
                _haveCalledFind = true;
                int index = _input.IndexOf( value, _comparison );
                if ( index != -1 )
                {
                    _index = index + value.Length;
                    _found = _found.CreateIfNullAndAdd( value );
                    okay   = true;
                }
            }

            if ( !okay && !isOptional )
            {
                _hasFaulted = true;
            }
        }

        return this;
    }

    /// <summary>
    /// Ensures the string, starting after the end of the previous found item, contains the specified value.
    /// </summary>
    /// <returns>
    /// Instance on which the method was called, mutated.
    /// </returns>
    public SimpleStringPatternMatcher ThenFind( string  value,
                                                bool    isOptional = false,
                                                bool    ensureTextBefore = false,
                                                string? onlyIfFound = null )
    {
        if ( value == null || value.Length == 0 )
        {
            _hasFaulted = true;
        }
        else if ( !_hasFaulted )
        {
            bool okay = false;

            // If the caller specified that we should only run the pattern if *ANOTHER* pattern string is found the call
            // exactly that, another pattern string.

            if ( onlyIfFound != null )
            {
                bool previouslyFound = false;
                if ( _found != null )
                {
                    for ( int i = 0; i < _found.Count && !previouslyFound; i++ )
                    {
                        string found = _found[i];
                        previouslyFound = found.Equals( onlyIfFound, _comparison );
                    }
                }

                if ( !previouslyFound )
                {
                    okay = true;
                }
            }

            // Assumes that the call is always fluent, i.e. the first call is always StartsWith or Find to set _index to a value

            if ( !okay && _index != -1 )
            {
                int index = _input.IndexOf( value, _index, _comparison );
                okay = index != -1;

                if ( okay && ensureTextBefore )
                {
                    int length = index - _index;
                    okay = _input.HasTextInRange( _index, length );
                }

                if ( okay )
                {
                    _index  = index + value.Length;
                    _found  = _found.CreateIfNullAndAdd( value );
                }
            }

            if ( !okay && !isOptional )
            {
                _hasFaulted = true;
            }
        }

        return this;
    }

    /// <summary>
    /// Ensures the string ends with the specified value.
    /// </summary>
    /// <returns>
    /// Instance on which the method was called, mutated.
    /// </returns>
    public SimpleStringPatternMatcher EndsWith( string value, bool ensureTextBefore = false )
    {
        if ( value == null || value.Length == 0 )
        {
            _hasFaulted = true;
        }
        else if ( !_hasFaulted )
        {
            // We can call EndsWith() after Find() only when Find() has located everything up to the end of the string
            bool okay = true;
            if ( _index != -1 )
            {
                okay = _index + value.Length <= _input.Length;
            }
            else
            {
                okay = value.Length <= _input.Length;
            }

            if ( okay )
            {
                okay = _input.EndsWith( value, _comparison );
            }

            if ( okay && ensureTextBefore )
            {
                int startAt = _index != -1 ? _index : 0;
                int length = _input.Length - value.Length - startAt;
                okay = _input.HasTextInRange( startAt, length );
            }

            if ( okay )
            {
                _haveCalledEndsWith = true;
                _index              = _input.Length;
            }
            else
            {
                _hasFaulted = true;
            }
        }

        return this;
    }

    /// <summary>
    /// Ensures the string contains an email address within angle-brackets, i.e. eg &lt;address@domain.com&gt;
    /// </summary>
    /// <returns>
    /// Instance on which the method was called, mutated.
    /// </returns>
    // ReSharper disable once UnusedMethodReturnValue.Global
    public SimpleStringPatternMatcher ThenFindEmailAddress()
    {
        return this
            .ThenFind( "<" )
            .ThenFind( "@", ensureTextBefore: true )
            .ThenFind( ".", ensureTextBefore: true )
            .ThenFind( ">", ensureTextBefore: true );
    }

    /// <summary>
    /// Gets a value indicating whether all the expected criteria were met.
    /// </summary>
    public bool Result
    {
        get
        {
            if ( !_hasFaulted )
            {
                return _haveCalledStartsWith || _haveCalledFind || _haveCalledEndsWith;
            }

            return false;
        }
    }

    private readonly string         _input;
    private readonly StringComparison _comparison;
    private          int            _index            = -1;
    private          bool           _hasFaulted       = false;
    private          bool           _haveCalledStartsWith = false;
    private          string?        _startsWith       = null;
    private          bool           _haveCalledFind       = false;
    private          List<string>?  _found = null;
    private          bool           _haveCalledEndsWith = false;
}
