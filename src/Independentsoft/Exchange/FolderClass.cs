namespace Independentsoft.Exchange
{
    /// <summary>
    /// Provides predefined values for Folder class type.
    /// </summary>
    public class FolderClass
    {
        /// <summary>
        /// The private constructor stops instances from being created; only the static values are
        /// meant to be used.
        /// </summary>
        private FolderClass()
        {

        }

        /// <summary>
        /// Folder class type = IPF.
        /// </summary>
        public static readonly string Folder = "IPF";

        /// <summary>
        /// Folder class type = IPF.Appointment.
        /// </summary>
        public static readonly string CalendarFolder = "IPF.Appointment";

        /// <summary>
        /// Folder class type = IPF.Contact.
        /// </summary>
        public static readonly string ContactFolder = "IPF.Contact";

        /// <summary>
        /// Folder class type = IPF.Journal.
        /// </summary>
        public static readonly string JournalFolder = "IPF.Journal";

        /// <summary>
        /// Folder class type = IPF.Note.
        /// </summary>
        public static readonly string MailFolder = "IPF.Note";

        /// <summary>
        /// Folder class type = IPF.StickyNote.
        /// </summary>
        public static readonly string NoteFolder = "IPF.StickyNote";

        /// <summary>
        /// Folder class type = IPF.Task.
        /// </summary>
        public static readonly string TaskFolder = "IPF.Task";
    }
}
