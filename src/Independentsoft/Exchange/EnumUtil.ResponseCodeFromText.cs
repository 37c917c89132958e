/*
 * Turns a response code received as text into the matching ResponseCode member through one static
 * method. The method compares the text against one literal per member, top to bottom, and returns
 * on the first exact match. It reads nothing but its argument and keeps no state, so no call order
 * is required. Text that matches none of the literals, including null and the empty string, is not
 * rejected: it is mapped to a single fallback member returned at the very end.
 */
namespace Independentsoft.Exchange
{
    public partial class EnumUtil
    {
        /// <summary>
        /// Resolves the text with a chain of 440 exact comparisons followed by one fallback return.
        /// The string == operator compares ordinally and case-sensitively, and a null argument
        /// compares unequal to every literal, so no branch throws. In each branch the member
        /// returned is spelled exactly like the literal tested. Moving a branch therefore never
        /// changes a result; it only changes the cost. The first branch costs one comparison and
        /// the last costs 440. Nothing is trimmed or case-folded, so callers must pass the code
        /// exactly as received.
        /// </summary>
        public static ResponseCode ParseResponseCode(string code)
        {
          // NoError is tested first, so that text resolves after one comparison, and placing it
          // lower would make each lookup of it pay for every branch above. Worked example:
          // "NoError" returns here at once. "noerror", or "NoError " with a trailing space, fails
          // all 440 tests and ends at the fallback member.
          if(code=="NoError")
{return ResponseCode.NoError;}
// Exact equality means a literal must equal the whole text, not a prefix or a substring of it.
// "ErrorAccess" and "ErrorAccessDeniedX" both pass over this branch, match nothing below, and end
// at the fallback member.
if(code=="ErrorAccessDenied")
{return ResponseCode.ErrorAccessDenied;}
// This literal is contained inside ErrorMoreThanOneAccessModeSpecified, which is tested much
// further down. Containment plays no part in matching. "ErrorMoreThanOneAccessModeSpecified" fails
// here on the third comparison and only matches its own branch, the 225th.
if(code=="ErrorAccessModeSpecified")
{return ResponseCode.ErrorAccessModeSpecified;}
if(code=="ErrorAccountDisabled")
{return ResponseCode.ErrorAccountDisabled;}
if(code=="ErrorAddDelegatesFailed")
{return ResponseCode.ErrorAddDelegatesFailed;}
if(code=="ErrorAddressSpaceNotFound")
{return ResponseCode.ErrorAddressSpaceNotFound;}
// The capitals inside a literal count like any other character. "ErrorADOperation" matches on the
// seventh comparison, while "ErrorAdOperation" matches nothing and returns the fallback member.
// The same holds for every literal below that carries an abbreviation in capitals.
if(code=="ErrorADOperation")
{return ResponseCode.ErrorADOperation;}
if(code=="ErrorADSessionFilter")
{return ResponseCode.ErrorADSessionFilter;}
if(code=="ErrorADUnavailable")
{return ResponseCode.ErrorADUnavailable;}
if(code=="ErrorAffectedTaskOccurrencesRequired")
{return ResponseCode.ErrorAffectedTaskOccurrencesRequired;}
if(code=="ErrorAttachmentNestLevelLimitExceeded")
{return ResponseCode.ErrorAttachmentNestLevelLimitExceeded;}
// ErrorAttachmentNestLevelLimitExceeded and this literal share a long prefix. Equality still tells
// them apart, because two strings are equal only when they have the same length and every
// character matches. A new literal that shares a prefix with an existing one therefore needs no
// special placement.
if(code=="ErrorAttachmentSizeLimitExceeded")
{return ResponseCode.ErrorAttachmentSizeLimitExceeded;}
if(code=="ErrorAutoDiscoverFailed")
{return ResponseCode.ErrorAutoDiscoverFailed;}
if(code=="ErrorAvailabilityConfigNotFound")
{return ResponseCode.ErrorAvailabilityConfigNotFound;}
if(code=="ErrorBatchProcessingStopped")
{return ResponseCode.ErrorBatchProcessingStopped;}
// The Calendar literals form one run kept in alphabetical order through
// ErrorCalendarViewRangeTooBig. Inserting a new Calendar text anywhere in the run gives the same
// result. Keeping the order only makes it easier to find by eye whether a text already has a
// branch.
if(code=="ErrorCalendarCannotMoveOrCopyOccurrence")
{return ResponseCode.ErrorCalendarCannotMoveOrCopyOccurrence;}
if(code=="ErrorCalendarCannotUpdateDeletedItem")
{return ResponseCode.ErrorCalendarCannotUpdateDeletedItem;}
if(code=="ErrorCalendarCannotUseIdForOccurrenceId")
{return ResponseCode.ErrorCalendarCannotUseIdForOccurrenceId;}
if(code=="ErrorCalendarCannotUseIdForRecurringMasterId")
{return ResponseCode.ErrorCalendarCannotUseIdForRecurringMasterId;}
if(code=="ErrorCalendarDurationIsTooLong")
{return ResponseCode.ErrorCalendarDurationIsTooLong;}
if(code=="ErrorCalendarEndDateIsEarlierThanStartDate")
{return ResponseCode.ErrorCalendarEndDateIsEarlierThanStartDate;}
if(code=="ErrorCalendarFolderIsInvalidForCalendarView")
{return ResponseCode.ErrorCalendarFolderIsInvalidForCalendarView;}
if(code=="ErrorCalendarInvalidAttributeValue")
{return ResponseCode.ErrorCalendarInvalidAttributeValue;}
if(code=="ErrorCalendarInvalidDayForTimeChangePattern")
{return ResponseCode.ErrorCalendarInvalidDayForTimeChangePattern;}
if(code=="ErrorCalendarInvalidDayForWeeklyRecurrence")
{return ResponseCode.ErrorCalendarInvalidDayForWeeklyRecurrence;}
if(code=="ErrorCalendarInvalidPropertyState")
{return ResponseCode.ErrorCalendarInvalidPropertyState;}
if(code=="ErrorCalendarInvalidPropertyValue")
{return ResponseCode.ErrorCalendarInvalidPropertyValue;}
if(code=="ErrorCalendarInvalidRecurrence")
{return ResponseCode.ErrorCalendarInvalidRecurrence;}
if(code=="ErrorCalendarInvalidTimeZone")
{return ResponseCode.ErrorCalendarInvalidTimeZone;}
// The four IsDelegatedFor literals differ only in their last word, and each returns its own
// member. A text must carry the full suffix to match. "ErrorCalendarIsDelegatedFor" on its own
// fails all four tests and every other test, and ends at the fallback member.
if(code=="ErrorCalendarIsDelegatedForAccept")
{return ResponseCode.ErrorCalendarIsDelegatedForAccept;}
if(code=="ErrorCalendarIsDelegatedForDecline")
{return ResponseCode.ErrorCalendarIsDelegatedForDecline;}
if(code=="ErrorCalendarIsDelegatedForRemove")
{return ResponseCode.ErrorCalendarIsDelegatedForRemove;}
if(code=="ErrorCalendarIsDelegatedForTentative")
{return ResponseCode.ErrorCalendarIsDelegatedForTentative;}
// ErrorCalendarIsNotOrganizer is separate from the four IsOrganizerFor literals that follow.
// Matching is whole-string, so none of the longer texts can stop at this shorter one.
if(code=="ErrorCalendarIsNotOrganizer")
{return ResponseCode.ErrorCalendarIsNotOrganizer;}
if(code=="ErrorCalendarIsOrganizerForAccept")
{return ResponseCode.ErrorCalendarIsOrganizerForAccept;}
if(code=="ErrorCalendarIsOrganizerForDecline")
{return ResponseCode.ErrorCalendarIsOrganizerForDecline;}
if(code=="ErrorCalendarIsOrganizerForRemove")
{return ResponseCode.ErrorCalendarIsOrganizerForRemove;}
if(code=="ErrorCalendarIsOrganizerForTentative")
{return ResponseCode.ErrorCalendarIsOrganizerForTentative;}
if(code=="ErrorCalendarMeetingRequestIsOutOfDate")
{return ResponseCode.ErrorCalendarMeetingRequestIsOutOfDate;}
if(code=="ErrorCalendarOccurrenceIndexIsOutOfRecurrenceRange")
{return ResponseCode.ErrorCalendarOccurrenceIndexIsOutOfRecurrenceRange;}
if(code=="ErrorCalendarOccurrenceIsDeletedFromRecurrence")
{return ResponseCode.ErrorCalendarOccurrenceIsDeletedFromRecurrence;}
if(code=="ErrorCalendarOutOfRange")
{return ResponseCode.ErrorCalendarOutOfRange;}
if(code=="ErrorCalendarViewRangeTooBig")
{return ResponseCode.ErrorCalendarViewRangeTooBig;}
if(code=="ErrorCannotCreateCalendarItemInNonCalendarFolder")
{return ResponseCode.ErrorCannotCreateCalendarItemInNonCalendarFolder;}
if(code=="ErrorCannotCreateContactInNonContactFolder")
{return ResponseCode.ErrorCannotCreateContactInNonContactFolder;}
if(code=="ErrorCannotCreatePostItemInNonMailFolder")
{return ResponseCode.ErrorCannotCreatePostItemInNonMailFolder;}
if(code=="ErrorCannotCreateTaskInNonTaskFolder")
{return ResponseCode.ErrorCannotCreateTaskInNonTaskFolder;}
if(code=="ErrorCannotDeleteObject")
{return ResponseCode.ErrorCannotDeleteObject;}
if(code=="ErrorCannotDeleteTaskOccurrence")
{return ResponseCode.ErrorCannotDeleteTaskOccurrence;}
if(code=="ErrorCannotOpenFileAttachment")
{return ResponseCode.ErrorCannotOpenFileAttachment;}
if(code=="ErrorCannotSetCalendarPermissionOnNonCalendarFolder")
{return ResponseCode.ErrorCannotSetCalendarPermissionOnNonCalendarFolder;}
if(code=="ErrorCannotSetNonCalendarPermissionOnCalendarFolder")
{return ResponseCode.ErrorCannotSetNonCalendarPermissionOnCalendarFolder;}
if(code=="ErrorCannotSetPermissionUnknownEntries")
{return ResponseCode.ErrorCannotSetPermissionUnknownEntries;}
if(code=="ErrorCannotUseFolderIdForItemId")
{return ResponseCode.ErrorCannotUseFolderIdForItemId;}
if(code=="ErrorCannotUseItemIdForFolderId")
{return ResponseCode.ErrorCannotUseItemIdForFolderId;}
// ErrorChangeKeyRequired is tested before ErrorChangeKeyRequiredForWriteOperations, yet the longer
// text never stops here, because == demands equal length.
// "ErrorChangeKeyRequiredForWriteOperations" fails this 56th comparison and matches on the next
// one, the 57th.
if(code=="ErrorChangeKeyRequired")
{return ResponseCode.ErrorChangeKeyRequired;}
if(code=="ErrorChangeKeyRequiredForWriteOperations")
{return ResponseCode.ErrorChangeKeyRequiredForWriteOperations;}
if(code=="ErrorConnectionFailed")
{return ResponseCode.ErrorConnectionFailed;}
if(code=="ErrorContentConversionFailed")
{return ResponseCode.ErrorContentConversionFailed;}
if(code=="ErrorCorruptData")
{return ResponseCode.ErrorCorruptData;}
if(code=="ErrorCreateItemAccessDenied")
{return ResponseCode.ErrorCreateItemAccessDenied;}
if(code=="ErrorCreateManagedFolderPartialCompletion")
{return ResponseCode.ErrorCreateManagedFolderPartialCompletion;}
if(code=="ErrorCreateSubfolderAccessDenied")
{return ResponseCode.ErrorCreateSubfolderAccessDenied;}
if(code=="ErrorCrossMailboxMoveCopy")
{return ResponseCode.ErrorCrossMailboxMoveCopy;}
if(code=="ErrorDataSizeLimitExceeded")
{return ResponseCode.ErrorDataSizeLimitExceeded;}
if(code=="ErrorDataSourceOperation")
{return ResponseCode.ErrorDataSourceOperation;}
if(code=="ErrorDelegateAlreadyExists")
{return ResponseCode.ErrorDelegateAlreadyExists;}
if(code=="ErrorDelegateCannotAddOwner")
{return ResponseCode.ErrorDelegateCannotAddOwner;}
if(code=="ErrorDelegateMissingConfiguration")
{return ResponseCode.ErrorDelegateMissingConfiguration;}
if(code=="ErrorDelegateNoUser")
{return ResponseCode.ErrorDelegateNoUser;}
if(code=="ErrorDelegateValidationFailed")
{return ResponseCode.ErrorDelegateValidationFailed;}
if(code=="ErrorDeleteDistinguishedFolder")
{return ResponseCode.ErrorDeleteDistinguishedFolder;}
if(code=="ErrorDeleteItemsFailed")
{return ResponseCode.ErrorDeleteItemsFailed;}
if(code=="ErrorDistinguishedUserNotSupported")
{return ResponseCode.ErrorDistinguishedUserNotSupported;}
if(code=="ErrorDuplicateInputFolderNames")
{return ResponseCode.ErrorDuplicateInputFolderNames;}
if(code=="ErrorDuplicateUserIdsSpecified")
{return ResponseCode.ErrorDuplicateUserIdsSpecified;}
if(code=="ErrorEmailAddressMismatch")
{return ResponseCode.ErrorEmailAddressMismatch;}
if(code=="ErrorEventNotFound")
{return ResponseCode.ErrorEventNotFound;}
if(code=="ErrorExpiredSubscription")
{return ResponseCode.ErrorExpiredSubscription;}
if(code=="ErrorFolderCorrupt")
{return ResponseCode.ErrorFolderCorrupt;}
if(code=="ErrorFolderExists")
{return ResponseCode.ErrorFolderExists;}
if(code=="ErrorFolderNotFound")
{return ResponseCode.ErrorFolderNotFound;}
// The literal is compared letter for letter as written, so only the exact spelling tested here
// yields this member. A text spelled any other way fails every branch and quietly becomes the
// fallback member rather than raising an exception.
if(code=="ErrorFolderPropertRequestFailed")
{return ResponseCode.ErrorFolderPropertRequestFailed;}
// ErrorFolderSave, ErrorFolderSaveFailed and ErrorFolderSavePropertyError are three separate
// members. The shortest is tested first, but that is harmless because matching is whole-string.
// "ErrorFolderSaveFailed" passes over this 84th comparison and returns on the 85th.
if(code=="ErrorFolderSave")
{return ResponseCode.ErrorFolderSave;}
if(code=="ErrorFolderSaveFailed")
{return ResponseCode.ErrorFolderSaveFailed;}
if(code=="ErrorFolderSavePropertyError")
{return ResponseCode.ErrorFolderSavePropertyError;}
if(code=="ErrorFreeBusyGenerationFailed")
{return ResponseCode.ErrorFreeBusyGenerationFailed;}
if(code=="ErrorGetServerSecurityDescriptorFailed")
{return ResponseCode.ErrorGetServerSecurityDescriptorFailed;}
if(code=="ErrorImpersonateUserDenied")
{return ResponseCode.ErrorImpersonateUserDenied;}
if(code=="ErrorImpersonationDenied")
{return ResponseCode.ErrorImpersonationDenied;}
if(code=="ErrorImpersonationFailed")
{return ResponseCode.ErrorImpersonationFailed;}
if(code=="ErrorIncorrectSchemaVersion")
{return ResponseCode.ErrorIncorrectSchemaVersion;}
if(code=="ErrorIncorrectUpdatePropertyCount")
{return ResponseCode.ErrorIncorrectUpdatePropertyCount;}
if(code=="ErrorIndividualMailboxLimitReached")
{return ResponseCode.ErrorIndividualMailboxLimitReached;}
if(code=="ErrorInsufficientResources")
{return ResponseCode.ErrorInsufficientResources;}
if(code=="ErrorInternalServerError")
{return ResponseCode.ErrorInternalServerError;}
if(code=="ErrorInternalServerTransientError")
{return ResponseCode.ErrorInternalServerTransientError;}
if(code=="ErrorInvalidAccessLevel")
{return ResponseCode.ErrorInvalidAccessLevel;}
if(code=="ErrorInvalidAttachmentId")
{return ResponseCode.ErrorInvalidAttachmentId;}
if(code=="ErrorInvalidAttachmentSubfilter")
{return ResponseCode.ErrorInvalidAttachmentSubfilter;}
if(code=="ErrorInvalidAttachmentSubfilterTextFilter")
{return ResponseCode.ErrorInvalidAttachmentSubfilterTextFilter;}
if(code=="ErrorInvalidAuthorizationContext")
{return ResponseCode.ErrorInvalidAuthorizationContext;}
if(code=="ErrorInvalidChangeKey")
{return ResponseCode.ErrorInvalidChangeKey;}
if(code=="ErrorInvalidClientSecurityContext")
{return ResponseCode.ErrorInvalidClientSecurityContext;}
if(code=="ErrorInvalidCompleteDate")
{return ResponseCode.ErrorInvalidCompleteDate;}
if(code=="ErrorInvalidCrossForestCredentials")
{return ResponseCode.ErrorInvalidCrossForestCredentials;}
if(code=="ErrorInvalidDelegatePermission")
{return ResponseCode.ErrorInvalidDelegatePermission;}
if(code=="ErrorInvalidDelegateUserId")
{return ResponseCode.ErrorInvalidDelegateUserId;}
if(code=="ErrorInvalidExchangeImpersonationHeaderData")
{return ResponseCode.ErrorInvalidExchangeImpersonationHeaderData;}
if(code=="ErrorInvalidExcludesRestriction")
{return ResponseCode.ErrorInvalidExcludesRestriction;}
if(code=="ErrorInvalidExpressionTypeForSubFilter")
{return ResponseCode.ErrorInvalidExpressionTypeForSubFilter;}
if(code=="ErrorInvalidExtendedProperty")
{return ResponseCode.ErrorInvalidExtendedProperty;}
if(code=="ErrorInvalidExtendedPropertyValue")
{return ResponseCode.ErrorInvalidExtendedPropertyValue;}
if(code=="ErrorInvalidFolderId")
{return ResponseCode.ErrorInvalidFolderId;}
if(code=="ErrorInvalidFolderTypeForOperation")
{return ResponseCode.ErrorInvalidFolderTypeForOperation;}
if(code=="ErrorInvalidFractionalPagingParameters")
{return ResponseCode.ErrorInvalidFractionalPagingParameters;}
if(code=="ErrorInvalidFreeBusyViewType")
{return ResponseCode.ErrorInvalidFreeBusyViewType;}
// ErrorInvalidId heads a group of ten literals that begin with the same text. Whole-string
// matching lets the short one come first without capturing the rest. "ErrorInvalidIdEmpty" fails
// here at comparison 118 and matches on 119. "ErrorInvalidIdXml" matches at the end of the group,
// on 127.
if(code=="ErrorInvalidId")
{return ResponseCode.ErrorInvalidId;}
if(code=="ErrorInvalidIdEmpty")
{return ResponseCode.ErrorInvalidIdEmpty;}
if(code=="ErrorInvalidIdMalformed")
{return ResponseCode.ErrorInvalidIdMalformed;}
if(code=="ErrorInvalidIdMalformedEwsLegacyIdFormat")
{return ResponseCode.ErrorInvalidIdMalformedEwsLegacyIdFormat;}
if(code=="ErrorInvalidIdMonikerTooLong")
{return ResponseCode.ErrorInvalidIdMonikerTooLong;}
if(code=="ErrorInvalidIdNotAnItemAttachmentId")
{return ResponseCode.ErrorInvalidIdNotAnItemAttachmentId;}
if(code=="ErrorInvalidIdReturnedByResolveNames")
{return ResponseCode.ErrorInvalidIdReturnedByResolveNames;}
if(code=="ErrorInvalidIdStoreObjectIdTooLong")
{return ResponseCode.ErrorInvalidIdStoreObjectIdTooLong;}
if(code=="ErrorInvalidIdTooManyAttachmentLevels")
{return ResponseCode.ErrorInvalidIdTooManyAttachmentLevels;}
if(code=="ErrorInvalidIdXml")
{return ResponseCode.ErrorInvalidIdXml;}
if(code=="ErrorInvalidIndexedPagingParameters")
{return ResponseCode.ErrorInvalidIndexedPagingParameters;}
if(code=="ErrorInvalidInternetHeaderChildNodes")
{return ResponseCode.ErrorInvalidInternetHeaderChildNodes;}
// Nine consecutive literals begin with ErrorInvalidItemForOperation. A tenth,
// ErrorInvalidItemForOperationArchiveItem, is tested much later, on comparison 355. Its position
// there does not change its result, only its cost. Within this group, CreateItem and
// CreateItemAttachment are told apart by length, as in the other prefix pairs.
if(code=="ErrorInvalidItemForOperationAcceptItem")
{return ResponseCode.ErrorInvalidItemForOperationAcceptItem;}
if(code=="ErrorInvalidItemForOperationCancelItem")
{return ResponseCode.ErrorInvalidItemForOperationCancelItem;}
if(code=="ErrorInvalidItemForOperationCreateItem")
{return ResponseCode.ErrorInvalidItemForOperationCreateItem;}
if(code=="ErrorInvalidItemForOperationCreateItemAttachment")
{return ResponseCode.ErrorInvalidItemForOperationCreateItemAttachment;}
if(code=="ErrorInvalidItemForOperationDeclineItem")
{return ResponseCode.ErrorInvalidItemForOperationDeclineItem;}
if(code=="ErrorInvalidItemForOperationExpandDL")
{return ResponseCode.ErrorInvalidItemForOperationExpandDL;}
if(code=="ErrorInvalidItemForOperationRemoveItem")
{return ResponseCode.ErrorInvalidItemForOperationRemoveItem;}
if(code=="ErrorInvalidItemForOperationSendItem")
{return ResponseCode.ErrorInvalidItemForOperationSendItem;}
if(code=="ErrorInvalidItemForOperationTentative")
{return ResponseCode.ErrorInvalidItemForOperationTentative;}
if(code=="ErrorInvalidManagedFolderProperty")
{return ResponseCode.ErrorInvalidManagedFolderProperty;}
if(code=="ErrorInvalidManagedFolderQuota")
{return ResponseCode.ErrorInvalidManagedFolderQuota;}
if(code=="ErrorInvalidManagedFolderSize")
{return ResponseCode.ErrorInvalidManagedFolderSize;}
if(code=="ErrorInvalidMergedFreeBusyInterval")
{return ResponseCode.ErrorInvalidMergedFreeBusyInterval;}
if(code=="ErrorInvalidNameForNameResolution")
{return ResponseCode.ErrorInvalidNameForNameResolution;}
if(code=="ErrorInvalidNetworkServiceContext")
{return ResponseCode.ErrorInvalidNetworkServiceContext;}
if(code=="ErrorInvalidOofParameter")
{return ResponseCode.ErrorInvalidOofParameter;}
if(code=="ErrorInvalidOperation")
{return ResponseCode.ErrorInvalidOperation;}
if(code=="ErrorInvalidPagingMaxRows")
{return ResponseCode.ErrorInvalidPagingMaxRows;}
if(code=="ErrorInvalidParentFolder")
{return ResponseCode.ErrorInvalidParentFolder;}
if(code=="ErrorInvalidPercentCompleteValue")
{return ResponseCode.ErrorInvalidPercentCompleteValue;}
if(code=="ErrorInvalidPermissionSettings")
{return ResponseCode.ErrorInvalidPermissionSettings;}
if(code=="ErrorInvalidPropertyAppend")
{return ResponseCode.ErrorInvalidPropertyAppend;}
if(code=="ErrorInvalidPropertyDelete")
{return ResponseCode.ErrorInvalidPropertyDelete;}
if(code=="ErrorInvalidPropertyForExists")
{return ResponseCode.ErrorInvalidPropertyForExists;}
if(code=="ErrorInvalidPropertyForOperation")
{return ResponseCode.ErrorInvalidPropertyForOperation;}
if(code=="ErrorInvalidPropertyRequest")
{return ResponseCode.ErrorInvalidPropertyRequest;}
if(code=="ErrorInvalidPropertySet")
{return ResponseCode.ErrorInvalidPropertySet;}
if(code=="ErrorInvalidPropertyUpdateSentMessage")
{return ResponseCode.ErrorInvalidPropertyUpdateSentMessage;}
if(code=="ErrorInvalidProxySecurityContext")
{return ResponseCode.ErrorInvalidProxySecurityContext;}
if(code=="ErrorInvalidPullSubscriptionId")
{return ResponseCode.ErrorInvalidPullSubscriptionId;}
if(code=="ErrorInvalidPushSubscriptionUrl")
{return ResponseCode.ErrorInvalidPushSubscriptionUrl;}
if(code=="ErrorInvalidRecipients")
{return ResponseCode.ErrorInvalidRecipients;}
// ErrorInvalidRecipientSubfilter and the three longer literals after it share one prefix. Each
// returns its own member. Because the short literal is tested first and matching is whole-string,
// the longer texts continue past it to their own branches.
if(code=="ErrorInvalidRecipientSubfilter")
{return ResponseCode.ErrorInvalidRecipientSubfilter;}
if(code=="ErrorInvalidRecipientSubfilterComparison")
{return ResponseCode.ErrorInvalidRecipientSubfilterComparison;}
if(code=="ErrorInvalidRecipientSubfilterOrder")
{return ResponseCode.ErrorInvalidRecipientSubfilterOrder;}
if(code=="ErrorInvalidRecipientSubfilterTextFilter")
{return ResponseCode.ErrorInvalidRecipientSubfilterTextFilter;}
if(code=="ErrorInvalidReferenceItem")
{return ResponseCode.ErrorInvalidReferenceItem;}
if(code=="ErrorInvalidRequest")
{return ResponseCode.ErrorInvalidRequest;}
if(code=="ErrorInvalidRestriction")
{return ResponseCode.ErrorInvalidRestriction;}
if(code=="ErrorInvalidRoutingType")
{return ResponseCode.ErrorInvalidRoutingType;}
if(code=="ErrorInvalidScheduledOofDuration")
{return ResponseCode.ErrorInvalidScheduledOofDuration;}
if(code=="ErrorInvalidSecurityDescriptor")
{return ResponseCode.ErrorInvalidSecurityDescriptor;}
if(code=="ErrorInvalidSendItemSaveSettings")
{return ResponseCode.ErrorInvalidSendItemSaveSettings;}
if(code=="ErrorInvalidSerializedAccessToken")
{return ResponseCode.ErrorInvalidSerializedAccessToken;}
if(code=="ErrorInvalidServerVersion")
{return ResponseCode.ErrorInvalidServerVersion;}
if(code=="ErrorInvalidSid")
{return ResponseCode.ErrorInvalidSid;}
if(code=="ErrorInvalidSmtpAddress")
{return ResponseCode.ErrorInvalidSmtpAddress;}
// ErrorInvalidSubfilterType and the NotAttendeeType and NotRecipientType literals that follow are
// three distinct members. A text ending anywhere other than at the exact end of one of these
// literals matches none of them.
if(code=="ErrorInvalidSubfilterType")
{return ResponseCode.ErrorInvalidSubfilterType;}
if(code=="ErrorInvalidSubfilterTypeNotAttendeeType")
{return ResponseCode.ErrorInvalidSubfilterTypeNotAttendeeType;}
if(code=="ErrorInvalidSubfilterTypeNotRecipientType")
{return ResponseCode.ErrorInvalidSubfilterTypeNotRecipientType;}
if(code=="ErrorInvalidSubscription")
{return ResponseCode.ErrorInvalidSubscription;}
if(code=="ErrorInvalidSubscriptionRequest")
{return ResponseCode.ErrorInvalidSubscriptionRequest;}
if(code=="ErrorInvalidSyncStateData")
{return ResponseCode.ErrorInvalidSyncStateData;}
if(code=="ErrorInvalidTimeInterval")
{return ResponseCode.ErrorInvalidTimeInterval;}
if(code=="ErrorInvalidUserInfo")
{return ResponseCode.ErrorInvalidUserInfo;}
if(code=="ErrorInvalidUserOofSettings")
{return ResponseCode.ErrorInvalidUserOofSettings;}
if(code=="ErrorInvalidUserPrincipalName")
{return ResponseCode.ErrorInvalidUserPrincipalName;}
if(code=="ErrorInvalidUserSid")
{return ResponseCode.ErrorInvalidUserSid;}
// The trailing capitals must match exactly. "ErrorInvalidUserSidMissingUpn" fails here and is not
// caught by the shorter ErrorInvalidUserSid branch just above either, so it ends at the fallback
// member.
if(code=="ErrorInvalidUserSidMissingUPN")
{return ResponseCode.ErrorInvalidUserSidMissingUPN;}
if(code=="ErrorInvalidValueForProperty")
{return ResponseCode.ErrorInvalidValueForProperty;}
if(code=="ErrorInvalidWatermark")
{return ResponseCode.ErrorInvalidWatermark;}
if(code=="ErrorIrresolvableConflict")
{return ResponseCode.ErrorIrresolvableConflict;}
if(code=="ErrorItemCorrupt")
{return ResponseCode.ErrorItemCorrupt;}
// Worked cost example: "ErrorItemNotFound" is reached after 192 failed comparisons and returns on
// the 193rd. Cost grows with a branch's position, because every branch above it is tested first
// for each call.
if(code=="ErrorItemNotFound")
{return ResponseCode.ErrorItemNotFound;}
if(code=="ErrorItemPropertyRequestFailed")
{return ResponseCode.ErrorItemPropertyRequestFailed;}
// ErrorItemSave and ErrorItemSavePropertyError are separate members in the same prefix pattern as
// the folder-save literals above. The short literal comes first and cannot capture the longer
// text.
if(code=="ErrorItemSave")
{return ResponseCode.ErrorItemSave;}
if(code=="ErrorItemSavePropertyError")
{return ResponseCode.ErrorItemSavePropertyError;}
if(code=="ErrorLegacyMailboxFreeBusyViewTypeNotMerged")
{return ResponseCode.ErrorLegacyMailboxFreeBusyViewTypeNotMerged;}
if(code=="ErrorLocalServerObjectNotFound")
{return ResponseCode.ErrorLocalServerObjectNotFound;}
if(code=="ErrorLogonAsNetworkServiceFailed")
{return ResponseCode.ErrorLogonAsNetworkServiceFailed;}
if(code=="ErrorMailboxConfiguration")
{return ResponseCode.ErrorMailboxConfiguration;}
if(code=="ErrorMailboxDataArrayEmpty")
{return ResponseCode.ErrorMailboxDataArrayEmpty;}
if(code=="ErrorMailboxDataArrayTooBig")
{return ResponseCode.ErrorMailboxDataArrayTooBig;}
if(code=="ErrorMailboxLogonFailed")
{return ResponseCode.ErrorMailboxLogonFailed;}
if(code=="ErrorMailboxMoveInProgress")
{return ResponseCode.ErrorMailboxMoveInProgress;}
if(code=="ErrorMailboxStoreUnavailable")
{return ResponseCode.ErrorMailboxStoreUnavailable;}
if(code=="ErrorMailRecipientNotFound")
{return ResponseCode.ErrorMailRecipientNotFound;}
if(code=="ErrorManagedFolderAlreadyExists")
{return ResponseCode.ErrorManagedFolderAlreadyExists;}
if(code=="ErrorManagedFolderNotFound")
{return ResponseCode.ErrorManagedFolderNotFound;}
if(code=="ErrorManagedFoldersRootFailure")
{return ResponseCode.ErrorManagedFoldersRootFailure;}
if(code=="ErrorMeetingSuggestionGenerationFailed")
{return ResponseCode.ErrorMeetingSuggestionGenerationFailed;}
if(code=="ErrorMessageDispositionRequired")
{return ResponseCode.ErrorMessageDispositionRequired;}
if(code=="ErrorMessageSizeExceeded")
{return ResponseCode.ErrorMessageSizeExceeded;}
if(code=="ErrorMimeContentConversionFailed")
{return ResponseCode.ErrorMimeContentConversionFailed;}
if(code=="ErrorMimeContentInvalid")
{return ResponseCode.ErrorMimeContentInvalid;}
if(code=="ErrorMimeContentInvalidBase64String")
{return ResponseCode.ErrorMimeContentInvalidBase64String;}
if(code=="ErrorMissingArgument")
{return ResponseCode.ErrorMissingArgument;}
if(code=="ErrorMissingEmailAddress")
{return ResponseCode.ErrorMissingEmailAddress;}
if(code=="ErrorMissingEmailAddressForManagedFolder")
{return ResponseCode.ErrorMissingEmailAddressForManagedFolder;}
if(code=="ErrorMissingInformationEmailAddress")
{return ResponseCode.ErrorMissingInformationEmailAddress;}
if(code=="ErrorMissingInformationReferenceItemId")
{return ResponseCode.ErrorMissingInformationReferenceItemId;}
if(code=="ErrorMissingItemForCreateItemAttachment")
{return ResponseCode.ErrorMissingItemForCreateItemAttachment;}
if(code=="ErrorMissingManagedFolderId")
{return ResponseCode.ErrorMissingManagedFolderId;}
if(code=="ErrorMissingRecipients")
{return ResponseCode.ErrorMissingRecipients;}
if(code=="ErrorMissingUserIdInformation")
{return ResponseCode.ErrorMissingUserIdInformation;}
if(code=="ErrorMoreThanOneAccessModeSpecified")
{return ResponseCode.ErrorMoreThanOneAccessModeSpecified;}
if(code=="ErrorMoveCopyFailed")
{return ResponseCode.ErrorMoveCopyFailed;}
if(code=="ErrorMoveDistinguishedFolder")
{return ResponseCode.ErrorMoveDistinguishedFolder;}
if(code=="ErrorNameResolutionMultipleResults")
{return ResponseCode.ErrorNameResolutionMultipleResults;}
if(code=="ErrorNameResolutionNoMailbox")
{return ResponseCode.ErrorNameResolutionNoMailbox;}
if(code=="ErrorNameResolutionNoResults")
{return ResponseCode.ErrorNameResolutionNoResults;}
if(code=="ErrorNoCalendar")
{return ResponseCode.ErrorNoCalendar;}
// The three NoDestinationCASDueTo literals share a prefix and carry capitals that must match
// exactly. Each returns its own member. A text with different capitalisation in the abbreviations
// reaches the fallback member.
if(code=="ErrorNoDestinationCASDueToKerberosRequirements")
{return ResponseCode.ErrorNoDestinationCASDueToKerberosRequirements;}
if(code=="ErrorNoDestinationCASDueToSSLRequirements")
{return ResponseCode.ErrorNoDestinationCASDueToSSLRequirements;}
if(code=="ErrorNoDestinationCASDueToVersionMismatch")
{return ResponseCode.ErrorNoDestinationCASDueToVersionMismatch;}
if(code=="ErrorNoFolderClassOverride")
{return ResponseCode.ErrorNoFolderClassOverride;}
if(code=="ErrorNoFreeBusyAccess")
{return ResponseCode.ErrorNoFreeBusyAccess;}
if(code=="ErrorNonExistentMailbox")
{return ResponseCode.ErrorNonExistentMailbox;}
if(code=="ErrorNonPrimarySmtpAddress")
{return ResponseCode.ErrorNonPrimarySmtpAddress;}
if(code=="ErrorNoPropertyTagForCustomProperties")
{return ResponseCode.ErrorNoPropertyTagForCustomProperties;}
if(code=="ErrorNoPublicFolderReplicaAvailable")
{return ResponseCode.ErrorNoPublicFolderReplicaAvailable;}
if(code=="ErrorNoRespondingCASInDestinationSite")
{return ResponseCode.ErrorNoRespondingCASInDestinationSite;}
if(code=="ErrorNotDelegate")
{return ResponseCode.ErrorNotDelegate;}
if(code=="ErrorNotEnoughMemory")
{return ResponseCode.ErrorNotEnoughMemory;}
if(code=="ErrorObjectTypeChanged")
{return ResponseCode.ErrorObjectTypeChanged;}
if(code=="ErrorOccurrenceCrossingBoundary")
{return ResponseCode.ErrorOccurrenceCrossingBoundary;}
if(code=="ErrorOccurrenceTimeSpanTooBig")
{return ResponseCode.ErrorOccurrenceTimeSpanTooBig;}
if(code=="ErrorOperationNotAllowedWithPublicFolderRoot")
{return ResponseCode.ErrorOperationNotAllowedWithPublicFolderRoot;}
if(code=="ErrorParentFolderIdRequired")
{return ResponseCode.ErrorParentFolderIdRequired;}
if(code=="ErrorParentFolderNotFound")
{return ResponseCode.ErrorParentFolderNotFound;}
if(code=="ErrorPasswordChangeRequired")
{return ResponseCode.ErrorPasswordChangeRequired;}
if(code=="ErrorPasswordExpired")
{return ResponseCode.ErrorPasswordExpired;}
if(code=="ErrorPropertyUpdate")
{return ResponseCode.ErrorPropertyUpdate;}
if(code=="ErrorPropertyValidationFailure")
{return ResponseCode.ErrorPropertyValidationFailure;}
if(code=="ErrorProxiedSubscriptionCallFailure")
{return ResponseCode.ErrorProxiedSubscriptionCallFailure;}
if(code=="ErrorProxyCallFailed")
{return ResponseCode.ErrorProxyCallFailed;}
if(code=="ErrorProxyGroupSidLimitExceeded")
{return ResponseCode.ErrorProxyGroupSidLimitExceeded;}
if(code=="ErrorProxyRequestNotAllowed")
{return ResponseCode.ErrorProxyRequestNotAllowed;}
if(code=="ErrorProxyRequestProcessingFailed")
{return ResponseCode.ErrorProxyRequestProcessingFailed;}
if(code=="ErrorProxyTokenExpired")
{return ResponseCode.ErrorProxyTokenExpired;}
if(code=="ErrorPublicFolderRequestProcessingFailed")
{return ResponseCode.ErrorPublicFolderRequestProcessingFailed;}
if(code=="ErrorPublicFolderServerNotFound")
{return ResponseCode.ErrorPublicFolderServerNotFound;}
if(code=="ErrorQueryFilterTooLong")
{return ResponseCode.ErrorQueryFilterTooLong;}
if(code=="ErrorQuotaExceeded")
{return ResponseCode.ErrorQuotaExceeded;}
if(code=="ErrorReadEventsFailed")
{return ResponseCode.ErrorReadEventsFailed;}
if(code=="ErrorReadReceiptNotPending")
{return ResponseCode.ErrorReadReceiptNotPending;}
if(code=="ErrorRecurrenceEndDateTooBig")
{return ResponseCode.ErrorRecurrenceEndDateTooBig;}
if(code=="ErrorRecurrenceHasNoOccurrence")
{return ResponseCode.ErrorRecurrenceHasNoOccurrence;}
if(code=="ErrorRemoveDelegatesFailed")
{return ResponseCode.ErrorRemoveDelegatesFailed;}
if(code=="ErrorRequestAborted")
{return ResponseCode.ErrorRequestAborted;}
if(code=="ErrorRequestStreamTooBig")
{return ResponseCode.ErrorRequestStreamTooBig;}
if(code=="ErrorRequiredPropertyMissing")
{return ResponseCode.ErrorRequiredPropertyMissing;}
if(code=="ErrorResolveNamesInvalidFolderType")
{return ResponseCode.ErrorResolveNamesInvalidFolderType;}
if(code=="ErrorResolveNamesOnlyOneContactsFolderAllowed")
{return ResponseCode.ErrorResolveNamesOnlyOneContactsFolderAllowed;}
if(code=="ErrorResponseSchemaValidation")
{return ResponseCode.ErrorResponseSchemaValidation;}
if(code=="ErrorRestrictionTooComplex")
{return ResponseCode.ErrorRestrictionTooComplex;}
if(code=="ErrorRestrictionTooLong")
{return ResponseCode.ErrorRestrictionTooLong;}
if(code=="ErrorResultSetTooBig")
{return ResponseCode.ErrorResultSetTooBig;}
if(code=="ErrorSavedItemFolderNotFound")
{return ResponseCode.ErrorSavedItemFolderNotFound;}
if(code=="ErrorSchemaValidation")
{return ResponseCode.ErrorSchemaValidation;}
if(code=="ErrorSearchFolderNotInitialized")
{return ResponseCode.ErrorSearchFolderNotInitialized;}
if(code=="ErrorSendAsDenied")
{return ResponseCode.ErrorSendAsDenied;}
if(code=="ErrorSendMeetingCancellationsRequired")
{return ResponseCode.ErrorSendMeetingCancellationsRequired;}
if(code=="ErrorSendMeetingInvitationsOrCancellationsRequired")
{return ResponseCode.ErrorSendMeetingInvitationsOrCancellationsRequired;}
if(code=="ErrorSendMeetingInvitationsRequired")
{return ResponseCode.ErrorSendMeetingInvitationsRequired;}
if(code=="ErrorSentMeetingRequestUpdate")
{return ResponseCode.ErrorSentMeetingRequestUpdate;}
if(code=="ErrorSentTaskRequestUpdate")
{return ResponseCode.ErrorSentTaskRequestUpdate;}
if(code=="ErrorServerBusy")
{return ResponseCode.ErrorServerBusy;}
if(code=="ErrorServiceDiscoveryFailed")
{return ResponseCode.ErrorServiceDiscoveryFailed;}
if(code=="ErrorStaleObject")
{return ResponseCode.ErrorStaleObject;}
if(code=="ErrorSubscriptionAccessDenied")
{return ResponseCode.ErrorSubscriptionAccessDenied;}
if(code=="ErrorSubscriptionDelegateAccessNotSupported")
{return ResponseCode.ErrorSubscriptionDelegateAccessNotSupported;}
if(code=="ErrorSubscriptionNotFound")
{return ResponseCode.ErrorSubscriptionNotFound;}
if(code=="ErrorSyncFolderNotFound")
{return ResponseCode.ErrorSyncFolderNotFound;}
if(code=="ErrorTimeIntervalTooBig")
{return ResponseCode.ErrorTimeIntervalTooBig;}
if(code=="ErrorTimeoutExpired")
{return ResponseCode.ErrorTimeoutExpired;}
if(code=="ErrorToFolderNotFound")
{return ResponseCode.ErrorToFolderNotFound;}
if(code=="ErrorTokenSerializationDenied")
{return ResponseCode.ErrorTokenSerializationDenied;}
if(code=="ErrorUnableToGetUserOofSettings")
{return ResponseCode.ErrorUnableToGetUserOofSettings;}
if(code=="ErrorUnsupportedCulture")
{return ResponseCode.ErrorUnsupportedCulture;}
if(code=="ErrorUnsupportedMapiPropertyType")
{return ResponseCode.ErrorUnsupportedMapiPropertyType;}
if(code=="ErrorUnsupportedMimeConversion")
{return ResponseCode.ErrorUnsupportedMimeConversion;}
if(code=="ErrorUnsupportedPathForQuery")
{return ResponseCode.ErrorUnsupportedPathForQuery;}
if(code=="ErrorUnsupportedPathForSortGroup")
{return ResponseCode.ErrorUnsupportedPathForSortGroup;}
if(code=="ErrorUnsupportedPropertyDefinition")
{return ResponseCode.ErrorUnsupportedPropertyDefinition;}
if(code=="ErrorUnsupportedQueryFilter")
{return ResponseCode.ErrorUnsupportedQueryFilter;}
if(code=="ErrorUnsupportedRecurrence")
{return ResponseCode.ErrorUnsupportedRecurrence;}
if(code=="ErrorUnsupportedSubFilter")
{return ResponseCode.ErrorUnsupportedSubFilter;}
if(code=="ErrorUnsupportedTypeForConversion")
{return ResponseCode.ErrorUnsupportedTypeForConversion;}
if(code=="ErrorUpdateDelegatesFailed")
{return ResponseCode.ErrorUpdateDelegatesFailed;}
if(code=="ErrorUpdatePropertyMismatch")
{return ResponseCode.ErrorUpdatePropertyMismatch;}
if(code=="ErrorVirusDetected")
{return ResponseCode.ErrorVirusDetected;}
if(code=="ErrorVirusMessageDeleted")
{return ResponseCode.ErrorVirusMessageDeleted;}
if(code=="ErrorVoiceMailNotImplemented")
{return ResponseCode.ErrorVoiceMailNotImplemented;}
if(code=="ErrorWebRequestInInvalidState")
{return ResponseCode.ErrorWebRequestInInvalidState;}
if(code=="ErrorWin32InteropError")
{return ResponseCode.ErrorWin32InteropError;}
if(code=="ErrorWorkingHoursSaveFailed")
{return ResponseCode.ErrorWorkingHoursSaveFailed;}
// This is the last branch of the alphabetical run that begins after NoError.
// "ErrorWorkingHoursXmlMalformed" resolves on the 317th comparison.
if(code=="ErrorWorkingHoursXmlMalformed")
{return ResponseCode.ErrorWorkingHoursXmlMalformed;}
// From here the literals no longer continue the alphabetical order above;
// ErrorArchiveFolderPathCreation follows ErrorWorkingHoursXmlMalformed. Results are unaffected,
// because each branch returns the member spelled like its literal. Finding whether a text already
// has a branch does mean searching the whole method rather than one alphabetical spot.
if(code=="ErrorArchiveFolderPathCreation")
{return ResponseCode.ErrorArchiveFolderPathCreation;}
if(code=="ErrorArchiveMailboxNotEnabled")
{return ResponseCode.ErrorArchiveMailboxNotEnabled;}
if(code=="ErrorArchiveMailboxServiceDiscoveryFailed")
{return ResponseCode.ErrorArchiveMailboxServiceDiscoveryFailed;}
// The four IsCancelledFor literals follow the same Accept, Decline, Remove, Tentative pattern as
// the IsDelegatedFor and IsOrganizerFor groups far above. They return their own members, so the
// distance between the groups has no effect on results.
if(code=="ErrorCalendarIsCancelledForAccept")
{return ResponseCode.ErrorCalendarIsCancelledForAccept;}
if(code=="ErrorCalendarIsCancelledForDecline")
{return ResponseCode.ErrorCalendarIsCancelledForDecline;}
if(code=="ErrorCalendarIsCancelledForRemove")
{return ResponseCode.ErrorCalendarIsCancelledForRemove;}
if(code=="ErrorCalendarIsCancelledForTentative")
{return ResponseCode.ErrorCalendarIsCancelledForTentative;}
if(code=="ErrorCallerIsInvalidADAccount")
{return ResponseCode.ErrorCallerIsInvalidADAccount;}
if(code=="ErrorCannotArchiveCalendarContactTaskFolderException")
{return ResponseCode.ErrorCannotArchiveCalendarContactTaskFolderException;}
if(code=="ErrorCannotArchiveItemsInPublicFolders")
{return ResponseCode.ErrorCannotArchiveItemsInPublicFolders;}
if(code=="ErrorCannotArchiveItemsInArchiveMailbox")
{return ResponseCode.ErrorCannotArchiveItemsInArchiveMailbox;}
if(code=="ErrorCannotDisableMandatoryExtension")
{return ResponseCode.ErrorCannotDisableMandatoryExtension;}
if(code=="ErrorCannotGetSourceFolderPath")
{return ResponseCode.ErrorCannotGetSourceFolderPath;}
if(code=="ErrorCannotGetExternalEcpUrl")
{return ResponseCode.ErrorCannotGetExternalEcpUrl;}
if(code=="ErrorCannotEmptyFolder")
{return ResponseCode.ErrorCannotEmptyFolder;}
if(code=="ErrorCannotSpecifySearchFolderAsSourceFolder")
{return ResponseCode.ErrorCannotSpecifySearchFolderAsSourceFolder;}
if(code=="ErrorClientDisconnected")
{return ResponseCode.ErrorClientDisconnected;}
if(code=="ErrorClientIntentInvalidStateDefinition")
{return ResponseCode.ErrorClientIntentInvalidStateDefinition;}
if(code=="ErrorClientIntentNotFound")
{return ResponseCode.ErrorClientIntentNotFound;}
if(code=="ErrorContainsFilterWrongType")
{return ResponseCode.ErrorContainsFilterWrongType;}
if(code=="ErrorContentIndexingNotEnabled")
{return ResponseCode.ErrorContentIndexingNotEnabled;}
if(code=="ErrorCrossSiteRequest")
{return ResponseCode.ErrorCrossSiteRequest;}
if(code=="ErrorDeleteUnifiedMessagingPromptFailed")
{return ResponseCode.ErrorDeleteUnifiedMessagingPromptFailed;}
if(code=="ErrorDistributionListMemberNotExist")
{return ResponseCode.ErrorDistributionListMemberNotExist;}
if(code=="ErrorExceededConnectionCount")
{return ResponseCode.ErrorExceededConnectionCount;}
if(code=="ErrorExceededSubscriptionCount")
{return ResponseCode.ErrorExceededSubscriptionCount;}
if(code=="ErrorExceededFindCountLimit")
{return ResponseCode.ErrorExceededFindCountLimit;}
if(code=="ErrorExtensionNotFound")
{return ResponseCode.ErrorExtensionNotFound;}
if(code=="ErrorImContactLimitReached")
{return ResponseCode.ErrorImContactLimitReached;}
if(code=="ErrorImGroupDisplayNameAlreadyExists")
{return ResponseCode.ErrorImGroupDisplayNameAlreadyExists;}
if(code=="ErrorImGroupLimitReached")
{return ResponseCode.ErrorImGroupLimitReached;}
if(code=="ErrorInvalidArgument")
{return ResponseCode.ErrorInvalidArgument;}
if(code=="ErrorInvalidContactEmailAddress")
{return ResponseCode.ErrorInvalidContactEmailAddress;}
if(code=="ErrorInvalidContactEmailIndex")
{return ResponseCode.ErrorInvalidContactEmailIndex;}
if(code=="ErrorInvalidImContactId")
{return ResponseCode.ErrorInvalidImContactId;}
if(code=="ErrorInvalidImDistributionGroupSmtpAddress")
{return ResponseCode.ErrorInvalidImDistributionGroupSmtpAddress;}
if(code=="ErrorInvalidImGroupId")
{return ResponseCode.ErrorInvalidImGroupId;}
if(code=="ErrorInvalidItemForOperationArchiveItem")
{return ResponseCode.ErrorInvalidItemForOperationArchiveItem;}
if(code=="ErrorInvalidLogonType")
{return ResponseCode.ErrorInvalidLogonType;}
if(code=="ErrorInvalidMailbox")
{return ResponseCode.ErrorInvalidMailbox;}
if(code=="ErrorInvalidPhoneCallId")
{return ResponseCode.ErrorInvalidPhoneCallId;}
if(code=="ErrorInvalidPhoneNumber")
{return ResponseCode.ErrorInvalidPhoneNumber;}
// The four retention-tag literals here are TypeMismatch, Invisible, Inheritance and IdGuid. One
// more retention-tag literal is tested only at the very end of the chain. The split changes how
// many comparisons each costs, not what they return.
if(code=="ErrorInvalidRetentionTagTypeMismatch")
{return ResponseCode.ErrorInvalidRetentionTagTypeMismatch;}
if(code=="ErrorInvalidRetentionTagInvisible")
{return ResponseCode.ErrorInvalidRetentionTagInvisible;}
if(code=="ErrorInvalidRetentionTagInheritance")
{return ResponseCode.ErrorInvalidRetentionTagInheritance;}
if(code=="ErrorInvalidRetentionTagIdGuid")
{return ResponseCode.ErrorInvalidRetentionTagIdGuid;}
// The SIP capitals in this literal must match exactly. "ErrorInvalidSipUri" fails every branch and
// returns the fallback member.
if(code=="ErrorInvalidSIPUri")
{return ResponseCode.ErrorInvalidSIPUri;}
if(code=="ErrorIPGatewayNotFound")
{return ResponseCode.ErrorIPGatewayNotFound;}
if(code=="ErrorMailboxHoldNotFound")
{return ResponseCode.ErrorMailboxHoldNotFound;}
if(code=="ErrorMailTipsDisabled")
{return ResponseCode.ErrorMailTipsDisabled;}
if(code=="ErrorMultiLegacyMailboxAccess")
{return ResponseCode.ErrorMultiLegacyMailboxAccess;}
if(code=="ErrorNoPublicFolderServerAvailable")
{return ResponseCode.ErrorNoPublicFolderServerAvailable;}
if(code=="ErrorPhoneNumberNotDialable")
{return ResponseCode.ErrorPhoneNumberNotDialable;}
if(code=="ErrorPromptPublishingOperationFailed")
{return ResponseCode.ErrorPromptPublishingOperationFailed;}
if(code=="ErrorPublicFolderMailboxDiscoveryFailed")
{return ResponseCode.ErrorPublicFolderMailboxDiscoveryFailed;}
if(code=="ErrorPublicFolderOperationFailed")
{return ResponseCode.ErrorPublicFolderOperationFailed;}
if(code=="ErrorPublicFolderSyncException")
{return ResponseCode.ErrorPublicFolderSyncException;}
if(code=="ErrorSubmissionQuotaExceeded")
{return ResponseCode.ErrorSubmissionQuotaExceeded;}
if(code=="ErrorSubscriptionUnsubscribed")
{return ResponseCode.ErrorSubscriptionUnsubscribed;}
// Seven consecutive literals begin with ErrorTeamMailbox, ending with
// ErrorTeamMailboxErrorUnknown. That last literal is an ordinary branch with its own member. It is
// not where unmatched text goes; unmatched text goes to the final return.
if(code=="ErrorTeamMailboxNotFound")
{return ResponseCode.ErrorTeamMailboxNotFound;}
if(code=="ErrorTeamMailboxNotLinkedToSharePoint")
{return ResponseCode.ErrorTeamMailboxNotLinkedToSharePoint;}
if(code=="ErrorTeamMailboxUrlValidationFailed")
{return ResponseCode.ErrorTeamMailboxUrlValidationFailed;}
if(code=="ErrorTeamMailboxNotAuthorizedOwner")
{return ResponseCode.ErrorTeamMailboxNotAuthorizedOwner;}
if(code=="ErrorTeamMailboxActiveToPendingDelete")
{return ResponseCode.ErrorTeamMailboxActiveToPendingDelete;}
if(code=="ErrorTeamMailboxFailedSendingNotifications")
{return ResponseCode.ErrorTeamMailboxFailedSendingNotifications;}
if(code=="ErrorTeamMailboxErrorUnknown")
{return ResponseCode.ErrorTeamMailboxErrorUnknown;}
if(code=="ErrorUnifiedMessagingDialPlanNotFound")
{return ResponseCode.ErrorUnifiedMessagingDialPlanNotFound;}
if(code=="ErrorUnifiedMessagingReportDataNotFound")
{return ResponseCode.ErrorUnifiedMessagingReportDataNotFound;}
if(code=="ErrorUnifiedMessagingPromptNotFound")
{return ResponseCode.ErrorUnifiedMessagingPromptNotFound;}
if(code=="ErrorUnifiedMessagingRequestFailed")
{return ResponseCode.ErrorUnifiedMessagingRequestFailed;}
if(code=="ErrorUnifiedMessagingServerNotFound")
{return ResponseCode.ErrorUnifiedMessagingServerNotFound;}
if(code=="ErrorUnableToRemoveImContactFromGroup")
{return ResponseCode.ErrorUnableToRemoveImContactFromGroup;}
if(code=="ErrorUserNotUnifiedMessagingEnabled")
{return ResponseCode.ErrorUserNotUnifiedMessagingEnabled;}
if(code=="ErrorValueOutOfRange")
{return ResponseCode.ErrorValueOutOfRange;}
// ErrorWrongServerVersion is tested just before ErrorWrongServerVersionDelegate.
// "ErrorWrongServerVersionDelegate" fails this 392nd comparison on length and matches on the
// 393rd.
if(code=="ErrorWrongServerVersion")
{return ResponseCode.ErrorWrongServerVersion;}
if(code=="ErrorWrongServerVersionDelegate")
{return ResponseCode.ErrorWrongServerVersionDelegate;}
if(code=="ErrorMissingInformationSharingFolderId")
{return ResponseCode.ErrorMissingInformationSharingFolderId;}
// SOAP is written in capitals in this literal, and only that exact casing yields this member.
if(code=="ErrorDuplicateSOAPHeader")
{return ResponseCode.ErrorDuplicateSOAPHeader;}
if(code=="ErrorSharingSynchronizationFailed")
{return ResponseCode.ErrorSharingSynchronizationFailed;}
if(code=="ErrorSharingNoExternalEwsAvailable")
{return ResponseCode.ErrorSharingNoExternalEwsAvailable;}
if(code=="ErrorFreeBusyDLLimitReached")
{return ResponseCode.ErrorFreeBusyDLLimitReached;}
if(code=="ErrorInvalidGetSharingFolderRequest")
{return ResponseCode.ErrorInvalidGetSharingFolderRequest;}
if(code=="ErrorNotAllowedExternalSharingByPolicy")
{return ResponseCode.ErrorNotAllowedExternalSharingByPolicy;}
if(code=="ErrorUserNotAllowedByPolicy")
{return ResponseCode.ErrorUserNotAllowedByPolicy;}
if(code=="ErrorPermissionNotAllowedByPolicy")
{return ResponseCode.ErrorPermissionNotAllowedByPolicy;}
if(code=="ErrorOrganizationNotFederated")
{return ResponseCode.ErrorOrganizationNotFederated;}
if(code=="ErrorMailboxFailover")
{return ResponseCode.ErrorMailboxFailover;}
if(code=="ErrorInvalidExternalSharingInitiator")
{return ResponseCode.ErrorInvalidExternalSharingInitiator;}
// The three MessageTracking literals differ only after their shared prefix. Each returns its own
// member, and a text that stops at the prefix matches none of them.
if(code=="ErrorMessageTrackingPermanentError")
{return ResponseCode.ErrorMessageTrackingPermanentError;}
if(code=="ErrorMessageTrackingTransientError")
{return ResponseCode.ErrorMessageTrackingTransientError;}
if(code=="ErrorMessageTrackingNoSuchDomain")
{return ResponseCode.ErrorMessageTrackingNoSuchDomain;}
if(code=="ErrorUserWithoutFederatedProxyAddress")
{return ResponseCode.ErrorUserWithoutFederatedProxyAddress;}
if(code=="ErrorInvalidOrganizationRelationshipForFreeBusy")
{return ResponseCode.ErrorInvalidOrganizationRelationshipForFreeBusy;}
if(code=="ErrorInvalidFederatedOrganizationId")
{return ResponseCode.ErrorInvalidFederatedOrganizationId;}
if(code=="ErrorInvalidExternalSharingSubscriber")
{return ResponseCode.ErrorInvalidExternalSharingSubscriber;}
if(code=="ErrorInvalidSharingData")
{return ResponseCode.ErrorInvalidSharingData;}
if(code=="ErrorInvalidSharingMessage")
{return ResponseCode.ErrorInvalidSharingMessage;}
if(code=="ErrorNotSupportedSharingMessage")
{return ResponseCode.ErrorNotSupportedSharingMessage;}
if(code=="ErrorApplyConversationActionFailed")
{return ResponseCode.ErrorApplyConversationActionFailed;}
if(code=="ErrorInboxRulesValidationError")
{return ResponseCode.ErrorInboxRulesValidationError;}
if(code=="ErrorOutlookRuleBlobExists")
{return ResponseCode.ErrorOutlookRuleBlobExists;}
if(code=="ErrorRulesOverQuota")
{return ResponseCode.ErrorRulesOverQuota;}
if(code=="ErrorNewEventStreamConnectionOpened")
{return ResponseCode.ErrorNewEventStreamConnectionOpened;}
if(code=="ErrorMissedNotificationEvents")
{return ResponseCode.ErrorMissedNotificationEvents;}
if(code=="ErrorDuplicateLegacyDistinguishedName")
{return ResponseCode.ErrorDuplicateLegacyDistinguishedName;}
if(code=="ErrorInvalidClientAccessTokenRequest")
{return ResponseCode.ErrorInvalidClientAccessTokenRequest;}
if(code=="ErrorNoSpeechDetected")
{return ResponseCode.ErrorNoSpeechDetected;}
// Only the capitalised UM spelling matches this branch. A text spelled out in full, or with
// different casing, reaches the fallback member.
if(code=="ErrorUMServerUnavailable")
{return ResponseCode.ErrorUMServerUnavailable;}
if(code=="ErrorRecipientNotFound")
{return ResponseCode.ErrorRecipientNotFound;}
if(code=="ErrorRecognizerNotInstalled")
{return ResponseCode.ErrorRecognizerNotInstalled;}
if(code=="ErrorSpeechGrammarError")
{return ResponseCode.ErrorSpeechGrammarError;}
if(code=="ErrorInvalidManagementRoleHeader")
{return ResponseCode.ErrorInvalidManagementRoleHeader;}
if(code=="ErrorLocationServicesDisabled")
{return ResponseCode.ErrorLocationServicesDisabled;}
if(code=="ErrorLocationServicesRequestTimedOut")
{return ResponseCode.ErrorLocationServicesRequestTimedOut;}
if(code=="ErrorLocationServicesRequestFailed")
{return ResponseCode.ErrorLocationServicesRequestFailed;}
if(code=="ErrorLocationServicesInvalidRequest")
{return ResponseCode.ErrorLocationServicesInvalidRequest;}
if(code=="ErrorMailboxScopeNotAllowedWithoutQueryString")
{return ResponseCode.ErrorMailboxScopeNotAllowedWithoutQueryString;}
if(code=="ErrorArchiveMailboxSearchFailed")
{return ResponseCode.ErrorArchiveMailboxSearchFailed;}
if(code=="ErrorArchiveMailboxServiceDiscoveryFailed")
{return ResponseCode.ErrorArchiveMailboxServiceDiscoveryFailed;}
if(code=="ErrorInvalidPhotoSize")
{return ResponseCode.ErrorInvalidPhotoSize;}
if(code=="ErrorSearchQueryHasTooManyKeywords")
{return ResponseCode.ErrorSearchQueryHasTooManyKeywords;}
if(code=="ErrorSearchTooManyMailboxes")
{return ResponseCode.ErrorSearchTooManyMailboxes;}
// "ErrorInvalidRetentionTagNone" is the last text with a branch. It costs all 440 comparisons to
// resolve, the same number a text that matches nothing costs before reaching the fallback.
if(code=="ErrorInvalidRetentionTagNone")
{return ResponseCode.ErrorInvalidRetentionTagNone;}
// Every text that fails all 440 tests lands here: null, the empty string, text with surrounding
// whitespace, text in a different case, and codes with no branch. The text
// "ErrorDiscoverySearchesDisabled" has no branch of its own, so it also arrives here and gets the
// same member. As a result, this return value alone does not show which text was passed in. A new
// code needs its own branch above this line, or its text will map here.
return ResponseCode.ErrorDiscoverySearchesDisabled;}
    
    }
}
