/*
 * Adds a Serialise extension to DateTime that hands the value to
 * SerialisationUtilities.SerialiseDateTime.
 */
using System;

namespace Evtalor.Common
{
   public static class DateTimeExtensions
   {
      public static string Serialise(this DateTime value)
      {
         return SerialisationUtilities.SerialiseDateTime(value);
      }
   }
}
