/*
 * Keeps a Windows-service status record: start and stop times, the current state and percentage,
 * cycle counters, and the timings and result of the last cycle and last successful cycle. The
 * service drives it by calling Started, CycleStarted, SetState or SetPercentCompleted,
 * CycleCompleted and Stopped. Each change goes through SetState or SetPercentCompleted into Save.
 * Save writes the record as XML to the default data-folder file and then raises Saved. Instances
 * created with isForService false, such as those from Build, never touch the file, so they can be
 * used as read-only copies or placeholders.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Evtalor.Common;
using Evtalor.Common.Signatures;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
	public partial class ServiceStatus
	{
		public DateTime LastStartedUtc
		{
			get;
			private set;
		}

		public DateTime LastStoppedUtc
		{
			get;
			private set;
		}

		public DateTime LastCycleStartedUtc
		{
			get;
			private set;
		}

		public DateTime LastCycleCompletedUtc
		{
			get;
			private set;
		}

		public TemplatesWorkResult LastCycleResult
		{
			get;
			private set;
		}

		public ServiceState State
		{
			get;
			private set;
		}

		public DateTime LastStateChangeUtc
		{
			get;
			private set;
		}

		public int PercentCompleted
		{
			get;
			private set;
		}

		public uint CycleNumber
		{
			get;
			private set;
		}

		public uint LastCompletedCycleNumber
		{
			get;
			private set;
		}

		public DateTime LastSuccessCycleStartedUtc
		{
			get;
			private set;
		}

		public DateTime LastSuccessCycleCompletedUtc
		{
			get;
			private set;
		}

		/// <summary>
		/// Fixed at construction and carried over by Clone, so a clone of the service's instance
		/// keeps saving to the file.
		/// </summary>
		private bool IsForService
		{
			get;
		}

		private bool SuppressSaving
		{
			// Saving is skipped for every instance not created for the service.
			get { return !IsForService; }
		}

		public string MachineName
		{
			get;
			private set;
		}

		public bool IsRunning
		{
			// Any state other than Stopped or Unknown counts as running, including Idle.
			get { return State != ServiceState.Stopped && State != ServiceState.Unknown; }
		}

		public bool IsBusy
		{
			// Busy means running and in a working state, so Idle is running but not busy.
			get { return IsRunning && State != ServiceState.Idle; }
		}

		private ServiceStatus(bool isForService)
		{
			LastStartedUtc = DateTime.MinValue;
			LastStoppedUtc = DateTime.MinValue;
			LastCycleStartedUtc = DateTime.MinValue;
			LastCycleStartedUtc = DateTime.MinValue;
			LastCycleResult = TemplatesWorkResult.Unknown;
			State = ServiceState.Unknown;
			// -1 means no percentage is known, and Serialise leaves the element out while it holds
			// this value.
			PercentCompleted = -1;
			CycleNumber = 0;
			LastCompletedCycleNumber = 0;
			// Only the service instance records a machine name. If the lookup throws, the
			// exception is logged and the framework's machine name is used, so construction never
			// fails on this step.
			if (isForService)
			{
				IsForService = true;
				try
				{
					MachineName = SignUtilities.GetCurrentComputerName();
				}
				catch (Exception e)
				{
					ApplicationLog.WriteFrameworkException(e);
					MachineName = Environment.MachineName;
				}
			}
			else
			{
				IsForService = false;
				MachineName = null;
			}
		}

		private ServiceStatus(ServiceState state, bool isForService)
			: this(isForService)
		{
			State = state;
		}

		public static FileInfo GetDefaultFile()
		{
			return WorkingFolder.StandardDataFolder.GetFile("Evtalor.EmailSignatureManager.ServiceStatus.xml");
		}

		public bool Started()
		{
			LastStartedUtc = DateTime.UtcNow;
			// Moving to Idle also writes the file through SetState.
			return SetState(ServiceState.Idle);
		}

		public bool Stopped()
		{
			LastStoppedUtc = DateTime.UtcNow;
			return SetState(ServiceState.Stopped);
		}

		public bool CycleStarted()
		{
			// The percentage is reset without saving, because the SetState call below saves once
			// for the whole change.
			SetPercentCompleted(-1, false);
			LastCycleStartedUtc = DateTime.UtcNow;
			// Counts from 1 for the first cycle. CycleCompleted copies this value, so both
			// counters match between cycles.
			CycleNumber++;
			return SetState(ServiceState.ScanningActiveDirectory);
		}

		public bool CycleCompleted(TemplatesWorkResult result)
		{
			LastCycleCompletedUtc = DateTime.UtcNow;
			LastCycleResult = result;
			LastCompletedCycleNumber = CycleNumber;
			if (result == TemplatesWorkResult.Success)
			{
				// Only a Success result moves the last-success timings, so they keep the last good
				// cycle through later failures.
				LastSuccessCycleStartedUtc = LastCycleStartedUtc;
				LastSuccessCycleCompletedUtc = LastCycleCompletedUtc;
			}
			return SetState(ServiceState.Idle);
		}

		public bool SetState(ServiceState state, int? percentCompleted = (int?)null)
		{
			// Unknown is a reset: the change time becomes MinValue, the percentage becomes -1,
			// nothing is saved and the method returns false.
			if (state == ServiceState.Unknown)
			{
				State = ServiceState.Unknown;
				LastStateChangeUtc = DateTime.MinValue;
				SetPercentCompleted(-1, false);
				return false;
			}
			// The change time is only stamped on a real transition, so repeated calls with the
			// same state keep the original time but still save.
			if (State != state)
			{
				State = state;
				LastStateChangeUtc = DateTime.UtcNow;
			}
			if (percentCompleted.HasValue)
			{
				SetPercentCompleted(percentCompleted.Value, false);
			}
			// The optional percentage is applied without its own save, so state and percentage
			// reach the file in one write.
			return Save();
		}

		public bool SetPercentCompleted(int percentCompleted)
		{
			return SetPercentCompleted(percentCompleted, true);
		}

		private bool SetPercentCompleted(int percentCompleted, bool save)
		{
			bool hasChanged = false;
			if (PercentCompleted != percentCompleted)
			{
				PercentCompleted = percentCompleted;
				hasChanged = true;
			}
			if (save)
			{
				// An unchanged value returns true without writing. For example, calling it twice
				// with 50 saves only on the first call.
				return !hasChanged || Save();
			}
			// In the non-saving form, the return value says whether the value changed rather than
			// whether it was stored.
			return hasChanged;
		}

		/// <summary>
		/// Deserialise a <see cref="ServiceStatus"/> instance from the passed XML string.
		/// </summary>
		/// <param name="xml">The source XML string.</param>
		/// <param name="isForService">Specifies whether <see cref="ServiceStatus"/> will be deserialised for the service component.</param>
		/// <exception cref="ArgumentException"><paramref name="xml"/> is <see langword="null"/>, empty or contains only white-space characters.</exception>
		/// <returns>The deserialised <see cref="ServiceStatus"/> instance, or <see langword="null"/> if <paramref name="xml"/> was invalid.</returns>
		internal static ServiceStatus Deserialise(string xml, bool isForService)
		{
			Guard.NotNullEmptyOrWhitespace("xml", xml);
			// The reader is disposed after the reader-based overload returns.
			using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(xml, true))
			{
				return Deserialise(reader, isForService);
			}
		}

		private bool Save()
		{
			bool saved = false;
			// Non-service instances report success without writing and without raising Saved.
			if (!SuppressSaving)
			{
				try
				{
					FileInfo file = GetDefaultFile();
					// Each save rewrites the whole file in UTF-16.
					using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(file.FullName, Encoding.Unicode, false))
					{
						Serialise(writer);
					}
					saved = true;
					return saved;
				}
				catch (Exception exception)
				{
					// Failures are logged and reported as false instead of being thrown, so status
					// updates never stop the service's work.
					ApplicationLog.WriteFrameworkException(exception);
					return saved;
				}
				finally
				{
					// Saved is raised after every attempted write, including failed ones, so
					// handlers cannot assume the file is current.
					OnSaved(EventArgs.Empty);
				}
			}
			saved = true;
			return saved;
		}

		/// <summary>
		/// Serialise the <see cref="ServiceStatus"/> instance to an XML string.
		/// </summary>
		/// <returns>The serialised XML string.</returns>
		internal string Serialise()
		{
			StringBuilder xmlBuilder = new StringBuilder();
			using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(xmlBuilder, false, Encoding.Unicode, false))
			{
				Serialise(writer);
			}
			return xmlBuilder.ToString();
		}

		/// <summary>
		/// Serialise the <see cref="ServiceStatus"/> instance using the passed <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> to use for serialisation.</param>
		/// <exception cref="ArgumentNullException"><paramref name="writer"/> is <see langword="null"/>.</exception>
		internal void Serialise(XmlWriter writer)
		{
			Guard.NotNull("writer", writer);
			writer.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_LAST_STARTED_UTC, LastStartedUtc, false);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_LAST_STOPPED_UTC, LastStoppedUtc, false);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_LAST_CYCLE_STARTED_UTC, LastCycleStartedUtc, false);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_LAST_CYCLE_COMPLETED_UTC, LastCycleCompletedUtc, false);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_LAST_CYCLE_RESULT, LastCycleResult, TemplatesWorkResult.Unknown);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_STATE, State, ServiceState.Unknown);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_LAST_STATE_CHANGE_UTC, LastStateChangeUtc, false);
			// PercentCompleted, CycleNumber and LastCompletedCycleNumber are written only when
			// they differ from their initial values.
			if (PercentCompleted != -1)
			{
				writer.WriteElementString(Constants.XML_ELEMENT_NAME_PERCENT_COMPLETED, XmlConvert.ToString(PercentCompleted));
			}
			if (CycleNumber > 0)
			{
				writer.WriteElementString(Constants.XML_ELEMENT_NAME_CYCLE_NUMBER, XmlConvert.ToString(CycleNumber));
			}
			if (LastCompletedCycleNumber > 0)
			{
				writer.WriteElementString(Constants.XML_ELEMENT_NAME_LAST_COMPLETED_CYCLE_NUMBER, XmlConvert.ToString(LastCompletedCycleNumber));
			}
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_LAST_SUCCESS_CYCLE_STARTED_UTC, LastSuccessCycleStartedUtc, false);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_LAST_SUCCESS_CYCLE_COMPLETED_UTC, LastSuccessCycleCompletedUtc, false);
			// MachineName comes last and is null for non-service instances.
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_MACHINE_NAME, MachineName, true);
			writer.WriteEndElement();
		}

		public static ServiceStatus Build(ServiceState state)
		{
			// The result never saves, whatever state it is given.
			return new ServiceStatus(state, false);
		}

		public ServiceStatus Clone()
		{
			// Copies by a full XML round trip, so every value Serialise writes is carried over to
			// the new instance.
			return Deserialise(Serialise(), IsForService);
		}

		public event EventHandler Saved;

		protected void OnSaved(EventArgs e)
		{
			// Only subscribers attached at the time of the call are invoked.
			if (Saved != null)
			{
				Saved(this, e);
			}
		}

		internal class Constants
		{
			internal const string XML_ELEMENT_NAME_ROOT = "ServiceStatus";

			internal const string XML_ELEMENT_NAME_LAST_STARTED_UTC = "LastStarted";

			internal const string XML_ELEMENT_NAME_LAST_STOPPED_UTC = "LastStopped";

			internal const string XML_ELEMENT_NAME_LAST_CYCLE_STARTED_UTC = "LastCycleStarted";

			internal const string XML_ELEMENT_NAME_LAST_CYCLE_COMPLETED_UTC = "LastCycleCompleted";

			internal const string XML_ELEMENT_NAME_LAST_CYCLE_RESULT = "LastCycleResult";

			internal const string XML_ELEMENT_NAME_STATE = "State";

			internal const string XML_ELEMENT_NAME_LAST_STATE_CHANGE_UTC = "LastStateChange";

			internal const string XML_ELEMENT_NAME_PERCENT_COMPLETED = "PercentCompleted";

			internal const string XML_ELEMENT_NAME_CYCLE_NUMBER = "CycleNumber";

			internal const string XML_ELEMENT_NAME_LAST_COMPLETED_CYCLE_NUMBER = "LastCompletedCycleNumber";

			internal const string XML_ELEMENT_NAME_LAST_SUCCESS_CYCLE_STARTED_UTC = "LastSuccessCycleStarted";

			internal const string XML_ELEMENT_NAME_LAST_SUCCESS_CYCLE_COMPLETED_UTC = "LastSuccessCycleCompleted";

			internal const string XML_ELEMENT_NAME_MACHINE_NAME = "MachineName";
		}
	}
}
