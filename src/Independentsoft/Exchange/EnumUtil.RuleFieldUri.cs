/*
 * Converts between the RuleFieldUri enum and its text form in both directions, using two overloads
 * of ParseRuleFieldUri that walk the same list of members in the same order. The enum-to-string
 * overload picks the text for a member, and the string-to-enum overload maps that text back. For
 * each member checked here, a value turned into text and parsed again comes back unchanged. Both
 * overloads end in an unconditional fallback to Exceptions instead of throwing, so an unknown
 * value or string is never reported as an error. A member added to the enum must be added to both
 * methods, ahead of those fallbacks.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

namespace Independentsoft.Exchange
{
	public partial class EnumUtil
	{
		/// <summary>
		/// Returns the text for a rule field by testing the argument against each member in turn
		/// and returning on the first match, so the cost grows with how far down the list the
		/// member sits. Top-level rule properties map to their bare names. Members of the three
		/// groups below carry a prefix of "Condition:", "Exception:" or "Action:" followed by the
		/// member name without its group word; for example ConditionHasAttachments yields
		/// "Condition:HasAttachments".
		/// </summary>
		internal static string ParseRuleFieldUri(RuleFieldUri uri)
		{
			// The doubled parentheses around each test have no effect; each block is a plain enum
			// equality test followed by an immediate return.
			if ((uri == RuleFieldUri.RuleId))
			{
				return "RuleId";
			}

			if ((uri == RuleFieldUri.DisplayName))
			{
				return "DisplayName";
			}

			if ((uri == RuleFieldUri.Priority))
			{
				return "Priority";
			}

			if ((uri == RuleFieldUri.IsNotSupported))
			{
				return "IsNotSupported";
			}

			if ((uri == RuleFieldUri.Actions))
			{
				return "Actions";
			}

			// Condition members start here; the name after the colon is the enum name with its
			// leading "Condition" removed, so ConditionSentCcMe gives "Condition:SentCcMe".
			if ((uri == RuleFieldUri.ConditionCategories))
			{
				return "Condition:Categories";
			}

			if ((uri == RuleFieldUri.ConditionContainsBodyStrings))
			{
				return "Condition:ContainsBodyStrings";
			}

			if ((uri == RuleFieldUri.ConditionContainsHeaderStrings))
			{
				return "Condition:ContainsHeaderStrings";
			}

			if ((uri == RuleFieldUri.ConditionContainsRecipientStrings))
			{
				return "Condition:ContainsRecipientStrings";
			}

			if ((uri == RuleFieldUri.ConditionContainsSenderStrings))
			{
				return "Condition:ContainsSenderStrings";
			}

			if ((uri == RuleFieldUri.ConditionContainsSubjectOrBodyStrings))
			{
				return "Condition:ContainsSubjectOrBodyStrings";
			}

			if ((uri == RuleFieldUri.ConditionContainsSubjectStrings))
			{
				return "Condition:ContainsSubjectStrings";
			}

			if ((uri == RuleFieldUri.ConditionFlaggedForAction))
			{
				return "Condition:FlaggedForAction";
			}

			if ((uri == RuleFieldUri.ConditionFromAddresses))
			{
				return "Condition:FromAddresses";
			}

			if ((uri == RuleFieldUri.ConditionFromConnectedAccounts))
			{
				return "Condition:FromConnectedAccounts";
			}

			if ((uri == RuleFieldUri.ConditionHasAttachments))
			{
				return "Condition:HasAttachments";
			}

			if ((uri == RuleFieldUri.ConditionImportance))
			{
				return "Condition:Importance";
			}

			if ((uri == RuleFieldUri.ConditionIsApprovalRequest))
			{
				return "Condition:IsApprovalRequest";
			}

			if ((uri == RuleFieldUri.ConditionIsAutomaticForward))
			{
				return "Condition:IsAutomaticForward";
			}

			if ((uri == RuleFieldUri.ConditionIsAutomaticReply))
			{
				return "Condition:IsAutomaticReply";
			}

			if ((uri == RuleFieldUri.ConditionIsEncrypted))
			{
				return "Condition:IsEncrypted";
			}

			if ((uri == RuleFieldUri.ConditionIsMeetingRequest))
			{
				return "Condition:IsMeetingRequest";
			}

			if ((uri == RuleFieldUri.ConditionIsMeetingResponse))
			{
				return "Condition:IsMeetingResponse";
			}

			if ((uri == RuleFieldUri.ConditionIsNDR))
			{
				return "Condition:IsNDR";
			}

			if ((uri == RuleFieldUri.ConditionIsPermissionControlled))
			{
				return "Condition:IsPermissionControlled";
			}

			if ((uri == RuleFieldUri.ConditionIsReadReceipt))
			{
				return "Condition:IsReadReceipt";
			}

			if ((uri == RuleFieldUri.ConditionIsSigned))
			{
				return "Condition:IsSigned";
			}

			// The text uses "Voicemail" with a lower-case m while the member is spelled
			// IsVoiceMail; the string overload below expects the same lower-case spelling, so the
			// round trip still matches.
			if ((uri == RuleFieldUri.ConditionIsVoiceMail))
			{
				return "Condition:IsVoicemail";
			}

			if ((uri == RuleFieldUri.ConditionItemClasses))
			{
				return "Condition:ItemClasses";
			}

			if ((uri == RuleFieldUri.ConditionMessageClassifications))
			{
				return "Condition:MessageClassifications";
			}

			if ((uri == RuleFieldUri.ConditionNotSentToMe))
			{
				return "Condition:NotSentToMe";
			}

			if ((uri == RuleFieldUri.ConditionSentCcMe))
			{
				return "Condition:SentCcMe";
			}

			if ((uri == RuleFieldUri.ConditionSentOnlyToMe))
			{
				return "Condition:SentOnlyToMe";
			}

			if ((uri == RuleFieldUri.ConditionSentToAddresses))
			{
				return "Condition:SentToAddresses";
			}

			// Each of the recipient conditions SentToMe, SentOnlyToMe, SentCcMe, SentToOrCcMe and
			// NotSentToMe has its own text, so they never collapse into one value when written.
			if ((uri == RuleFieldUri.ConditionSentToMe))
			{
				return "Condition:SentToMe";
			}

			if ((uri == RuleFieldUri.ConditionSentToOrCcMe))
			{
				return "Condition:SentToOrCcMe";
			}

			if ((uri == RuleFieldUri.ConditionSensitivity))
			{
				return "Condition:Sensitivity";
			}

			if ((uri == RuleFieldUri.ConditionWithinDateRange))
			{
				return "Condition:WithinDateRange";
			}

			if ((uri == RuleFieldUri.ConditionWithinSizeRange))
			{
				return "Condition:WithinSizeRange";
			}

			// Exception members mirror the condition list one for one, in the same order, with the
			// "Exception:" prefix in place of "Condition:"; ExceptionImportance, for example,
			// yields "Exception:Importance".
			if ((uri == RuleFieldUri.ExceptionCategories))
			{
				return "Exception:Categories";
			}

			if ((uri == RuleFieldUri.ExceptionContainsBodyStrings))
			{
				return "Exception:ContainsBodyStrings";
			}

			if ((uri == RuleFieldUri.ExceptionContainsHeaderStrings))
			{
				return "Exception:ContainsHeaderStrings";
			}

			if ((uri == RuleFieldUri.ExceptionContainsRecipientStrings))
			{
				return "Exception:ContainsRecipientStrings";
			}

			if ((uri == RuleFieldUri.ExceptionContainsSenderStrings))
			{
				return "Exception:ContainsSenderStrings";
			}

			if ((uri == RuleFieldUri.ExceptionContainsSubjectOrBodyStrings))
			{
				return "Exception:ContainsSubjectOrBodyStrings";
			}

			if ((uri == RuleFieldUri.ExceptionContainsSubjectStrings))
			{
				return "Exception:ContainsSubjectStrings";
			}

			if ((uri == RuleFieldUri.ExceptionFlaggedForAction))
			{
				return "Exception:FlaggedForAction";
			}

			if ((uri == RuleFieldUri.ExceptionFromAddresses))
			{
				return "Exception:FromAddresses";
			}

			if ((uri == RuleFieldUri.ExceptionFromConnectedAccounts))
			{
				return "Exception:FromConnectedAccounts";
			}

			if ((uri == RuleFieldUri.ExceptionHasAttachments))
			{
				return "Exception:HasAttachments";
			}

			if ((uri == RuleFieldUri.ExceptionImportance))
			{
				return "Exception:Importance";
			}

			if ((uri == RuleFieldUri.ExceptionIsApprovalRequest))
			{
				return "Exception:IsApprovalRequest";
			}

			if ((uri == RuleFieldUri.ExceptionIsAutomaticForward))
			{
				return "Exception:IsAutomaticForward";
			}

			if ((uri == RuleFieldUri.ExceptionIsAutomaticReply))
			{
				return "Exception:IsAutomaticReply";
			}

			if ((uri == RuleFieldUri.ExceptionIsEncrypted))
			{
				return "Exception:IsEncrypted";
			}

			if ((uri == RuleFieldUri.ExceptionIsMeetingRequest))
			{
				return "Exception:IsMeetingRequest";
			}

			if ((uri == RuleFieldUri.ExceptionIsMeetingResponse))
			{
				return "Exception:IsMeetingResponse";
			}

			if ((uri == RuleFieldUri.ExceptionIsNDR))
			{
				return "Exception:IsNDR";
			}

			if ((uri == RuleFieldUri.ExceptionIsPermissionControlled))
			{
				return "Exception:IsPermissionControlled";
			}

			if ((uri == RuleFieldUri.ExceptionIsReadReceipt))
			{
				return "Exception:IsReadReceipt";
			}

			if ((uri == RuleFieldUri.ExceptionIsSigned))
			{
				return "Exception:IsSigned";
			}

			// Same lower-case m as the condition form, matched by the string overload's
			// "Exception:IsVoicemail" test.
			if ((uri == RuleFieldUri.ExceptionIsVoiceMail))
			{
				return "Exception:IsVoicemail";
			}

			if ((uri == RuleFieldUri.ExceptionItemClasses))
			{
				return "Exception:ItemClasses";
			}

			if ((uri == RuleFieldUri.ExceptionMessageClassifications))
			{
				return "Exception:MessageClassifications";
			}

			if ((uri == RuleFieldUri.ExceptionNotSentToMe))
			{
				return "Exception:NotSentToMe";
			}

			if ((uri == RuleFieldUri.ExceptionSentCcMe))
			{
				return "Exception:SentCcMe";
			}

			if ((uri == RuleFieldUri.ExceptionSentOnlyToMe))
			{
				return "Exception:SentOnlyToMe";
			}

			if ((uri == RuleFieldUri.ExceptionSentToAddresses))
			{
				return "Exception:SentToAddresses";
			}

			if ((uri == RuleFieldUri.ExceptionSentToMe))
			{
				return "Exception:SentToMe";
			}

			if ((uri == RuleFieldUri.ExceptionSentToOrCcMe))
			{
				return "Exception:SentToOrCcMe";
			}

			if ((uri == RuleFieldUri.ExceptionSensitivity))
			{
				return "Exception:Sensitivity";
			}

			if ((uri == RuleFieldUri.ExceptionWithinDateRange))
			{
				return "Exception:WithinDateRange";
			}

			if ((uri == RuleFieldUri.ExceptionWithinSizeRange))
			{
				return "Exception:WithinSizeRange";
			}

			// Action members use the "Action:" prefix; unlike conditions and exceptions they have
			// no paired group, so each action name appears once.
			if ((uri == RuleFieldUri.ActionAssignCategories))
			{
				return "Action:AssignCategories";
			}

			if ((uri == RuleFieldUri.ActionCopyToFolder))
			{
				return "Action:CopyToFolder";
			}

			if ((uri == RuleFieldUri.ActionDelete))
			{
				return "Action:Delete";
			}

			if ((uri == RuleFieldUri.ActionForwardAsAttachmentToRecipients))
			{
				return "Action:ForwardAsAttachmentToRecipients";
			}

			if ((uri == RuleFieldUri.ActionForwardToRecipients))
			{
				return "Action:ForwardToRecipients";
			}

			if ((uri == RuleFieldUri.ActionMarkImportance))
			{
				return "Action:MarkImportance";
			}

			if ((uri == RuleFieldUri.ActionMarkAsRead))
			{
				return "Action:MarkAsRead";
			}

			if ((uri == RuleFieldUri.ActionMoveToFolder))
			{
				return "Action:MoveToFolder";
			}

			if ((uri == RuleFieldUri.ActionPermanentDelete))
			{
				return "Action:PermanentDelete";
			}

			if ((uri == RuleFieldUri.ActionRedirectToRecipients))
			{
				return "Action:RedirectToRecipients";
			}

			if ((uri == RuleFieldUri.ActionSendSMSAlertToRecipients))
			{
				return "Action:SendSMSAlertToRecipients";
			}

			if ((uri == RuleFieldUri.ActionServerReplyWithMessage))
			{
				return "Action:ServerReplyWithMessage";
			}

			if ((uri == RuleFieldUri.ActionStopProcessingRules))
			{
				return "Action:StopProcessingRules";
			}

			// These top-level names come after the prefixed groups instead of sitting with RuleId
			// and DisplayName at the top; for members with distinct values, each test is an
			// equality check, so their position changes only how many comparisons run, not the
			// result.
			if ((uri == RuleFieldUri.IsEnabled))
			{
				return "IsEnabled";
			}

			if ((uri == RuleFieldUri.IsInError))
			{
				return "IsInError";
			}

			// "Conditions" is the bare group name and is distinct from every prefixed "Condition:"
			// text above.
			if ((uri == RuleFieldUri.Conditions))
			{
				return "Conditions";
			}

			// Reached by RuleFieldUri.Exceptions and by every value no earlier test matched,
			// including a number cast to the enum that equals no member checked above; a member
			// left out of the list is therefore written as "Exceptions" without any error.
			return "Exceptions";
		}

		/// <summary>
		/// Inverse of the overload above: compares the string against each known text with the ==
		/// operator, which in C# is an ordinal, case-sensitive comparison, and returns the member
		/// for the first match. No trimming or case folding happens, so the input must match
		/// exactly; " RuleId" or "ruleid" find no match and end as Exceptions.
		/// </summary>
		internal static RuleFieldUri ParseRuleFieldUri(string uri)
		{
			// A null or empty argument compares unequal to every literal here without throwing, so
			// it drops through every test to the final return.
			if ((uri == "RuleId"))
			{
				return RuleFieldUri.RuleId;
			}

			if ((uri == "DisplayName"))
			{
				return RuleFieldUri.DisplayName;
			}

			if ((uri == "Priority"))
			{
				return RuleFieldUri.Priority;
			}

			if ((uri == "IsNotSupported"))
			{
				return RuleFieldUri.IsNotSupported;
			}

			if ((uri == "Actions"))
			{
				return RuleFieldUri.Actions;
			}

			// Condition texts begin here and must include the "Condition:" prefix; the bare
			// "Categories" matches nothing and falls to the final return.
			if ((uri == "Condition:Categories"))
			{
				return RuleFieldUri.ConditionCategories;
			}

			if ((uri == "Condition:ContainsBodyStrings"))
			{
				return RuleFieldUri.ConditionContainsBodyStrings;
			}

			if ((uri == "Condition:ContainsHeaderStrings"))
			{
				return RuleFieldUri.ConditionContainsHeaderStrings;
			}

			if ((uri == "Condition:ContainsRecipientStrings"))
			{
				return RuleFieldUri.ConditionContainsRecipientStrings;
			}

			if ((uri == "Condition:ContainsSenderStrings"))
			{
				return RuleFieldUri.ConditionContainsSenderStrings;
			}

			if ((uri == "Condition:ContainsSubjectOrBodyStrings"))
			{
				return RuleFieldUri.ConditionContainsSubjectOrBodyStrings;
			}

			if ((uri == "Condition:ContainsSubjectStrings"))
			{
				return RuleFieldUri.ConditionContainsSubjectStrings;
			}

			if ((uri == "Condition:FlaggedForAction"))
			{
				return RuleFieldUri.ConditionFlaggedForAction;
			}

			if ((uri == "Condition:FromAddresses"))
			{
				return RuleFieldUri.ConditionFromAddresses;
			}

			if ((uri == "Condition:FromConnectedAccounts"))
			{
				return RuleFieldUri.ConditionFromConnectedAccounts;
			}

			if ((uri == "Condition:HasAttachments"))
			{
				return RuleFieldUri.ConditionHasAttachments;
			}

			if ((uri == "Condition:Importance"))
			{
				return RuleFieldUri.ConditionImportance;
			}

			if ((uri == "Condition:IsApprovalRequest"))
			{
				return RuleFieldUri.ConditionIsApprovalRequest;
			}

			if ((uri == "Condition:IsAutomaticForward"))
			{
				return RuleFieldUri.ConditionIsAutomaticForward;
			}

			if ((uri == "Condition:IsAutomaticReply"))
			{
				return RuleFieldUri.ConditionIsAutomaticReply;
			}

			if ((uri == "Condition:IsEncrypted"))
			{
				return RuleFieldUri.ConditionIsEncrypted;
			}

			if ((uri == "Condition:IsMeetingRequest"))
			{
				return RuleFieldUri.ConditionIsMeetingRequest;
			}

			if ((uri == "Condition:IsMeetingResponse"))
			{
				return RuleFieldUri.ConditionIsMeetingResponse;
			}

			if ((uri == "Condition:IsNDR"))
			{
				return RuleFieldUri.ConditionIsNDR;
			}

			if ((uri == "Condition:IsPermissionControlled"))
			{
				return RuleFieldUri.ConditionIsPermissionControlled;
			}

			if ((uri == "Condition:IsReadReceipt"))
			{
				return RuleFieldUri.ConditionIsReadReceipt;
			}

			if ((uri == "Condition:IsSigned"))
			{
				return RuleFieldUri.ConditionIsSigned;
			}

			// Only the lower-case spelling "Condition:IsVoicemail" matches;
			// "Condition:IsVoiceMail", spelled like the member name, fails this test and ends as
			// Exceptions.
			if ((uri == "Condition:IsVoicemail"))
			{
				return RuleFieldUri.ConditionIsVoiceMail;
			}

			if ((uri == "Condition:ItemClasses"))
			{
				return RuleFieldUri.ConditionItemClasses;
			}

			if ((uri == "Condition:MessageClassifications"))
			{
				return RuleFieldUri.ConditionMessageClassifications;
			}

			if ((uri == "Condition:NotSentToMe"))
			{
				return RuleFieldUri.ConditionNotSentToMe;
			}

			if ((uri == "Condition:SentCcMe"))
			{
				return RuleFieldUri.ConditionSentCcMe;
			}

			if ((uri == "Condition:SentOnlyToMe"))
			{
				return RuleFieldUri.ConditionSentOnlyToMe;
			}

			if ((uri == "Condition:SentToAddresses"))
			{
				return RuleFieldUri.ConditionSentToAddresses;
			}

			// Exact comparison keeps "Condition:SentToMe" apart from "Condition:SentToOrCcMe";
			// text that is a prefix of another never matches it.
			if ((uri == "Condition:SentToMe"))
			{
				return RuleFieldUri.ConditionSentToMe;
			}

			if ((uri == "Condition:SentToOrCcMe"))
			{
				return RuleFieldUri.ConditionSentToOrCcMe;
			}

			if ((uri == "Condition:Sensitivity"))
			{
				return RuleFieldUri.ConditionSensitivity;
			}

			if ((uri == "Condition:WithinDateRange"))
			{
				return RuleFieldUri.ConditionWithinDateRange;
			}

			if ((uri == "Condition:WithinSizeRange"))
			{
				return RuleFieldUri.ConditionWithinSizeRange;
			}

			// Exception texts repeat the condition names under the "Exception:" prefix, so
			// "Exception:Importance" and "Condition:Importance" map to different members.
			if ((uri == "Exception:Categories"))
			{
				return RuleFieldUri.ExceptionCategories;
			}

			if ((uri == "Exception:ContainsBodyStrings"))
			{
				return RuleFieldUri.ExceptionContainsBodyStrings;
			}

			if ((uri == "Exception:ContainsHeaderStrings"))
			{
				return RuleFieldUri.ExceptionContainsHeaderStrings;
			}

			if ((uri == "Exception:ContainsRecipientStrings"))
			{
				return RuleFieldUri.ExceptionContainsRecipientStrings;
			}

			if ((uri == "Exception:ContainsSenderStrings"))
			{
				return RuleFieldUri.ExceptionContainsSenderStrings;
			}

			if ((uri == "Exception:ContainsSubjectOrBodyStrings"))
			{
				return RuleFieldUri.ExceptionContainsSubjectOrBodyStrings;
			}

			if ((uri == "Exception:ContainsSubjectStrings"))
			{
				return RuleFieldUri.ExceptionContainsSubjectStrings;
			}

			if ((uri == "Exception:FlaggedForAction"))
			{
				return RuleFieldUri.ExceptionFlaggedForAction;
			}

			if ((uri == "Exception:FromAddresses"))
			{
				return RuleFieldUri.ExceptionFromAddresses;
			}

			if ((uri == "Exception:FromConnectedAccounts"))
			{
				return RuleFieldUri.ExceptionFromConnectedAccounts;
			}

			if ((uri == "Exception:HasAttachments"))
			{
				return RuleFieldUri.ExceptionHasAttachments;
			}

			if ((uri == "Exception:Importance"))
			{
				return RuleFieldUri.ExceptionImportance;
			}

			if ((uri == "Exception:IsApprovalRequest"))
			{
				return RuleFieldUri.ExceptionIsApprovalRequest;
			}

			if ((uri == "Exception:IsAutomaticForward"))
			{
				return RuleFieldUri.ExceptionIsAutomaticForward;
			}

			if ((uri == "Exception:IsAutomaticReply"))
			{
				return RuleFieldUri.ExceptionIsAutomaticReply;
			}

			if ((uri == "Exception:IsEncrypted"))
			{
				return RuleFieldUri.ExceptionIsEncrypted;
			}

			if ((uri == "Exception:IsMeetingRequest"))
			{
				return RuleFieldUri.ExceptionIsMeetingRequest;
			}

			if ((uri == "Exception:IsMeetingResponse"))
			{
				return RuleFieldUri.ExceptionIsMeetingResponse;
			}

			if ((uri == "Exception:IsNDR"))
			{
				return RuleFieldUri.ExceptionIsNDR;
			}

			if ((uri == "Exception:IsPermissionControlled"))
			{
				return RuleFieldUri.ExceptionIsPermissionControlled;
			}

			if ((uri == "Exception:IsReadReceipt"))
			{
				return RuleFieldUri.ExceptionIsReadReceipt;
			}

			if ((uri == "Exception:IsSigned"))
			{
				return RuleFieldUri.ExceptionIsSigned;
			}

			// As with the condition form, "Exception:IsVoiceMail" with a capital M is not matched
			// here.
			if ((uri == "Exception:IsVoicemail"))
			{
				return RuleFieldUri.ExceptionIsVoiceMail;
			}

			if ((uri == "Exception:ItemClasses"))
			{
				return RuleFieldUri.ExceptionItemClasses;
			}

			if ((uri == "Exception:MessageClassifications"))
			{
				return RuleFieldUri.ExceptionMessageClassifications;
			}

			if ((uri == "Exception:NotSentToMe"))
			{
				return RuleFieldUri.ExceptionNotSentToMe;
			}

			if ((uri == "Exception:SentCcMe"))
			{
				return RuleFieldUri.ExceptionSentCcMe;
			}

			if ((uri == "Exception:SentOnlyToMe"))
			{
				return RuleFieldUri.ExceptionSentOnlyToMe;
			}

			if ((uri == "Exception:SentToAddresses"))
			{
				return RuleFieldUri.ExceptionSentToAddresses;
			}

			if ((uri == "Exception:SentToMe"))
			{
				return RuleFieldUri.ExceptionSentToMe;
			}

			if ((uri == "Exception:SentToOrCcMe"))
			{
				return RuleFieldUri.ExceptionSentToOrCcMe;
			}

			if ((uri == "Exception:Sensitivity"))
			{
				return RuleFieldUri.ExceptionSensitivity;
			}

			if ((uri == "Exception:WithinDateRange"))
			{
				return RuleFieldUri.ExceptionWithinDateRange;
			}

			if ((uri == "Exception:WithinSizeRange"))
			{
				return RuleFieldUri.ExceptionWithinSizeRange;
			}

			// Action texts use the "Action:" prefix; "Action:MarkAsRead" maps to ActionMarkAsRead,
			// whereas "Condition:MarkAsRead" has no entry and falls through.
			if ((uri == "Action:AssignCategories"))
			{
				return RuleFieldUri.ActionAssignCategories;
			}

			if ((uri == "Action:CopyToFolder"))
			{
				return RuleFieldUri.ActionCopyToFolder;
			}

			if ((uri == "Action:Delete"))
			{
				return RuleFieldUri.ActionDelete;
			}

			if ((uri == "Action:ForwardAsAttachmentToRecipients"))
			{
				return RuleFieldUri.ActionForwardAsAttachmentToRecipients;
			}

			if ((uri == "Action:ForwardToRecipients"))
			{
				return RuleFieldUri.ActionForwardToRecipients;
			}

			if ((uri == "Action:MarkImportance"))
			{
				return RuleFieldUri.ActionMarkImportance;
			}

			if ((uri == "Action:MarkAsRead"))
			{
				return RuleFieldUri.ActionMarkAsRead;
			}

			if ((uri == "Action:MoveToFolder"))
			{
				return RuleFieldUri.ActionMoveToFolder;
			}

			if ((uri == "Action:PermanentDelete"))
			{
				return RuleFieldUri.ActionPermanentDelete;
			}

			if ((uri == "Action:RedirectToRecipients"))
			{
				return RuleFieldUri.ActionRedirectToRecipients;
			}

			if ((uri == "Action:SendSMSAlertToRecipients"))
			{
				return RuleFieldUri.ActionSendSMSAlertToRecipients;
			}

			if ((uri == "Action:ServerReplyWithMessage"))
			{
				return RuleFieldUri.ActionServerReplyWithMessage;
			}

			if ((uri == "Action:StopProcessingRules"))
			{
				return RuleFieldUri.ActionStopProcessingRules;
			}

			// Like their counterparts in the overload above, these bare names are checked late but
			// each still matches exactly one member.
			if ((uri == "IsEnabled"))
			{
				return RuleFieldUri.IsEnabled;
			}

			if ((uri == "IsInError"))
			{
				return RuleFieldUri.IsInError;
			}

			if ((uri == "Conditions"))
			{
				return RuleFieldUri.Conditions;
			}

			// Both "Exceptions" and any unmatched text, including null, empty or misspelled input,
			// return Exceptions, so a caller cannot tell a real "Exceptions" from a failed parse
			// by the result alone; passing the result back through the other overload gives
			// "Exceptions", not the original input.
			return RuleFieldUri.Exceptions;
		}
	}
}
