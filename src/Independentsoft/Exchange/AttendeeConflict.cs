namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an abstract AttendeeConflict class. This class is the base class for all attendee conflict types: NumberConflict, PersonalCalendarConflict and UnknownCalendarConflict.
    /// </summary>        
    public abstract class AttendeeConflict
    {
        /// <summary>
        /// Initializes a new instance of the AttendeeConflict class.
        /// </summary>        
        protected AttendeeConflict()
        {
        }
    }
}
