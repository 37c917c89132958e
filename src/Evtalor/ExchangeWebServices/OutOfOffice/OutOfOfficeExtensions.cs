/*
 * Holds out-of-office settings in a form the rest of the code edits and converts them to and from
 * the library's OutOfOffice type. DateTime.MinValue and DateTime.MaxValue act as an unset start
 * and end. ToOutOfOffice sends a Duration only when the state is Scheduled and both bounds were
 * changed, and ToExtendedSettings leaves them unset when a scheduled reply has no Duration. The
 * compare methods look at dates only when both sides are Scheduled.
 */
using System;

using Independentsoft.Exchange;

using Evtalor.ExchangeWebServices.Enumerations;

namespace Evtalor.ExchangeWebServices.OutOfOffice
{
	public class OutOfOfficeExtendedSettings
	{
		public OutOfOfficeExtendedSettings()
		{
			State = OutOfOfficeState.Disabled;
			ExternalAudience = ExternalAudience.None;
			StartDateTime = DateTime.MinValue;
			EndDateTime = DateTime.MaxValue;
			InternalReply = null;
			ExternalReply = null;
		}

		public OutOfOfficeState State { get; set; }

		public DateTime StartDateTime { get; set; }

		public DateTime EndDateTime { get; set; }

		public OutOfOfficeHtmlReply InternalReply { get; set; }

		public ExternalAudience ExternalAudience { get; set; }

		public OutOfOfficeHtmlReply ExternalReply { get; set; }

		/// <summary>
		/// Both start times go through ToUniversalTime before comparing, so a Local 10:00 in a
		/// UTC+2 zone equals a Utc 08:00; when either side is not Scheduled the dates do not matter
		/// and the result is true.
		/// </summary>
		public bool CompareStartDateTime(OutOfOfficeExtendedSettings other)
		{
			if (State == OutOfOfficeState.Scheduled && other.State == OutOfOfficeState.Scheduled)
			{
				DateTime startUtc = StartDateTime.ToUniversalTime();

				DateTime otherStartUtc = other.StartDateTime.ToUniversalTime();

				return startUtc.Equals(otherStartUtc);
			}

			return true;
		}

		/// <summary>
		/// Same rule as CompareStartDateTime, applied to the end times.
		/// </summary>
		public bool CompareEndDateTime(OutOfOfficeExtendedSettings other)
		{
			if (State == OutOfOfficeState.Scheduled && other.State == OutOfOfficeState.Scheduled)
			{
				DateTime endUtc = EndDateTime.ToUniversalTime();

				DateTime otherEndUtc = other.EndDateTime.ToUniversalTime();

				return endUtc.Equals(otherEndUtc);
			}

			return true;
		}

		public Independentsoft.Exchange.OutOfOffice ToOutOfOffice()
		{
			Independentsoft.Exchange.OutOfOffice outOfOffice = new Independentsoft.Exchange.OutOfOffice();

			outOfOffice.State = State;
			outOfOffice.ExternalAudience = ExternalAudience;

			// With a start set but the end left at MaxValue no Duration is written, so only the
			// state, audience and replies reach the library object.
			if (State == OutOfOfficeState.Scheduled && StartDateTime != DateTime.MinValue && EndDateTime != DateTime.MaxValue)
			{
				outOfOffice.Duration = new TimeDuration(StartDateTime, EndDateTime);
			}

			if (InternalReply != null)
			{
				// Reply text passes through AddEncoding here, while ToExtendedSettings copies
				// Message back without that step.
				outOfOffice.InternalReply = new ReplyBody { Message = OutOfOfficeHtmlReply.AddEncoding(InternalReply.Message, true), Language = InternalReply.LanguageTag };
			}

			if (ExternalReply != null)
			{
				outOfOffice.ExternalReply = new ReplyBody { Message = OutOfOfficeHtmlReply.AddEncoding(ExternalReply.Message, true), Language = ExternalReply.LanguageTag };
			}

			return outOfOffice;
		}
	}

	public static class OutOfOfficeExtensions
	{
		public static OutOfOfficeExtendedSettings ToExtendedSettings(this Independentsoft.Exchange.OutOfOffice outOfOffice)
		{
			OutOfOfficeExtendedSettings extendedSettings = new OutOfOfficeExtendedSettings();

			extendedSettings.State = outOfOffice.State;
			extendedSettings.ExternalAudience = outOfOffice.ExternalAudience;

			// A Scheduled state without a Duration keeps the constructor's MinValue and MaxValue,
			// so converting back with ToOutOfOffice writes no Duration either.
			if (outOfOffice.State == OutOfOfficeState.Scheduled && outOfOffice.Duration != null)
			{
				extendedSettings.StartDateTime = outOfOffice.Duration.StartTime;
				extendedSettings.EndDateTime = outOfOffice.Duration.EndTime;
			}

			if (outOfOffice.InternalReply != null)
			{
				extendedSettings.InternalReply = new OutOfOfficeHtmlReply(Evtalor.ExchangeWebServices.Enumerations.OutOfOfficeHtmlReplyType.Internal)
				{
					Message = outOfOffice.InternalReply.Message,
					LanguageTag = outOfOffice.InternalReply.Language
				};
			}

			if (outOfOffice.ExternalReply != null)
			{
				extendedSettings.ExternalReply = new OutOfOfficeHtmlReply(Evtalor.ExchangeWebServices.Enumerations.OutOfOfficeHtmlReplyType.External)
				{
					Message = outOfOffice.ExternalReply.Message,
					LanguageTag = outOfOffice.ExternalReply.Language
				};
			}

			return extendedSettings;
		}
	}
}
