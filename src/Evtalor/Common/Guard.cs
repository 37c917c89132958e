/*
 * Argument checks that throw at once when a condition fails and do nothing otherwise. Most throw
 * ArgumentException or ArgumentNullException carrying the argument name and the caller's message.
 * A null or whitespace message falls back to a default through OrIfNullOrWhiteSpace. The two
 * NotNull overloads without an argument name throw NullReferenceException instead, and NotDisposed
 * throws ObjectDisposedException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace Evtalor.Common
{
  public static class Guard
  {
    /// <summary>
    /// The [NotNull] attribute tells nullable analysis that value is non-null after a normal
    /// return.
    /// </summary>
    public static void NotNull(string argumentName, [NotNull] object value, string message = null)
    {
      if (value == null)
      {
        message = message.OrIfNullOrWhiteSpace("Parameter cannot be null.");
        throw new ArgumentNullException(argumentName, message);
      }
    }

    /// <summary>
    /// Throws NullReferenceException, not ArgumentNullException, and carries no argument name.
    /// </summary>
    public static void NotNull([NotNull] object value)
    {
      if (value == null)
      {
        throw new NullReferenceException();
      }
    }

    public static void NotNullWithCustomMessage([NotNull] object value, string message)
    {
      if (value == null)
      {
        throw new NullReferenceException(message);
      }
    }

    public static void NotNullOrEmpty(string argumentName, [NotNull] string value, string message = null)
    {
      // Null is reported with the default null message; the custom message applies only to the
      // empty case.
      NotNull(argumentName, value);

      // Whitespace passes here; only a zero-length string fails.
      if (value.Length == 0)
      {
        message = message.OrIfNullOrWhiteSpace("Parameter cannot be empty.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void NotNullEmptyOrWhitespace(string argumentName, [NotNull] string value, string message = null)
    {
      NotNull(argumentName, value, message);

      // A string of only whitespace, e.g. "  ", fails after the null check.
      if (value.IsNullOrWhiteSpace())
      {
        message = message.OrIfNullOrWhiteSpace("Parameter cannot be empty or whitespace.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void EnumDefined<TEnumType>(string argumentName, TEnumType value, string message = null) where TEnumType : Enum
    {
      // Enum.IsDefined accepts only named values, so a combination of flags without a name of its
      // own fails.
      if (!Enum.IsDefined(typeof(TEnumType), value))
      {
        message = message.OrIfNullOrWhiteSpace($"Parameter must be enum of type {typeof(TEnumType).Name}; actual value was {value}.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void EnumIs<TEnumType>(string argumentName, TEnumType value, TEnumType expected, string message = null) where TEnumType : Enum
    {
      // Equals boxes both values and compares them by value, so two enum values with the same
      // underlying number are equal.
      if (!Equals(value, expected))
      {
        message = message.OrIfNullOrWhiteSpace($"Parameter must be {expected}; actual value was {value}.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void EnumIsNot<TEnumType>(string argumentName, TEnumType value, TEnumType prohibited, string message = null) where TEnumType : Enum
    {
      if (Equals(value, prohibited))
      {
        message = message.OrIfNullOrWhiteSpace($"Parameter must not be {prohibited}; actual value was {value}.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void GreaterThanOrEqual<TValueType>(string argumentName, TValueType value, TValueType referenceValue, string message = null) where TValueType : IComparable
    {
      // Ordering comes from CompareTo on the value's type; GreaterThanOrEqual("count", 0, 1)
      // throws because 0.CompareTo(1) is negative.
      if (value.CompareTo(referenceValue) < 0)
      {
        message = message.OrIfNullOrWhiteSpace($"Parameter must be greater than or equal to {referenceValue}; actual value was {value}.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void GreaterThan<TValueType>(string argumentName, TValueType value, TValueType referenceValue, string message = null) where TValueType : IComparable
    {
      // Equal values fail here, unlike in GreaterThanOrEqual.
      if (value.CompareTo(referenceValue) <= 0)
      {
        message = message.OrIfNullOrWhiteSpace($"Parameter must be greater than {referenceValue}; actual value was {value}.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void LessThanOrEqual<TValueType>(string argumentName, TValueType value, TValueType referenceValue, string message = null) where TValueType : IComparable
    {
      // LessThanOrEqual("size", 6, 5) throws because 6.CompareTo(5) is positive; 5 against 5
      // passes.
      if (value.CompareTo(referenceValue) > 0)
      {
        message = message.OrIfNullOrWhiteSpace($"Parameter must be less than or equal to {referenceValue}; actual value was {value}.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void LessThan<TValueType>(string argumentName, TValueType value, TValueType referenceValue, string message = null) where TValueType : IComparable
    {
      // LessThan("size", 5, 5) throws because CompareTo returns zero for equal values.
      if (value.CompareTo(referenceValue) >= 0)
      {
        message = message.OrIfNullOrWhiteSpace($"Parameter must be less than {referenceValue}; actual value was {value}.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void IsEqual<TObjectType>(string argumentName, TObjectType value, TObjectType reference, string message = null)
    {
      // Uses object.Equals, so two nulls are equal and a null against a non-null value is not.
      if (!Equals(value, reference))
      {
        message = message.OrIfNullOrWhiteSpace("The parameter must be equal to the supplied reference.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void IsTrue(string argumentName, bool value, string message = null)
    {
      // Only the value is tested; the argument name is used only to label the exception.
      if (!value)
      {
        message = message.OrIfNullOrWhiteSpace("The parameter must be true.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void IsFalse(string argumentName, bool value, string message = null)
    {
      if (value)
      {
        message = message.OrIfNullOrWhiteSpace("The parameter must be false.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void NotEmpty<TObjectype>(string argumentName, System.Collections.Generic.IEnumerable<TObjectype> sequence, string message = null)
    {
      // Any() stops at the first element, so a long sequence is not enumerated in full.
      if (!sequence.Any())
      {
        message = message.OrIfNullOrWhiteSpace("Parameter must contain at least one element.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void NotEmpty(string argumentName, System.Collections.IEnumerable sequence, string message = null)
    {
      var isEmpty = true;

      // Collections are checked through Count without enumerating; other sequences are probed for
      // one element, and a null sequence counts as empty and throws.
      if (sequence is System.Collections.ICollection nonEnumerated)
      {
        isEmpty = nonEnumerated.Count == 0;
      }
      else if (sequence != null)
      {
        foreach (var _ in sequence)
        {
          isEmpty = false;
          break;
        }
      }

      if (isEmpty)
      {
        message = message.OrIfNullOrWhiteSpace("Parameter must contain at least one element.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void MustHaveLengthLessThanOrEqualTo<TObjectype>(string argumentName, System.Collections.Generic.IEnumerable<TObjectype> sequence, int maxLength, string message = null)
    {
      // A null sequence passes; with maxLength 2, a sequence of three items throws. Count()
      // enumerates the whole sequence when it is not a collection.
      if (sequence != null && sequence.Count() > maxLength)
      {
        message = message.OrIfNullOrWhiteSpace($"Parameter must contain no more than {maxLength} element(s).");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void MustImplementInterface(string argumentName, Type type, Type requiredInterface, string message = null)
    {
      if (!type.ImplementsInterface(requiredInterface))
      {
        message = message.OrIfNullOrWhiteSpace($"Type {type.FullName} must implement interface {requiredInterface.FullName}");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void MustDeriveFromType(string argumentName, Type type, Type requiredBase, string message = null)
    {
      // IsSubclassOf is false when type is requiredBase itself, so the base type fails this check,
      // and interfaces are not considered.
      if (!type.IsSubclassOf(requiredBase))
      {
        message = message.OrIfNullOrWhiteSpace($"Type {type.FullName} must derive from base class {requiredBase.FullName}");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void NotDisposed(IDisposableWithState obj, string typeName = null, string message = null)
    {
      if (obj.IsDisposed)
      {
        // The runtime type's full name is computed only when the caller gives no type name.
        typeName = typeName.OrIfNullOrWhiteSpace(() => obj.GetType().FullName);
        message = message.OrIfNullOrWhiteSpace("Cannot access a disposed object.");
        throw new ObjectDisposedException(typeName, message);
      }
    }

    public static void EnsureExists(string argumentName, System.IO.FileInfo info, bool refresh = true)
    {
      // A null info throws ArgumentNullException before EnsureExists is called on it.
      Guard.NotNull(argumentName, info);
      info.EnsureExists(refresh);
    }

    public static void EnsureExists(string argumentName, System.IO.DirectoryInfo info, bool refresh = true)
    {
      Guard.NotNull(argumentName, info);
      info.EnsureExists(refresh);
    }

    public static void NotZero(string argumentName, IntPtr ptr, string message = null)
    {
      // IntPtr.Zero is the only rejected value; any other pointer passes unchecked.
      if (ptr == IntPtr.Zero)
      {
        message = message.OrIfNullOrWhiteSpace("The pointer is zero.");
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void IsZero(string argumentName, IntPtr ptr, string message = null)
    {
      // The reverse of NotZero: any non-zero pointer throws.
      if (ptr != IntPtr.Zero)
      {
        message = message.OrIfNullOrWhiteSpace("The pointer must be zero.");
        throw new ArgumentException(message, argumentName);
      }
    }
  }
}
