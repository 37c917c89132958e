/*
 * Reads a service status back from XML by loading the current element into an XmlDocument and
 * picking out each child by name. Times are read as UTC with DateTime.MinValue as the fallback,
 * enum values fall back to Unknown, and the numbers and machine name are set only when they are
 * present and parse.
 */
using System;
using System.Xml;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
	public partial class ServiceStatus
	{
		/// <summary>
		/// Reads the status element at (or after) the reader's position, as written by Serialise; elements that are not
		/// there keep the constructor's defaults.
		/// </summary>
		internal static ServiceStatus Deserialise(XmlReader reader, bool isForService)
		{
			// MoveToContent skips white space, comments and the declaration, so ReadSubtree starts
			// on the status element itself.
			reader.MoveToContent();
			var document = new XmlDocument();
			document.Load(reader.ReadSubtree());
			XmlElement root = document.DocumentElement;

			string Text(string name) => root[name]?.InnerText;
			// Every time element goes through this one helper, so a missing time becomes
			// DateTime.MinValue with kind Utc.
			DateTime When(string name) => Text(name).DeserialiseToDateTime(DateTimeKind.Utc, DateTime.MinValue);

			// The constructor's defaults stay in place for any number or machine name that is
			// skipped below.
			var status = new ServiceStatus(isForService);
			status.LastStartedUtc = When(Constants.XML_ELEMENT_NAME_LAST_STARTED_UTC);
			status.LastStoppedUtc = When(Constants.XML_ELEMENT_NAME_LAST_STOPPED_UTC);
			status.LastCycleStartedUtc = When(Constants.XML_ELEMENT_NAME_LAST_CYCLE_STARTED_UTC);
			status.LastCycleCompletedUtc = When(Constants.XML_ELEMENT_NAME_LAST_CYCLE_COMPLETED_UTC);
			status.LastCycleResult = Text(Constants.XML_ELEMENT_NAME_LAST_CYCLE_RESULT).DeserialiseCaseInsensitive(TemplatesWorkResult.Unknown);
			status.State = Text(Constants.XML_ELEMENT_NAME_STATE).DeserialiseCaseInsensitive(ServiceState.Unknown);
			status.LastStateChangeUtc = When(Constants.XML_ELEMENT_NAME_LAST_STATE_CHANGE_UTC);
			// Each TryParse keeps the default when the text is missing or not a number. A negative
			// value, or one above uint.MaxValue, fails the uint parses.
			if (int.TryParse(Text(Constants.XML_ELEMENT_NAME_PERCENT_COMPLETED), out int percent)) status.PercentCompleted = percent;
			if (uint.TryParse(Text(Constants.XML_ELEMENT_NAME_CYCLE_NUMBER), out uint cycle)) status.CycleNumber = cycle;
			if (uint.TryParse(Text(Constants.XML_ELEMENT_NAME_LAST_COMPLETED_CYCLE_NUMBER), out uint completed)) status.LastCompletedCycleNumber = completed;
			status.LastSuccessCycleStartedUtc = When(Constants.XML_ELEMENT_NAME_LAST_SUCCESS_CYCLE_STARTED_UTC);
			status.LastSuccessCycleCompletedUtc = When(Constants.XML_ELEMENT_NAME_LAST_SUCCESS_CYCLE_COMPLETED_UTC);
			string machineName = Text(Constants.XML_ELEMENT_NAME_MACHINE_NAME);
			// An empty or missing MachineName element does not overwrite the default.
			if (!string.IsNullOrEmpty(machineName)) status.MachineName = machineName;

			return status;
		}
	}
}
