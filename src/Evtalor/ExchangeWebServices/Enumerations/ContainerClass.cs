using Independentsoft.Exchange;


namespace Evtalor.ExchangeWebServices.Enumerations
{
	#region ContainerClass Enumeration

	/// <summary>
	/// Specifies the ContainerClass of a folder.
	/// </summary>
	public enum ContainerClass
	{
		/// <summary>Indicates that folder items all have a ContainerClass of "IPF.Appointment".</summary>
		Appointment,
		/// <summary>The Microsoft Exchange Web Services "ContainerClass.Configuration" class has been deprecated; do not use this class. See <a href="http://msdn.microsoft.com/en-us/magazine/jj650883.aspx">this</a> help topic for more details. (10th September 2015)</summary>
		Configuration,
		/// <summary>Indicates that folder items all have a ContainerClass of "IPF.Contact".</summary>
		Contact,
		/// <summary>Indicates that folder items all have a ContainerClass of "IPF.InfoPathForm".</summary>
		InfoPathForm,
		/// <summary>Indicates that folder items all have a ContainerClass of "IPF.Journal".</summary>
		Journal,
		/// <summary>The Microsoft Exchange Web Services "ContainerClass.Note" class has been deprecated; do not use this class. See <a href="http://msdn.microsoft.com/en-us/magazine/jj650883.aspx">this</a> help topic for more details. (10th September 2015)</summary>
		Note,
		/// <summary>The Microsoft Exchange Web Services "ContainerClass.NoteOutlookHomepage" class has been deprecated; do not use this class. See <a href="http://msdn.microsoft.com/en-us/magazine/jj650883.aspx">this</a> help topic for more details. (10th September 2015)</summary>
		NoteOutlookHomepage,
		/// <summary>The Microsoft Exchange Web Services "ContainerClass.StickyNote" class has been deprecated; do not use this class. See <a href="http://msdn.microsoft.com/en-us/magazine/jj650883.aspx">this</a> help topic for more details. (10th September 2015)</summary>
		StickyNote,
		/// <summary>Indicates that folder items all have a ContainerClass of "IPF.Task".</summary>
		Task,
		/// <summary>Indicates that folder items all have a ContainerClass of anything other than Appointment, Configuration, Contact, InfoPathForm, Journal, Note, NoteOutlookHomePage, StickyNote or Task.</summary>
		Other,
		// Normally this would be at the start of the collection, but we want to track the same order lists from other EWS's as per the interface.
		Unknown
	}
	#endregion
}
