/*
 * Adds no members to AttendeeConflict; its type alone marks this conflict kind.
 */
namespace Independentsoft.Exchange
{
    public class UnknownAttendeeConflict : AttendeeConflict
    {
        public UnknownAttendeeConflict()
            : base()
        {
        }
    }
}
