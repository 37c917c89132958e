/*
 * Adds nothing to AttendeeConflict; only its type marks this conflict kind.
 */
namespace Independentsoft.Exchange
{
    public class TooBigGroupAttendeeConflict : AttendeeConflict
    {
        public TooBigGroupAttendeeConflict()
            : base()
        {
        }
    }
}
