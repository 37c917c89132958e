/*
 * Adds a Serialise extension to bool, forwarding the value and mode (Default when omitted) to
 * SerialisationUtilities.SerialiseBoolean.
 */
namespace Evtalor.Common
{
   public static class BooleanExtensions
   {
      public static string Serialise(this bool value, BooleanSerialisationMode mode = BooleanSerialisationMode.Default)
      {
         return SerialisationUtilities.SerialiseBoolean(value, mode);
      }
   }
}
