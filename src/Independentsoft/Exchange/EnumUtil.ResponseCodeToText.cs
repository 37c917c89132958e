/*
 * Turns a ResponseCode value into the text of its member name through ParseResponseCode, a single
 * if/else-if chain of 439 equality tests that returns the literal of the first branch whose member
 * equals the argument. The first 317 tests, after NoError, follow member names mostly
 * alphabetically, while tests 318 to 439 keep no single sort order, so related codes such as the
 * calendar, archive or delegate ones are spread across both stretches. The method reads no fields
 * and keeps nothing between calls, so no setup or call order is needed. A value matching none of
 * the tests passes all 439 before the final else names it.
 */
namespace Independentsoft.Exchange
{
    /// <summary>
    /// Holds only static members, so callers use the type directly and never need an instance.
    /// </summary>
    public partial class EnumUtil
    {
        /// <summary>
        /// Maps a ResponseCode to its textual name by testing each member in turn. Every listed
        /// value gets the literal name of the enum member it is compared against, and anything else
        /// gets the fallback name in the final else. Callers always receive a non-null string, and
        /// the method never throws. Because the tests run top to bottom, the cost grows with a
        /// code's position in the chain. The first branch that matches wins, so if two members ever
        /// share an underlying value, the earlier branch decides which name is returned.
        /// </summary>
        public static string ParseResponseCode(ResponseCode code)
        {
            // Each test below compares enum values, which C# does by their underlying numbers, and
            // returns a string literal written into the method; nothing is looked up, allocated or
            // cached, so a call costs only the comparisons it passes before a match.
            if (code == ResponseCode.NoError)
            {
                // NoError is checked first, so the success code returns after a single comparison.
                // Every other code first has to pass this test.
                return "NoError";
            }
            else if (code == ResponseCode.ErrorAccessDenied)
            {
                // Worked count: ErrorAccessDenied is the second test, so it is returned after two
                // comparisons. In general the branch at position n costs n comparisons, so the
                // positions given in the comments below double as the cost of naming each code.
                return "ErrorAccessDenied";
            }
            else if (code == ResponseCode.ErrorAccessModeSpecified)
            {
                // ErrorMoreThanOneAccessModeSpecified, at position 225, also contains the words
                // AccessModeSpecified, yet it never lands here: the test compares enum values for
                // equality, not the text of names, so a shared word in two member names has no
                // effect on which branch matches.
                return "ErrorAccessModeSpecified";
            }
            else if (code == ResponseCode.ErrorAccountDisabled)
            {
                // Position 4. These first codes sit together because their names sort together,
                // not because of their values; as long as no two members share a value, moving any
                // branch changes only the number of comparisons it costs, never the returned text.
                return "ErrorAccountDisabled";
            }

            else if (code == ResponseCode.ErrorAddDelegatesFailed)
            {
                // The delegate codes are split across the chain: ErrorAddDelegatesFailed is
                // position 5, ErrorRemoveDelegatesFailed 268 and ErrorUpdateDelegatesFailed 309.
                // Each has its own literal, so editing the text of one leaves the others
                // unchanged.
                return "ErrorAddDelegatesFailed";
            }

            else if (code == ResponseCode.ErrorAddressSpaceNotFound)
            {
                // Position 6. The tests are independent of one another, so inserting a branch
                // anywhere only shifts the comparison count of the branches below it by one; no
                // returned text changes as long as the new member's value is not already tested
                // above.
                return "ErrorAddressSpaceNotFound";
            }
            else if (code == ResponseCode.ErrorADOperation)
            {
                // The literal keeps the capitals of the member name, as in ADOperation. A caller
                // comparing this result with an ordinal string test must use the same casing,
                // since ErrorAdOperation would not be equal to it.
                return "ErrorADOperation";
            }
            else if (code == ResponseCode.ErrorADSessionFilter)
            {
                // ErrorADSessionFilter, position 8, is the middle of three AD codes; the later
                // ErrorCallerIsInvalidADAccount at 325 is not beside them, so a search for AD
                // codes by neighbourhood finds only three of the four.
                return "ErrorADSessionFilter";
            }
            else if (code == ResponseCode.ErrorADUnavailable)
            {
                // Position 9: a caller passing ErrorADUnavailable fails eight tests, from NoError
                // down to ErrorADSessionFilter, before this one matches.
                return "ErrorADUnavailable";
            }
            else if (code == ResponseCode.ErrorAffectedTaskOccurrencesRequired)
            {
                return "ErrorAffectedTaskOccurrencesRequired";
            }
            else if (code == ResponseCode.ErrorAttachmentNestLevelLimitExceeded)
            {
                // ErrorAttachmentNestLevelLimitExceeded and ErrorAttachmentSizeLimitExceeded, at
                // positions 11 and 12, differ in one word; each branch returns the literal for its
                // own member, so swapping the two returned strings would not be caught by the
                // compiler and would only show in logs.
                return "ErrorAttachmentNestLevelLimitExceeded";
            }
            else if (code == ResponseCode.ErrorAttachmentSizeLimitExceeded)
            {
                return "ErrorAttachmentSizeLimitExceeded";
            }
            else if (code == ResponseCode.ErrorAutoDiscoverFailed)
            {
                // Discovery failures have four separate names: ErrorAutoDiscoverFailed here at
                // position 13, ErrorServiceDiscoveryFailed at 288,
                // ErrorArchiveMailboxServiceDiscoveryFailed at 320 and
                // ErrorPublicFolderMailboxDiscoveryFailed at 372. A caller grouping them has to
                // test all four texts.
                return "ErrorAutoDiscoverFailed";
            }
            else if (code == ResponseCode.ErrorAvailabilityConfigNotFound)
            {
                // ErrorAvailabilityConfigNotFound, position 14, is one of many NotFound codes; the
                // chain has no common branch for them, so each NotFound member must be listed on
                // its own or it falls to the final else.
                return "ErrorAvailabilityConfigNotFound";
            }
            else if (code == ResponseCode.ErrorBatchProcessingStopped)
            {
                return "ErrorBatchProcessingStopped";
            }
            else if (code == ResponseCode.ErrorCalendarCannotMoveOrCopyOccurrence)
            {
                // The ErrorCalendar run starts here at position 16 and ends with
                // ErrorCalendarViewRangeTooBig at 43, but the four ErrorCalendarIsCancelledFor
                // codes sit at positions 321 to 324 in the later section. A new calendar code
                // placed in this run must first be checked against those later branches too.
                return "ErrorCalendarCannotMoveOrCopyOccurrence";
            }
            else if (code == ResponseCode.ErrorCalendarCannotUpdateDeletedItem)
            {
                return "ErrorCalendarCannotUpdateDeletedItem";
            }
            else if (code == ResponseCode.ErrorCalendarCannotUseIdForOccurrenceId)
            {
                // ErrorCalendarCannotUseIdForOccurrenceId and
                // ErrorCalendarCannotUseIdForRecurringMasterId, positions 18 and 19, differ only
                // at the end; the returned literal must be the full member name, not a shortened
                // one, to stay equal to it.
                return "ErrorCalendarCannotUseIdForOccurrenceId";
            }
            else if (code == ResponseCode.ErrorCalendarCannotUseIdForRecurringMasterId)
            {
                return "ErrorCalendarCannotUseIdForRecurringMasterId";
            }
            else if (code == ResponseCode.ErrorCalendarDurationIsTooLong)
            {
                return "ErrorCalendarDurationIsTooLong";
            }
            else if (code == ResponseCode.ErrorCalendarEndDateIsEarlierThanStartDate)
            {
                // Position 21. Like every name here, the returned text is the member name
                // unchanged, with no spaces or message wording; a caller that wants a readable
                // sentence has to build it from this name.
                return "ErrorCalendarEndDateIsEarlierThanStartDate";
            }
            else if (code == ResponseCode.ErrorCalendarFolderIsInvalidForCalendarView)
            {
                return "ErrorCalendarFolderIsInvalidForCalendarView";
            }
            else if (code == ResponseCode.ErrorCalendarInvalidAttributeValue)
            {
                // The calendar codes from ErrorCalendarInvalidAttributeValue to
                // ErrorCalendarInvalidTimeZone, positions 23 to 29, each return their own full
                // name; the invalid day, property and recurrence cases are never merged into one
                // text.
                return "ErrorCalendarInvalidAttributeValue";
            }
            else if (code == ResponseCode.ErrorCalendarInvalidDayForTimeChangePattern)
            {
                return "ErrorCalendarInvalidDayForTimeChangePattern";
            }
            else if (code == ResponseCode.ErrorCalendarInvalidDayForWeeklyRecurrence)
            {
                return "ErrorCalendarInvalidDayForWeeklyRecurrence";
            }
            else if (code == ResponseCode.ErrorCalendarInvalidPropertyState)
            {
                return "ErrorCalendarInvalidPropertyState";
            }
            else if (code == ResponseCode.ErrorCalendarInvalidPropertyValue)
            {
                return "ErrorCalendarInvalidPropertyValue";
            }
            else if (code == ResponseCode.ErrorCalendarInvalidRecurrence)
            {
                return "ErrorCalendarInvalidRecurrence";
            }
            else if (code == ResponseCode.ErrorCalendarInvalidTimeZone)
            {
                return "ErrorCalendarInvalidTimeZone";
            }
            else if (code == ResponseCode.ErrorCalendarIsDelegatedForAccept)
            {
                // The four ErrorCalendarIsDelegatedFor branches and the four
                // ErrorCalendarIsOrganizerFor branches that follow use the same Accept, Decline,
                // Remove, Tentative order, as do the ErrorCalendarIsCancelledFor branches much
                // later. Each is an exact test, so a code for one action never returns another
                // action's name.
                return "ErrorCalendarIsDelegatedForAccept";
            }
            else if (code == ResponseCode.ErrorCalendarIsDelegatedForDecline)
            {
                return "ErrorCalendarIsDelegatedForDecline";
            }
            else if (code == ResponseCode.ErrorCalendarIsDelegatedForRemove)
            {
                return "ErrorCalendarIsDelegatedForRemove";
            }
            else if (code == ResponseCode.ErrorCalendarIsDelegatedForTentative)
            {
                return "ErrorCalendarIsDelegatedForTentative";
            }
            else if (code == ResponseCode.ErrorCalendarIsNotOrganizer)
            {
                // ErrorCalendarIsNotOrganizer, position 34, stands apart from the
                // ErrorCalendarIsOrganizerFor family below; despite the shared words, the tests
                // are unrelated and neither catches the other's value.
                return "ErrorCalendarIsNotOrganizer";
            }
            else if (code == ResponseCode.ErrorCalendarIsOrganizerForAccept)
            {
                return "ErrorCalendarIsOrganizerForAccept";
            }
            else if (code == ResponseCode.ErrorCalendarIsOrganizerForDecline)
            {
                return "ErrorCalendarIsOrganizerForDecline";
            }
            else if (code == ResponseCode.ErrorCalendarIsOrganizerForRemove)
            {
                return "ErrorCalendarIsOrganizerForRemove";
            }
            else if (code == ResponseCode.ErrorCalendarIsOrganizerForTentative)
            {
                return "ErrorCalendarIsOrganizerForTentative";
            }
            else if (code == ResponseCode.ErrorCalendarMeetingRequestIsOutOfDate)
            {
                // ErrorCalendarMeetingRequestIsOutOfDate at 39 differs from
                // ErrorSentMeetingRequestUpdate at 285, which sits in another part of the chain;
                // meeting codes are not grouped.
                return "ErrorCalendarMeetingRequestIsOutOfDate";
            }
            else if (code == ResponseCode.ErrorCalendarOccurrenceIndexIsOutOfRecurrenceRange)
            {
                // ErrorCalendarOccurrenceIndexIsOutOfRecurrenceRange and ErrorCalendarOutOfRange,
                // positions 40 and 42, both end in Range; only the enum value decides the branch.
                return "ErrorCalendarOccurrenceIndexIsOutOfRecurrenceRange";
            }
            else if (code == ResponseCode.ErrorCalendarOccurrenceIsDeletedFromRecurrence)
            {
                return "ErrorCalendarOccurrenceIsDeletedFromRecurrence";
            }
            else if (code == ResponseCode.ErrorCalendarOutOfRange)
            {
                return "ErrorCalendarOutOfRange";
            }
            else if (code == ResponseCode.ErrorCalendarViewRangeTooBig)
            {
                return "ErrorCalendarViewRangeTooBig";
            }
            else if (code == ResponseCode.ErrorCannotCreateCalendarItemInNonCalendarFolder)
            {
                // The four ErrorCannotCreate codes for non-matching folders run from position 44
                // to 47, each naming its own item kind; a new kind of this error needs its own
                // branch, since the chain has no pattern that would cover it.
                return "ErrorCannotCreateCalendarItemInNonCalendarFolder";
            }
            else if (code == ResponseCode.ErrorCannotCreateContactInNonContactFolder)
            {
                return "ErrorCannotCreateContactInNonContactFolder";
            }
            else if (code == ResponseCode.ErrorCannotCreatePostItemInNonMailFolder)
            {
                return "ErrorCannotCreatePostItemInNonMailFolder";
            }
            else if (code == ResponseCode.ErrorCannotCreateTaskInNonTaskFolder)
            {
                return "ErrorCannotCreateTaskInNonTaskFolder";
            }
            else if (code == ResponseCode.ErrorCannotDeleteObject)
            {
                // ErrorCannotDeleteObject at 48 and ErrorCannotDeleteTaskOccurrence at 49 are
                // followed much later by ErrorDeleteItemsFailed at 73; the place of the verb in
                // the name decides the sorting, not the meaning.
                return "ErrorCannotDeleteObject";
            }
            else if (code == ResponseCode.ErrorCannotDeleteTaskOccurrence)
            {
                return "ErrorCannotDeleteTaskOccurrence";
            }
            else if (code == ResponseCode.ErrorCannotOpenFileAttachment)
            {
                return "ErrorCannotOpenFileAttachment";
            }
            else if (code == ResponseCode.ErrorCannotSetCalendarPermissionOnNonCalendarFolder)
            {
                // Mirror names: ErrorCannotSetCalendarPermissionOnNonCalendarFolder and
                // ErrorCannotSetNonCalendarPermissionOnCalendarFolder differ only in where Non
                // appears. The literal in each branch must copy the member in that branch's test,
                // or the two texts end up swapped.
                return "ErrorCannotSetCalendarPermissionOnNonCalendarFolder";
            }
            else if (code == ResponseCode.ErrorCannotSetNonCalendarPermissionOnCalendarFolder)
            {
                return "ErrorCannotSetNonCalendarPermissionOnCalendarFolder";
            }
            else if (code == ResponseCode.ErrorCannotSetPermissionUnknownEntries)
            {
                return "ErrorCannotSetPermissionUnknownEntries";
            }
            else if (code == ResponseCode.ErrorCannotUseFolderIdForItemId)
            {
                // Another mirror pair: ErrorCannotUseFolderIdForItemId and
                // ErrorCannotUseItemIdForFolderId. Their order in the chain does not matter for
                // the result; only the pairing of test and literal inside each branch does.
                return "ErrorCannotUseFolderIdForItemId";
            }
            else if (code == ResponseCode.ErrorCannotUseItemIdForFolderId)
            {
                return "ErrorCannotUseItemIdForFolderId";
            }
            else if (code == ResponseCode.ErrorChangeKeyRequired)
            {
                return "ErrorChangeKeyRequired";
            }
            else if (code == ResponseCode.ErrorChangeKeyRequiredForWriteOperations)
            {
                // ErrorChangeKeyRequired, one test above, is a prefix of this name. Because each
                // branch compares whole enum values, testing the shorter member first cannot
                // swallow this one, as a StartsWith check on text would.
                return "ErrorChangeKeyRequiredForWriteOperations";
            }
            else if (code == ResponseCode.ErrorConnectionFailed)
            {
                // ErrorConnectionFailed, position 58, is distinct from
                // ErrorExceededConnectionCount at 342 and ErrorNewEventStreamConnectionOpened at
                // 420; connection problems have no shared name or branch.
                return "ErrorConnectionFailed";
            }
            else if (code == ResponseCode.ErrorContentConversionFailed)
            {
                return "ErrorContentConversionFailed";
            }
            else if (code == ResponseCode.ErrorCorruptData)
            {
                // ErrorCorruptData at 60 precedes the two other corruption codes,
                // ErrorFolderCorrupt at 80 and ErrorItemCorrupt at 192, which put the word Corrupt
                // after the object.
                return "ErrorCorruptData";
            }
            else if (code == ResponseCode.ErrorCreateItemAccessDenied)
            {
                return "ErrorCreateItemAccessDenied";
            }
            else if (code == ResponseCode.ErrorCreateManagedFolderPartialCompletion)
            {
                // Position 62. A partial-completion code is still returned as its member name
                // only; the method carries no detail about which part succeeded.
                return "ErrorCreateManagedFolderPartialCompletion";
            }
            else if (code == ResponseCode.ErrorCreateSubfolderAccessDenied)
            {
                // ErrorCreateItemAccessDenied and ErrorCreateSubfolderAccessDenied, positions 61
                // and 63, are separate from ErrorAccessDenied at position 2; a caller grouping
                // access-denied codes must match those three texts and
                // ErrorSubscriptionAccessDenied at 290.
                return "ErrorCreateSubfolderAccessDenied";
            }
            else if (code == ResponseCode.ErrorCrossMailboxMoveCopy)
            {
                return "ErrorCrossMailboxMoveCopy";
            }
            else if (code == ResponseCode.ErrorDataSizeLimitExceeded)
            {
                // ErrorDataSizeLimitExceeded, position 65, is a separate member from
                // ErrorMessageSizeExceeded at 212 and ErrorRequestStreamTooBig at 270;
                // size-related codes do not share a branch.
                return "ErrorDataSizeLimitExceeded";
            }
            else if (code == ResponseCode.ErrorDataSourceOperation)
            {
                return "ErrorDataSourceOperation";
            }
            else if (code == ResponseCode.ErrorDelegateAlreadyExists)
            {
                // The delegate codes from ErrorDelegateAlreadyExists to
                // ErrorDelegateValidationFailed occupy positions 67 to 71; together with the add,
                // remove and update codes and the invalid delegate codes, delegate errors appear
                // in several places across the chain.
                return "ErrorDelegateAlreadyExists";
            }
            else if (code == ResponseCode.ErrorDelegateCannotAddOwner)
            {
                return "ErrorDelegateCannotAddOwner";
            }
            else if (code == ResponseCode.ErrorDelegateMissingConfiguration)
            {
                return "ErrorDelegateMissingConfiguration";
            }
            else if (code == ResponseCode.ErrorDelegateNoUser)
            {
                return "ErrorDelegateNoUser";
            }
            else if (code == ResponseCode.ErrorDelegateValidationFailed)
            {
                return "ErrorDelegateValidationFailed";
            }
            else if (code == ResponseCode.ErrorDeleteDistinguishedFolder)
            {
                // ErrorDeleteDistinguishedFolder here, position 72, and
                // ErrorMoveDistinguishedFolder at 227 are separate tests far apart in the chain,
                // so a search for one by neighbouring names will not find the other.
                return "ErrorDeleteDistinguishedFolder";
            }
            else if (code == ResponseCode.ErrorDeleteItemsFailed)
            {
                return "ErrorDeleteItemsFailed";
            }
            else if (code == ResponseCode.ErrorDistinguishedUserNotSupported)
            {
                return "ErrorDistinguishedUserNotSupported";
            }
            else if (code == ResponseCode.ErrorDuplicateInputFolderNames)
            {
                // Duplicate-input codes appear four times: ErrorDuplicateInputFolderNames at 75,
                // ErrorDuplicateUserIdsSpecified at 76, ErrorDuplicateSOAPHeader at 395 and
                // ErrorDuplicateLegacyDistinguishedName at 422.
                return "ErrorDuplicateInputFolderNames";
            }
            else if (code == ResponseCode.ErrorDuplicateUserIdsSpecified)
            {
                return "ErrorDuplicateUserIdsSpecified";
            }
            else if (code == ResponseCode.ErrorEmailAddressMismatch)
            {
                // ErrorEmailAddressMismatch at 77 is unrelated to ErrorMissingEmailAddress at 217
                // or ErrorInvalidContactEmailAddress at 350, though each mentions an email
                // address.
                return "ErrorEmailAddressMismatch";
            }
            else if (code == ResponseCode.ErrorEventNotFound)
            {
                // ErrorEventNotFound, position 78, is found by value like all the others; the
                // method knows nothing about events or folders and only turns the code into text.
                return "ErrorEventNotFound";
            }
            else if (code == ResponseCode.ErrorExpiredSubscription)
            {
                // Subscription codes are spread out: ErrorExpiredSubscription at 79,
                // ErrorInvalidSubscription at 180, ErrorSubscriptionNotFound at 292 and
                // ErrorSubscriptionUnsubscribed at 376. A caller that needs every subscription
                // failure must list each text.
                return "ErrorExpiredSubscription";
            }
            else if (code == ResponseCode.ErrorFolderCorrupt)
            {
                return "ErrorFolderCorrupt";
            }
            else if (code == ResponseCode.ErrorFolderExists)
            {
                return "ErrorFolderExists";
            }
            else if (code == ResponseCode.ErrorFolderNotFound)
            {
                // ErrorFolderNotFound at 82 differs from ErrorParentFolderNotFound,
                // ErrorSyncFolderNotFound, ErrorToFolderNotFound and ErrorManagedFolderNotFound,
                // each with its own branch lower down; the words FolderNotFound alone never decide
                // a match.
                return "ErrorFolderNotFound";
            }
            else if (code == ResponseCode.ErrorFolderPropertRequestFailed)
            {
                // The returned text is spelled exactly like the enum member it is compared with.
                // Keep the two identical wherever a caller matches this name against the member
                // name or against text from the server.
                return "ErrorFolderPropertRequestFailed";
            }
            else if (code == ResponseCode.ErrorFolderSave)
            {
                return "ErrorFolderSave";
            }
            else if (code == ResponseCode.ErrorFolderSaveFailed)
            {
                // ErrorFolderSave, ErrorFolderSaveFailed and ErrorFolderSavePropertyError at
                // positions 84 to 86 share a prefix, as ErrorItemSave and
                // ErrorItemSavePropertyError do at 195 and 196; each exact test returns only its
                // own name.
                return "ErrorFolderSaveFailed";
            }
            else if (code == ResponseCode.ErrorFolderSavePropertyError)
            {
                return "ErrorFolderSavePropertyError";
            }
            else if (code == ResponseCode.ErrorFreeBusyGenerationFailed)
            {
                // ErrorFreeBusyGenerationFailed, position 87, is unrelated in the chain to
                // ErrorFreeBusyDLLimitReached at 398 and ErrorNoFreeBusyAccess at 236; nothing
                // groups free/busy codes other than their names.
                return "ErrorFreeBusyGenerationFailed";
            }
            else if (code == ResponseCode.ErrorGetServerSecurityDescriptorFailed)
            {
                return "ErrorGetServerSecurityDescriptorFailed";
            }
            else if (code == ResponseCode.ErrorImpersonateUserDenied)
            {
                // Three near-identical names follow: ErrorImpersonateUserDenied,
                // ErrorImpersonationDenied and ErrorImpersonationFailed, positions 89 to 91. Only
                // the member in each test decides which of these three literals is returned.
                return "ErrorImpersonateUserDenied";
            }
            else if (code == ResponseCode.ErrorImpersonationDenied)
            {
                return "ErrorImpersonationDenied";
            }
            else if (code == ResponseCode.ErrorImpersonationFailed)
            {
                return "ErrorImpersonationFailed";
            }
            else if (code == ResponseCode.ErrorIncorrectSchemaVersion)
            {
                // The name text is produced only from the enum value. No schema or server version
                // is checked here, so the same code always gives the same name.
                return "ErrorIncorrectSchemaVersion";
            }
            else if (code == ResponseCode.ErrorIncorrectUpdatePropertyCount)
            {
                // ErrorIncorrectUpdatePropertyCount here at position 93 and
                // ErrorUpdatePropertyMismatch at 310 read alike but are separate members with
                // separate literals.
                return "ErrorIncorrectUpdatePropertyCount";
            }
            else if (code == ResponseCode.ErrorIndividualMailboxLimitReached)
            {
                return "ErrorIndividualMailboxLimitReached";
            }
            else if (code == ResponseCode.ErrorInsufficientResources)
            {
                // ErrorInsufficientResources at 95 and ErrorNotEnoughMemory at 243 read alike but
                // are separate members; neither name is returned for the other.
                return "ErrorInsufficientResources";
            }
            else if (code == ResponseCode.ErrorInternalServerError)
            {
                return "ErrorInternalServerError";
            }
            else if (code == ResponseCode.ErrorInternalServerTransientError)
            {
                // ErrorInternalServerError and ErrorInternalServerTransientError, positions 96 and
                // 97, differ in one word; callers telling the two apart need the exact text, since
                // the method never folds one into the other.
                return "ErrorInternalServerTransientError";
            }
            else if (code == ResponseCode.ErrorInvalidAccessLevel)
            {
                return "ErrorInvalidAccessLevel";
            }
            else if (code == ResponseCode.ErrorInvalidAttachmentId)
            {
                return "ErrorInvalidAttachmentId";
            }
            else if (code == ResponseCode.ErrorInvalidAttachmentSubfilter)
            {
                return "ErrorInvalidAttachmentSubfilter";
            }
            else if (code == ResponseCode.ErrorInvalidAttachmentSubfilterTextFilter)
            {
                return "ErrorInvalidAttachmentSubfilterTextFilter";
            }
            else if (code == ResponseCode.ErrorInvalidAuthorizationContext)
            {
                // ErrorInvalidAuthorizationContext, ErrorInvalidClientSecurityContext and
                // ErrorInvalidNetworkServiceContext at 102, 104 and 144, plus
                // ErrorInvalidProxySecurityContext at 158, all end in Context; each has its own
                // branch.
                return "ErrorInvalidAuthorizationContext";
            }
            else if (code == ResponseCode.ErrorInvalidChangeKey)
            {
                return "ErrorInvalidChangeKey";
            }
            else if (code == ResponseCode.ErrorInvalidClientSecurityContext)
            {
                return "ErrorInvalidClientSecurityContext";
            }
            else if (code == ResponseCode.ErrorInvalidCompleteDate)
            {
                return "ErrorInvalidCompleteDate";
            }
            else if (code == ResponseCode.ErrorInvalidCrossForestCredentials)
            {
                // ErrorInvalidCrossForestCredentials at 106 sits beside the delegate codes only
                // because of sorting; ErrorCrossMailboxMoveCopy at 64 and ErrorCrossSiteRequest at
                // 339 share its word Cross.
                return "ErrorInvalidCrossForestCredentials";
            }
            else if (code == ResponseCode.ErrorInvalidDelegatePermission)
            {
                return "ErrorInvalidDelegatePermission";
            }
            else if (code == ResponseCode.ErrorInvalidDelegateUserId)
            {
                // ErrorInvalidDelegatePermission and ErrorInvalidDelegateUserId, positions 107 and
                // 108, join the other delegate codes only by name; the method groups nothing and
                // returns each member name by itself.
                return "ErrorInvalidDelegateUserId";
            }
            else if (code == ResponseCode.ErrorInvalidExchangeImpersonationHeaderData)
            {
                // ErrorInvalidExchangeImpersonationHeaderData at 109 belongs with the
                // impersonation codes at 89 to 91 by name only; the chain places it by alphabet.
                return "ErrorInvalidExchangeImpersonationHeaderData";
            }
            else if (code == ResponseCode.ErrorInvalidExcludesRestriction)
            {
                return "ErrorInvalidExcludesRestriction";
            }
            else if (code == ResponseCode.ErrorInvalidExpressionTypeForSubFilter)
            {
                return "ErrorInvalidExpressionTypeForSubFilter";
            }
            else if (code == ResponseCode.ErrorInvalidExtendedProperty)
            {
                // ErrorInvalidExtendedProperty and ErrorInvalidExtendedPropertyValue form another
                // prefix pair, at positions 112 and 113; whole-value equality keeps the shorter
                // one from matching the longer.
                return "ErrorInvalidExtendedProperty";
            }
            else if (code == ResponseCode.ErrorInvalidExtendedPropertyValue)
            {
                return "ErrorInvalidExtendedPropertyValue";
            }
            else if (code == ResponseCode.ErrorInvalidFolderId)
            {
                return "ErrorInvalidFolderId";
            }
            else if (code == ResponseCode.ErrorInvalidFolderTypeForOperation)
            {
                return "ErrorInvalidFolderTypeForOperation";
            }
            else if (code == ResponseCode.ErrorInvalidFractionalPagingParameters)
            {
                return "ErrorInvalidFractionalPagingParameters";
            }
            else if (code == ResponseCode.ErrorInvalidFreeBusyViewType)
            {
                return "ErrorInvalidFreeBusyViewType";
            }
            else if (code == ResponseCode.ErrorInvalidId)
            {
                // ErrorInvalidId, position 118, is tested before nine longer relatives at
                // positions 119 to 127, ending with ErrorInvalidIdXml. Since each test is exact,
                // the order among these ten changes only the count of comparisons, not which
                // literal comes back.
                return "ErrorInvalidId";
            }
            else if (code == ResponseCode.ErrorInvalidIdEmpty)
            {
                return "ErrorInvalidIdEmpty";
            }
            else if (code == ResponseCode.ErrorInvalidIdMalformed)
            {
                return "ErrorInvalidIdMalformed";
            }
            else if (code == ResponseCode.ErrorInvalidIdMalformedEwsLegacyIdFormat)
            {
                // The literal spells EwsLegacyIdFormat exactly as the member does; the name is
                // returned as written, with no change of case or splitting of words.
                return "ErrorInvalidIdMalformedEwsLegacyIdFormat";
            }
            else if (code == ResponseCode.ErrorInvalidIdMonikerTooLong)
            {
                return "ErrorInvalidIdMonikerTooLong";
            }
            else if (code == ResponseCode.ErrorInvalidIdNotAnItemAttachmentId)
            {
                // ErrorInvalidIdNotAnItemAttachmentId at 123 joins ErrorInvalidAttachmentId at 99;
                // a new attachment id code needs its own test, as no branch covers id codes as a
                // class.
                return "ErrorInvalidIdNotAnItemAttachmentId";
            }
            else if (code == ResponseCode.ErrorInvalidIdReturnedByResolveNames)
            {
                return "ErrorInvalidIdReturnedByResolveNames";
            }
            else if (code == ResponseCode.ErrorInvalidIdStoreObjectIdTooLong)
            {
                return "ErrorInvalidIdStoreObjectIdTooLong";
            }
            else if (code == ResponseCode.ErrorInvalidIdTooManyAttachmentLevels)
            {
                return "ErrorInvalidIdTooManyAttachmentLevels";
            }
            else if (code == ResponseCode.ErrorInvalidIdXml)
            {
                return "ErrorInvalidIdXml";
            }
            else if (code == ResponseCode.ErrorInvalidIndexedPagingParameters)
            {
                return "ErrorInvalidIndexedPagingParameters";
            }
            else if (code == ResponseCode.ErrorInvalidInternetHeaderChildNodes)
            {
                return "ErrorInvalidInternetHeaderChildNodes";
            }
            else if (code == ResponseCode.ErrorInvalidItemForOperationAcceptItem)
            {
                // Nine ErrorInvalidItemForOperation branches run from position 130 to 138; the
                // tenth, ErrorInvalidItemForOperationArchiveItem, is at 355 in the later section,
                // so a list of these codes built by reading only this run would miss it.
                return "ErrorInvalidItemForOperationAcceptItem";
            }
            else if (code == ResponseCode.ErrorInvalidItemForOperationCancelItem)
            {
                return "ErrorInvalidItemForOperationCancelItem";
            }
            else if (code == ResponseCode.ErrorInvalidItemForOperationCreateItem)
            {
                return "ErrorInvalidItemForOperationCreateItem";
            }
            else if (code == ResponseCode.ErrorInvalidItemForOperationCreateItemAttachment)
            {
                return "ErrorInvalidItemForOperationCreateItemAttachment";
            }
            else if (code == ResponseCode.ErrorInvalidItemForOperationDeclineItem)
            {
                return "ErrorInvalidItemForOperationDeclineItem";
            }
            else if (code == ResponseCode.ErrorInvalidItemForOperationExpandDL)
            {
                return "ErrorInvalidItemForOperationExpandDL";
            }
            else if (code == ResponseCode.ErrorInvalidItemForOperationRemoveItem)
            {
                return "ErrorInvalidItemForOperationRemoveItem";
            }
            else if (code == ResponseCode.ErrorInvalidItemForOperationSendItem)
            {
                return "ErrorInvalidItemForOperationSendItem";
            }
            else if (code == ResponseCode.ErrorInvalidItemForOperationTentative)
            {
                return "ErrorInvalidItemForOperationTentative";
            }
            else if (code == ResponseCode.ErrorInvalidManagedFolderProperty)
            {
                // ErrorInvalidManagedFolderProperty, Quota and Size at 139 to 141 sit apart from
                // ErrorManagedFolderAlreadyExists and ErrorManagedFolderNotFound at 207 and 208.
                return "ErrorInvalidManagedFolderProperty";
            }
            else if (code == ResponseCode.ErrorInvalidManagedFolderQuota)
            {
                return "ErrorInvalidManagedFolderQuota";
            }
            else if (code == ResponseCode.ErrorInvalidManagedFolderSize)
            {
                return "ErrorInvalidManagedFolderSize";
            }
            else if (code == ResponseCode.ErrorInvalidMergedFreeBusyInterval)
            {
                return "ErrorInvalidMergedFreeBusyInterval";
            }
            else if (code == ResponseCode.ErrorInvalidNameForNameResolution)
            {
                return "ErrorInvalidNameForNameResolution";
            }
            else if (code == ResponseCode.ErrorInvalidNetworkServiceContext)
            {
                return "ErrorInvalidNetworkServiceContext";
            }
            else if (code == ResponseCode.ErrorInvalidOofParameter)
            {
                // Out-of-office codes are spread out: ErrorInvalidOofParameter at 145,
                // ErrorInvalidScheduledOofDuration at 170, ErrorInvalidUserOofSettings at 185 and
                // ErrorUnableToGetUserOofSettings at 298.
                return "ErrorInvalidOofParameter";
            }
            else if (code == ResponseCode.ErrorInvalidOperation)
            {
                return "ErrorInvalidOperation";
            }
            else if (code == ResponseCode.ErrorInvalidPagingMaxRows)
            {
                // Paging codes: ErrorInvalidFractionalPagingParameters at 116,
                // ErrorInvalidIndexedPagingParameters at 128 and this ErrorInvalidPagingMaxRows at
                // 147. Each is matched by its own value alone.
                return "ErrorInvalidPagingMaxRows";
            }
            else if (code == ResponseCode.ErrorInvalidParentFolder)
            {
                return "ErrorInvalidParentFolder";
            }
            else if (code == ResponseCode.ErrorInvalidPercentCompleteValue)
            {
                return "ErrorInvalidPercentCompleteValue";
            }
            else if (code == ResponseCode.ErrorInvalidPermissionSettings)
            {
                return "ErrorInvalidPermissionSettings";
            }
            else if (code == ResponseCode.ErrorInvalidPropertyAppend)
            {
                // Seven ErrorInvalidProperty codes run from 151 to 157, from Append to
                // UpdateSentMessage; ErrorInvalidPropertyForExists and
                // ErrorInvalidPropertyForOperation are tested before ErrorInvalidPropertyRequest,
                // with no overlap between them.
                return "ErrorInvalidPropertyAppend";
            }
            else if (code == ResponseCode.ErrorInvalidPropertyDelete)
            {
                return "ErrorInvalidPropertyDelete";
            }
            else if (code == ResponseCode.ErrorInvalidPropertyForExists)
            {
                return "ErrorInvalidPropertyForExists";
            }
            else if (code == ResponseCode.ErrorInvalidPropertyForOperation)
            {
                return "ErrorInvalidPropertyForOperation";
            }
            else if (code == ResponseCode.ErrorInvalidPropertyRequest)
            {
                return "ErrorInvalidPropertyRequest";
            }
            else if (code == ResponseCode.ErrorInvalidPropertySet)
            {
                return "ErrorInvalidPropertySet";
            }
            else if (code == ResponseCode.ErrorInvalidPropertyUpdateSentMessage)
            {
                return "ErrorInvalidPropertyUpdateSentMessage";
            }
            else if (code == ResponseCode.ErrorInvalidProxySecurityContext)
            {
                return "ErrorInvalidProxySecurityContext";
            }
            else if (code == ResponseCode.ErrorInvalidPullSubscriptionId)
            {
                // ErrorInvalidPullSubscriptionId and ErrorInvalidPushSubscriptionUrl at 159 and
                // 160 differ in two words; only the tested member decides which literal is
                // returned.
                return "ErrorInvalidPullSubscriptionId";
            }
            else if (code == ResponseCode.ErrorInvalidPushSubscriptionUrl)
            {
                return "ErrorInvalidPushSubscriptionUrl";
            }
            else if (code == ResponseCode.ErrorInvalidRecipients)
            {
                // ErrorInvalidRecipients, position 161, is followed by four
                // ErrorInvalidRecipientSubfilter codes at 162 to 165; the plural Recipients in
                // this name is kept in the literal exactly.
                return "ErrorInvalidRecipients";
            }
            else if (code == ResponseCode.ErrorInvalidRecipientSubfilter)
            {
                return "ErrorInvalidRecipientSubfilter";
            }
            else if (code == ResponseCode.ErrorInvalidRecipientSubfilterComparison)
            {
                return "ErrorInvalidRecipientSubfilterComparison";
            }
            else if (code == ResponseCode.ErrorInvalidRecipientSubfilterOrder)
            {
                return "ErrorInvalidRecipientSubfilterOrder";
            }
            else if (code == ResponseCode.ErrorInvalidRecipientSubfilterTextFilter)
            {
                return "ErrorInvalidRecipientSubfilterTextFilter";
            }
            else if (code == ResponseCode.ErrorInvalidReferenceItem)
            {
                return "ErrorInvalidReferenceItem";
            }
            else if (code == ResponseCode.ErrorInvalidRequest)
            {
                // ErrorInvalidRequest at 167 is distinct from ErrorInvalidSubscriptionRequest at
                // 181 and ErrorInvalidClientAccessTokenRequest at 423; a general code never stands
                // in for a specific one.
                return "ErrorInvalidRequest";
            }
            else if (code == ResponseCode.ErrorInvalidRestriction)
            {
                return "ErrorInvalidRestriction";
            }
            else if (code == ResponseCode.ErrorInvalidRoutingType)
            {
                return "ErrorInvalidRoutingType";
            }
            else if (code == ResponseCode.ErrorInvalidScheduledOofDuration)
            {
                return "ErrorInvalidScheduledOofDuration";
            }
            else if (code == ResponseCode.ErrorInvalidSecurityDescriptor)
            {
                return "ErrorInvalidSecurityDescriptor";
            }
            else if (code == ResponseCode.ErrorInvalidSendItemSaveSettings)
            {
                return "ErrorInvalidSendItemSaveSettings";
            }
            else if (code == ResponseCode.ErrorInvalidSerializedAccessToken)
            {
                // ErrorInvalidSerializedAccessToken at 173 and ErrorTokenSerializationDenied at
                // 297 both concern token serialization by name, but sit over a hundred tests
                // apart.
                return "ErrorInvalidSerializedAccessToken";
            }
            else if (code == ResponseCode.ErrorInvalidServerVersion)
            {
                // Version codes live in three places: ErrorIncorrectSchemaVersion at 92,
                // ErrorInvalidServerVersion here at 174, and ErrorWrongServerVersion with
                // ErrorWrongServerVersionDelegate at 392 and 393. Each is a plain value test.
                return "ErrorInvalidServerVersion";
            }
            else if (code == ResponseCode.ErrorInvalidSid)
            {
                // ErrorInvalidSid, ErrorInvalidUserSid and ErrorInvalidUserSidMissingUPN at
                // positions 175, 187 and 188 share words but not values; the capitals of UPN stay
                // in the returned text.
                return "ErrorInvalidSid";
            }
            else if (code == ResponseCode.ErrorInvalidSmtpAddress)
            {
                return "ErrorInvalidSmtpAddress";
            }
            else if (code == ResponseCode.ErrorInvalidSubfilterType)
            {
                return "ErrorInvalidSubfilterType";
            }
            else if (code == ResponseCode.ErrorInvalidSubfilterTypeNotAttendeeType)
            {
                return "ErrorInvalidSubfilterTypeNotAttendeeType";
            }
            else if (code == ResponseCode.ErrorInvalidSubfilterTypeNotRecipientType)
            {
                return "ErrorInvalidSubfilterTypeNotRecipientType";
            }
            else if (code == ResponseCode.ErrorInvalidSubscription)
            {
                return "ErrorInvalidSubscription";
            }
            else if (code == ResponseCode.ErrorInvalidSubscriptionRequest)
            {
                return "ErrorInvalidSubscriptionRequest";
            }
            else if (code == ResponseCode.ErrorInvalidSyncStateData)
            {
                // ErrorInvalidSyncStateData at 182 and ErrorSyncFolderNotFound at 293 are two Sync
                // codes; ErrorPublicFolderSyncException at 374 is a third, in the later section.
                return "ErrorInvalidSyncStateData";
            }
            else if (code == ResponseCode.ErrorInvalidTimeInterval)
            {
                return "ErrorInvalidTimeInterval";
            }
            else if (code == ResponseCode.ErrorInvalidUserInfo)
            {
                return "ErrorInvalidUserInfo";
            }
            else if (code == ResponseCode.ErrorInvalidUserOofSettings)
            {
                return "ErrorInvalidUserOofSettings";
            }
            else if (code == ResponseCode.ErrorInvalidUserPrincipalName)
            {
                return "ErrorInvalidUserPrincipalName";
            }
            else if (code == ResponseCode.ErrorInvalidUserSid)
            {
                return "ErrorInvalidUserSid";
            }
            else if (code == ResponseCode.ErrorInvalidUserSidMissingUPN)
            {
                return "ErrorInvalidUserSidMissingUPN";
            }
            else if (code == ResponseCode.ErrorInvalidValueForProperty)
            {
                // ErrorInvalidValueForProperty at 189 and ErrorValueOutOfRange at 391 both concern
                // values, yet neither test covers the other's member.
                return "ErrorInvalidValueForProperty";
            }
            else if (code == ResponseCode.ErrorInvalidWatermark)
            {
                // Position 190. ErrorInvalidWatermark comes back only for that exact member; the
                // method has no knowledge of watermarks or events and simply names the code.
                return "ErrorInvalidWatermark";
            }
            else if (code == ResponseCode.ErrorIrresolvableConflict)
            {
                return "ErrorIrresolvableConflict";
            }
            else if (code == ResponseCode.ErrorItemCorrupt)
            {
                return "ErrorItemCorrupt";
            }
            else if (code == ResponseCode.ErrorItemNotFound)
            {
                // Worked cost: ErrorItemNotFound is test number 193, so a call with it makes 193
                // comparisons, while NoError makes one and any unlisted value makes 439.
                return "ErrorItemNotFound";
            }
            else if (code == ResponseCode.ErrorItemPropertyRequestFailed)
            {
                return "ErrorItemPropertyRequestFailed";
            }
            else if (code == ResponseCode.ErrorItemSave)
            {
                return "ErrorItemSave";
            }
            else if (code == ResponseCode.ErrorItemSavePropertyError)
            {
                return "ErrorItemSavePropertyError";
            }
            else if (code == ResponseCode.ErrorLegacyMailboxFreeBusyViewTypeNotMerged)
            {
                return "ErrorLegacyMailboxFreeBusyViewTypeNotMerged";
            }
            else if (code == ResponseCode.ErrorLocalServerObjectNotFound)
            {
                // ErrorLocalServerObjectNotFound, position 198, is looked up exactly like
                // ErrorItemNotFound at 193; a code's meaning never affects how it is matched.
                return "ErrorLocalServerObjectNotFound";
            }
            else if (code == ResponseCode.ErrorLogonAsNetworkServiceFailed)
            {
                return "ErrorLogonAsNetworkServiceFailed";
            }
            else if (code == ResponseCode.ErrorMailboxConfiguration)
            {
                return "ErrorMailboxConfiguration";
            }
            else if (code == ResponseCode.ErrorMailboxDataArrayEmpty)
            {
                // ErrorMailboxDataArrayEmpty and ErrorMailboxDataArrayTooBig, positions 201 and
                // 202, name opposite limits; each literal must stay paired with its own test for
                // the two to stay apart.
                return "ErrorMailboxDataArrayEmpty";
            }
            else if (code == ResponseCode.ErrorMailboxDataArrayTooBig)
            {
                return "ErrorMailboxDataArrayTooBig";
            }
            else if (code == ResponseCode.ErrorMailboxLogonFailed)
            {
                // ErrorMailboxLogonFailed, ErrorMailboxMoveInProgress and
                // ErrorMailboxStoreUnavailable run from 203 to 205, and ErrorMailboxFailover at
                // 404 sits far from them in the later section.
                return "ErrorMailboxLogonFailed";
            }
            else if (code == ResponseCode.ErrorMailboxMoveInProgress)
            {
                return "ErrorMailboxMoveInProgress";
            }
            else if (code == ResponseCode.ErrorMailboxStoreUnavailable)
            {
                return "ErrorMailboxStoreUnavailable";
            }
            else if (code == ResponseCode.ErrorMailRecipientNotFound)
            {
                // ErrorMailRecipientNotFound at 206 and ErrorRecipientNotFound at 426 are separate
                // members; the longer name is tested first, and that order has no effect because
                // neither test looks at text.
                return "ErrorMailRecipientNotFound";
            }
            else if (code == ResponseCode.ErrorManagedFolderAlreadyExists)
            {
                return "ErrorManagedFolderAlreadyExists";
            }
            else if (code == ResponseCode.ErrorManagedFolderNotFound)
            {
                return "ErrorManagedFolderNotFound";
            }
            else if (code == ResponseCode.ErrorManagedFoldersRootFailure)
            {
                return "ErrorManagedFoldersRootFailure";
            }
            else if (code == ResponseCode.ErrorMeetingSuggestionGenerationFailed)
            {
                return "ErrorMeetingSuggestionGenerationFailed";
            }
            else if (code == ResponseCode.ErrorMessageDispositionRequired)
            {
                // ErrorMessageDispositionRequired, position 211, is one of several Required codes,
                // alongside ErrorChangeKeyRequired at 56 and ErrorParentFolderIdRequired at 248;
                // the word Required carries no special handling.
                return "ErrorMessageDispositionRequired";
            }
            else if (code == ResponseCode.ErrorMessageSizeExceeded)
            {
                return "ErrorMessageSizeExceeded";
            }
            else if (code == ResponseCode.ErrorMimeContentConversionFailed)
            {
                // Three MIME content codes at 213 to 215 return names with Mime in mixed case, and
                // ErrorUnsupportedMimeConversion at 301 follows the same spelling.
                return "ErrorMimeContentConversionFailed";
            }
            else if (code == ResponseCode.ErrorMimeContentInvalid)
            {
                return "ErrorMimeContentInvalid";
            }
            else if (code == ResponseCode.ErrorMimeContentInvalidBase64String)
            {
                return "ErrorMimeContentInvalidBase64String";
            }
            else if (code == ResponseCode.ErrorMissingArgument)
            {
                // ErrorMissingArgument, position 216, has a counterpart ErrorInvalidArgument at
                // 349 in the later section; both are exact value tests.
                return "ErrorMissingArgument";
            }
            else if (code == ResponseCode.ErrorMissingEmailAddress)
            {
                return "ErrorMissingEmailAddress";
            }
            else if (code == ResponseCode.ErrorMissingEmailAddressForManagedFolder)
            {
                return "ErrorMissingEmailAddressForManagedFolder";
            }
            else if (code == ResponseCode.ErrorMissingInformationEmailAddress)
            {
                // ErrorMissingInformationEmailAddress and ErrorMissingInformationReferenceItemId
                // at 219 and 220 have a third relative, ErrorMissingInformationSharingFolderId,
                // far below at 394.
                return "ErrorMissingInformationEmailAddress";
            }
            else if (code == ResponseCode.ErrorMissingInformationReferenceItemId)
            {
                return "ErrorMissingInformationReferenceItemId";
            }
            else if (code == ResponseCode.ErrorMissingItemForCreateItemAttachment)
            {
                return "ErrorMissingItemForCreateItemAttachment";
            }
            else if (code == ResponseCode.ErrorMissingManagedFolderId)
            {
                return "ErrorMissingManagedFolderId";
            }
            else if (code == ResponseCode.ErrorMissingRecipients)
            {
                return "ErrorMissingRecipients";
            }
            else if (code == ResponseCode.ErrorMissingUserIdInformation)
            {
                return "ErrorMissingUserIdInformation";
            }
            else if (code == ResponseCode.ErrorMoreThanOneAccessModeSpecified)
            {
                return "ErrorMoreThanOneAccessModeSpecified";
            }
            else if (code == ResponseCode.ErrorMoveCopyFailed)
            {
                return "ErrorMoveCopyFailed";
            }
            else if (code == ResponseCode.ErrorMoveDistinguishedFolder)
            {
                return "ErrorMoveDistinguishedFolder";
            }
            else if (code == ResponseCode.ErrorNameResolutionMultipleResults)
            {
                // The three ErrorNameResolution codes at 228 to 230 separate multiple results, no
                // mailbox and no results; a caller reading the text must match the whole name,
                // since all three begin alike.
                return "ErrorNameResolutionMultipleResults";
            }
            else if (code == ResponseCode.ErrorNameResolutionNoMailbox)
            {
                return "ErrorNameResolutionNoMailbox";
            }
            else if (code == ResponseCode.ErrorNameResolutionNoResults)
            {
                return "ErrorNameResolutionNoResults";
            }
            else if (code == ResponseCode.ErrorNoCalendar)
            {
                return "ErrorNoCalendar";
            }
            else if (code == ResponseCode.ErrorNoDestinationCASDueToKerberosRequirements)
            {
                // The three ErrorNoDestinationCASDueTo codes, positions 232 to 234, keep CAS and
                // SSL in capitals in their literals, matching the member names letter for letter.
                return "ErrorNoDestinationCASDueToKerberosRequirements";
            }
            else if (code == ResponseCode.ErrorNoDestinationCASDueToSSLRequirements)
            {
                return "ErrorNoDestinationCASDueToSSLRequirements";
            }
            else if (code == ResponseCode.ErrorNoDestinationCASDueToVersionMismatch)
            {
                return "ErrorNoDestinationCASDueToVersionMismatch";
            }
            else if (code == ResponseCode.ErrorNoFolderClassOverride)
            {
                // ErrorNoFolderClassOverride at 235 is one of several codes starting with No; each
                // is tested by value, so the leading No has no effect on matching.
                return "ErrorNoFolderClassOverride";
            }
            else if (code == ResponseCode.ErrorNoFreeBusyAccess)
            {
                return "ErrorNoFreeBusyAccess";
            }
            else if (code == ResponseCode.ErrorNonExistentMailbox)
            {
                return "ErrorNonExistentMailbox";
            }
            else if (code == ResponseCode.ErrorNonPrimarySmtpAddress)
            {
                return "ErrorNonPrimarySmtpAddress";
            }
            else if (code == ResponseCode.ErrorNoPropertyTagForCustomProperties)
            {
                return "ErrorNoPropertyTagForCustomProperties";
            }
            else if (code == ResponseCode.ErrorNoPublicFolderReplicaAvailable)
            {
                // Public folder codes run from position 240 here to ErrorPublicFolderSyncException
                // at 374 and are interleaved with unrelated codes, so no single stretch of the
                // chain holds them all.
                return "ErrorNoPublicFolderReplicaAvailable";
            }
            else if (code == ResponseCode.ErrorNoRespondingCASInDestinationSite)
            {
                return "ErrorNoRespondingCASInDestinationSite";
            }
            else if (code == ResponseCode.ErrorNotDelegate)
            {
                return "ErrorNotDelegate";
            }
            else if (code == ResponseCode.ErrorNotEnoughMemory)
            {
                return "ErrorNotEnoughMemory";
            }
            else if (code == ResponseCode.ErrorObjectTypeChanged)
            {
                return "ErrorObjectTypeChanged";
            }
            else if (code == ResponseCode.ErrorOccurrenceCrossingBoundary)
            {
                // ErrorOccurrenceCrossingBoundary and ErrorOccurrenceTimeSpanTooBig at 245 and 246
                // differ from ErrorRecurrenceHasNoOccurrence at 267 and from the calendar
                // occurrence codes near the top.
                return "ErrorOccurrenceCrossingBoundary";
            }
            else if (code == ResponseCode.ErrorOccurrenceTimeSpanTooBig)
            {
                return "ErrorOccurrenceTimeSpanTooBig";
            }
            else if (code == ResponseCode.ErrorOperationNotAllowedWithPublicFolderRoot)
            {
                return "ErrorOperationNotAllowedWithPublicFolderRoot";
            }
            else if (code == ResponseCode.ErrorParentFolderIdRequired)
            {
                return "ErrorParentFolderIdRequired";
            }
            else if (code == ResponseCode.ErrorParentFolderNotFound)
            {
                return "ErrorParentFolderNotFound";
            }
            else if (code == ResponseCode.ErrorPasswordChangeRequired)
            {
                // ErrorPasswordChangeRequired and ErrorPasswordExpired at 250 and 251 are returned
                // only for their own values; the method does not look at accounts or credentials.
                return "ErrorPasswordChangeRequired";
            }
            else if (code == ResponseCode.ErrorPasswordExpired)
            {
                return "ErrorPasswordExpired";
            }
            else if (code == ResponseCode.ErrorPropertyUpdate)
            {
                return "ErrorPropertyUpdate";
            }
            else if (code == ResponseCode.ErrorPropertyValidationFailure)
            {
                return "ErrorPropertyValidationFailure";
            }
            else if (code == ResponseCode.ErrorProxiedSubscriptionCallFailure)
            {
                // Proxy codes from ErrorProxiedSubscriptionCallFailure to ErrorProxyTokenExpired
                // occupy positions 254 to 259; ErrorInvalidProxySecurityContext at 158 belongs to
                // the same family by name only.
                return "ErrorProxiedSubscriptionCallFailure";
            }
            else if (code == ResponseCode.ErrorProxyCallFailed)
            {
                return "ErrorProxyCallFailed";
            }
            else if (code == ResponseCode.ErrorProxyGroupSidLimitExceeded)
            {
                return "ErrorProxyGroupSidLimitExceeded";
            }
            else if (code == ResponseCode.ErrorProxyRequestNotAllowed)
            {
                return "ErrorProxyRequestNotAllowed";
            }
            else if (code == ResponseCode.ErrorProxyRequestProcessingFailed)
            {
                return "ErrorProxyRequestProcessingFailed";
            }
            else if (code == ResponseCode.ErrorProxyTokenExpired)
            {
                return "ErrorProxyTokenExpired";
            }
            else if (code == ResponseCode.ErrorPublicFolderRequestProcessingFailed)
            {
                return "ErrorPublicFolderRequestProcessingFailed";
            }
            else if (code == ResponseCode.ErrorPublicFolderServerNotFound)
            {
                return "ErrorPublicFolderServerNotFound";
            }
            else if (code == ResponseCode.ErrorQueryFilterTooLong)
            {
                // ErrorQueryFilterTooLong, ErrorRestrictionTooComplex and ErrorRestrictionTooLong
                // at positions 262, 275 and 276 share the TooLong or TooComplex pattern, yet each
                // keeps its own branch and text.
                return "ErrorQueryFilterTooLong";
            }
            else if (code == ResponseCode.ErrorQuotaExceeded)
            {
                return "ErrorQuotaExceeded";
            }
            else if (code == ResponseCode.ErrorReadEventsFailed)
            {
                return "ErrorReadEventsFailed";
            }
            else if (code == ResponseCode.ErrorReadReceiptNotPending)
            {
                // ErrorReadReceiptNotPending at 265 and ErrorReadEventsFailed at 264 share only
                // the word Read; alphabetical placement is all that puts them side by side.
                return "ErrorReadReceiptNotPending";
            }
            else if (code == ResponseCode.ErrorRecurrenceEndDateTooBig)
            {
                return "ErrorRecurrenceEndDateTooBig";
            }
            else if (code == ResponseCode.ErrorRecurrenceHasNoOccurrence)
            {
                return "ErrorRecurrenceHasNoOccurrence";
            }
            else if (code == ResponseCode.ErrorRemoveDelegatesFailed)
            {
                return "ErrorRemoveDelegatesFailed";
            }
            else if (code == ResponseCode.ErrorRequestAborted)
            {
                return "ErrorRequestAborted";
            }
            else if (code == ResponseCode.ErrorRequestStreamTooBig)
            {
                return "ErrorRequestStreamTooBig";
            }
            else if (code == ResponseCode.ErrorRequiredPropertyMissing)
            {
                // ErrorRequiredPropertyMissing at 271 puts Required first, unlike the codes that
                // end in Required; a text search for Required would find it, a search for a
                // Required suffix would not.
                return "ErrorRequiredPropertyMissing";
            }
            else if (code == ResponseCode.ErrorResolveNamesInvalidFolderType)
            {
                return "ErrorResolveNamesInvalidFolderType";
            }
            else if (code == ResponseCode.ErrorResolveNamesOnlyOneContactsFolderAllowed)
            {
                return "ErrorResolveNamesOnlyOneContactsFolderAllowed";
            }
            else if (code == ResponseCode.ErrorResponseSchemaValidation)
            {
                // ErrorResponseSchemaValidation at 274 ends in the same words as
                // ErrorSchemaValidation at 279. A text search for SchemaValidation would hit both,
                // but the enum test hits only one.
                return "ErrorResponseSchemaValidation";
            }
            else if (code == ResponseCode.ErrorRestrictionTooComplex)
            {
                return "ErrorRestrictionTooComplex";
            }
            else if (code == ResponseCode.ErrorRestrictionTooLong)
            {
                return "ErrorRestrictionTooLong";
            }
            else if (code == ResponseCode.ErrorResultSetTooBig)
            {
                // ErrorResultSetTooBig at 277 joins ErrorCalendarViewRangeTooBig,
                // ErrorRequestStreamTooBig and others ending in TooBig; none of them share a
                // branch.
                return "ErrorResultSetTooBig";
            }
            else if (code == ResponseCode.ErrorSavedItemFolderNotFound)
            {
                return "ErrorSavedItemFolderNotFound";
            }
            else if (code == ResponseCode.ErrorSchemaValidation)
            {
                return "ErrorSchemaValidation";
            }
            else if (code == ResponseCode.ErrorSearchFolderNotInitialized)
            {
                return "ErrorSearchFolderNotInitialized";
            }
            else if (code == ResponseCode.ErrorSendAsDenied)
            {
                return "ErrorSendAsDenied";
            }
            else if (code == ResponseCode.ErrorSendMeetingCancellationsRequired)
            {
                return "ErrorSendMeetingCancellationsRequired";
            }
            else if (code == ResponseCode.ErrorSendMeetingInvitationsOrCancellationsRequired)
            {
                // ErrorSendMeetingInvitationsOrCancellationsRequired sits between the
                // cancellations-only and invitations-only codes; all three are distinct members,
                // and the combined name is never produced for either single one.
                return "ErrorSendMeetingInvitationsOrCancellationsRequired";
            }
            else if (code == ResponseCode.ErrorSendMeetingInvitationsRequired)
            {
                return "ErrorSendMeetingInvitationsRequired";
            }
            else if (code == ResponseCode.ErrorSentMeetingRequestUpdate)
            {
                return "ErrorSentMeetingRequestUpdate";
            }
            else if (code == ResponseCode.ErrorSentTaskRequestUpdate)
            {
                return "ErrorSentTaskRequestUpdate";
            }
            else if (code == ResponseCode.ErrorServerBusy)
            {
                // Position 287. Even a common code such as ErrorServerBusy pays for every test
                // above it; the chain has no shortcut, so within it, moving a code higher is what
                // shortens its path.
                return "ErrorServerBusy";
            }
            else if (code == ResponseCode.ErrorServiceDiscoveryFailed)
            {
                return "ErrorServiceDiscoveryFailed";
            }
            else if (code == ResponseCode.ErrorStaleObject)
            {
                // ErrorStaleObject at 289 and ErrorObjectTypeChanged at 244 both mention Object
                // but are matched separately and keep two separate texts.
                return "ErrorStaleObject";
            }
            else if (code == ResponseCode.ErrorSubscriptionAccessDenied)
            {
                return "ErrorSubscriptionAccessDenied";
            }
            else if (code == ResponseCode.ErrorSubscriptionDelegateAccessNotSupported)
            {
                return "ErrorSubscriptionDelegateAccessNotSupported";
            }
            else if (code == ResponseCode.ErrorSubscriptionNotFound)
            {
                return "ErrorSubscriptionNotFound";
            }
            else if (code == ResponseCode.ErrorSyncFolderNotFound)
            {
                return "ErrorSyncFolderNotFound";
            }
            else if (code == ResponseCode.ErrorTimeIntervalTooBig)
            {
                // ErrorTimeIntervalTooBig at 294 and ErrorInvalidTimeInterval at 183 are unrelated
                // tests; position alone says nothing about meaning.
                return "ErrorTimeIntervalTooBig";
            }
            else if (code == ResponseCode.ErrorTimeoutExpired)
            {
                return "ErrorTimeoutExpired";
            }
            else if (code == ResponseCode.ErrorToFolderNotFound)
            {
                // ErrorToFolderNotFound at 296 and ErrorSavedItemFolderNotFound at 278 are folder
                // lookup codes with distinct names; each is matched on its own.
                return "ErrorToFolderNotFound";
            }
            else if (code == ResponseCode.ErrorTokenSerializationDenied)
            {
                return "ErrorTokenSerializationDenied";
            }
            else if (code == ResponseCode.ErrorUnableToGetUserOofSettings)
            {
                return "ErrorUnableToGetUserOofSettings";
            }
            else if (code == ResponseCode.ErrorUnsupportedCulture)
            {
                return "ErrorUnsupportedCulture";
            }
            else if (code == ResponseCode.ErrorUnsupportedMapiPropertyType)
            {
                // The literal writes Mapi with one capital, exactly as the member is spelled, so a
                // caller matching against the all-capitals form under ordinal comparison would not
                // get a match.
                return "ErrorUnsupportedMapiPropertyType";
            }
            else if (code == ResponseCode.ErrorUnsupportedMimeConversion)
            {
                return "ErrorUnsupportedMimeConversion";
            }
            else if (code == ResponseCode.ErrorUnsupportedPathForQuery)
            {
                return "ErrorUnsupportedPathForQuery";
            }
            else if (code == ResponseCode.ErrorUnsupportedPathForSortGroup)
            {
                return "ErrorUnsupportedPathForSortGroup";
            }
            else if (code == ResponseCode.ErrorUnsupportedPropertyDefinition)
            {
                return "ErrorUnsupportedPropertyDefinition";
            }
            else if (code == ResponseCode.ErrorUnsupportedQueryFilter)
            {
                return "ErrorUnsupportedQueryFilter";
            }
            else if (code == ResponseCode.ErrorUnsupportedRecurrence)
            {
                return "ErrorUnsupportedRecurrence";
            }
            else if (code == ResponseCode.ErrorUnsupportedSubFilter)
            {
                // The ErrorUnsupported codes from ErrorUnsupportedCulture to
                // ErrorUnsupportedTypeForConversion fill positions 299 to 308;
                // ErrorUnsupportedSubFilter keeps a capital F, while ErrorInvalidSubfilterType at
                // 177 uses a small f.
                return "ErrorUnsupportedSubFilter";
            }
            else if (code == ResponseCode.ErrorUnsupportedTypeForConversion)
            {
                return "ErrorUnsupportedTypeForConversion";
            }
            else if (code == ResponseCode.ErrorUpdateDelegatesFailed)
            {
                return "ErrorUpdateDelegatesFailed";
            }
            else if (code == ResponseCode.ErrorUpdatePropertyMismatch)
            {
                return "ErrorUpdatePropertyMismatch";
            }
            else if (code == ResponseCode.ErrorVirusDetected)
            {
                // ErrorVirusDetected and ErrorVirusMessageDeleted at 311 and 312 are separate
                // members with separate names.
                return "ErrorVirusDetected";
            }
            else if (code == ResponseCode.ErrorVirusMessageDeleted)
            {
                return "ErrorVirusMessageDeleted";
            }
            else if (code == ResponseCode.ErrorVoiceMailNotImplemented)
            {
                return "ErrorVoiceMailNotImplemented";
            }
            else if (code == ResponseCode.ErrorWebRequestInInvalidState)
            {
                return "ErrorWebRequestInInvalidState";
            }
            else if (code == ResponseCode.ErrorWin32InteropError)
            {
                // ErrorVoiceMailNotImplemented, ErrorWebRequestInInvalidState and
                // ErrorWin32InteropError fill 313 to 315; the digits in Win32 are part of the
                // member name and appear in the literal as written.
                return "ErrorWin32InteropError";
            }
            else if (code == ResponseCode.ErrorWorkingHoursSaveFailed)
            {
                return "ErrorWorkingHoursSaveFailed";
            }
            else if (code == ResponseCode.ErrorWorkingHoursXmlMalformed)
            {
                // Position 317, the end of the mostly alphabetical run. Every code tested after
                // this point pays at least 318 comparisons, so codes in the later section always
                // cost more to name than any code above.
                return "ErrorWorkingHoursXmlMalformed";
            }
            else if (code == ResponseCode.ErrorArchiveFolderPathCreation)
            {
                // From here on the branches no longer follow alphabetical order. When adding a
                // code, search the whole chain for an existing branch, not just its alphabetical
                // neighbourhood, so that no member is listed twice. A second branch for the same
                // member would never be reached.
                return "ErrorArchiveFolderPathCreation";
            }
            else if (code == ResponseCode.ErrorArchiveMailboxNotEnabled)
            {
                // ErrorArchiveMailboxNotEnabled is test 319, yet ErrorArchiveMailboxSearchFailed,
                // another archive code of this later section, is at 435; even here related names
                // are not kept together.
                return "ErrorArchiveMailboxNotEnabled";
            }
            else if (code == ResponseCode.ErrorArchiveMailboxServiceDiscoveryFailed)
            {
                return "ErrorArchiveMailboxServiceDiscoveryFailed";
            }
            else if (code == ResponseCode.ErrorCalendarIsCancelledForAccept)
            {
                // Worked cost: ErrorCalendarIsCancelledForAccept needs 321 comparisons, against 30
                // for ErrorCalendarIsDelegatedForAccept, though both are calendar codes for the
                // same action.
                return "ErrorCalendarIsCancelledForAccept";
            }
            else if (code == ResponseCode.ErrorCalendarIsCancelledForDecline)
            {
                return "ErrorCalendarIsCancelledForDecline";
            }
            else if (code == ResponseCode.ErrorCalendarIsCancelledForRemove)
            {
                return "ErrorCalendarIsCancelledForRemove";
            }
            else if (code == ResponseCode.ErrorCalendarIsCancelledForTentative)
            {
                return "ErrorCalendarIsCancelledForTentative";
            }
            else if (code == ResponseCode.ErrorCallerIsInvalidADAccount)
            {
                // ErrorCallerIsInvalidADAccount, position 325, keeps AD in capitals like
                // ErrorADOperation near the top, while ErrorAccountDisabled at position 4 is an
                // unrelated member despite the shared word Account.
                return "ErrorCallerIsInvalidADAccount";
            }
            else if (code == ResponseCode.ErrorCannotArchiveCalendarContactTaskFolderException)
            {
                // Three ErrorCannotArchive codes at 326 to 328 name calendar, contact and task
                // folders, public folders and the archive mailbox; the first one's literal ends in
                // Exception, which belongs to its member name and is returned as is.
                return "ErrorCannotArchiveCalendarContactTaskFolderException";
            }
            else if (code == ResponseCode.ErrorCannotArchiveItemsInPublicFolders)
            {
                return "ErrorCannotArchiveItemsInPublicFolders";
            }
            else if (code == ResponseCode.ErrorCannotArchiveItemsInArchiveMailbox)
            {
                return "ErrorCannotArchiveItemsInArchiveMailbox";
            }
            else if (code == ResponseCode.ErrorCannotDisableMandatoryExtension)
            {
                // ErrorCannotDisableMandatoryExtension at 329 and ErrorExtensionNotFound at 345
                // are the two Extension codes, both in the later section.
                return "ErrorCannotDisableMandatoryExtension";
            }
            else if (code == ResponseCode.ErrorCannotGetSourceFolderPath)
            {
                return "ErrorCannotGetSourceFolderPath";
            }
            else if (code == ResponseCode.ErrorCannotGetExternalEcpUrl)
            {
                // ErrorCannotGetSourceFolderPath at 330 and ErrorCannotGetExternalEcpUrl at 331
                // stand in reverse alphabetical order, so position here follows no sort; only
                // value decides the branch.
                return "ErrorCannotGetExternalEcpUrl";
            }
            else if (code == ResponseCode.ErrorCannotEmptyFolder)
            {
                // ErrorCannotEmptyFolder at 332 is placed between the external URL and search
                // folder codes rather than near ErrorCannotDeleteObject at 48; the order here is
                // not something the result depends on.
                return "ErrorCannotEmptyFolder";
            }
            else if (code == ResponseCode.ErrorCannotSpecifySearchFolderAsSourceFolder)
            {
                return "ErrorCannotSpecifySearchFolderAsSourceFolder";
            }
            else if (code == ResponseCode.ErrorClientDisconnected)
            {
                // ErrorClientDisconnected and the two ErrorClientIntent codes, positions 334 to
                // 336, are tested only after all earlier branches fail, so each costs over three
                // hundred comparisons.
                return "ErrorClientDisconnected";
            }
            else if (code == ResponseCode.ErrorClientIntentInvalidStateDefinition)
            {
                return "ErrorClientIntentInvalidStateDefinition";
            }
            else if (code == ResponseCode.ErrorClientIntentNotFound)
            {
                return "ErrorClientIntentNotFound";
            }
            else if (code == ResponseCode.ErrorContainsFilterWrongType)
            {
                return "ErrorContainsFilterWrongType";
            }
            else if (code == ResponseCode.ErrorContentIndexingNotEnabled)
            {
                return "ErrorContentIndexingNotEnabled";
            }
            else if (code == ResponseCode.ErrorCrossSiteRequest)
            {
                return "ErrorCrossSiteRequest";
            }
            else if (code == ResponseCode.ErrorDeleteUnifiedMessagingPromptFailed)
            {
                return "ErrorDeleteUnifiedMessagingPromptFailed";
            }
            else if (code == ResponseCode.ErrorDistributionListMemberNotExist)
            {
                // ErrorDistributionListMemberNotExist at 341 and
                // ErrorInvalidImDistributionGroupSmtpAddress at 353 both mention distribution
                // lists or groups by name but are matched separately.
                return "ErrorDistributionListMemberNotExist";
            }
            else if (code == ResponseCode.ErrorExceededConnectionCount)
            {
                // The three ErrorExceeded codes for connections, subscriptions and find counts sit
                // at 342 to 344, while ErrorQuotaExceeded at 263 and ErrorSubmissionQuotaExceeded
                // at 375 put the word last.
                return "ErrorExceededConnectionCount";
            }
            else if (code == ResponseCode.ErrorExceededSubscriptionCount)
            {
                return "ErrorExceededSubscriptionCount";
            }
            else if (code == ResponseCode.ErrorExceededFindCountLimit)
            {
                return "ErrorExceededFindCountLimit";
            }

            else if (code == ResponseCode.ErrorExtensionNotFound)
            {
                // The blank lines around some branches are layout only. Every test in the chain,
                // blank line or not, is part of the same else-if sequence.
                return "ErrorExtensionNotFound";
            }

            else if (code == ResponseCode.ErrorImContactLimitReached)
            {
                // The codes with Im in their names begin at 346; they continue to 348, pick up
                // again at 352 to 354 and end with ErrorUnableToRemoveImContactFromGroup at 389.
                return "ErrorImContactLimitReached";
            }

            else if (code == ResponseCode.ErrorImGroupDisplayNameAlreadyExists)
            {
                return "ErrorImGroupDisplayNameAlreadyExists";
            }

            else if (code == ResponseCode.ErrorImGroupLimitReached)
            {
                return "ErrorImGroupLimitReached";
            }

            else if (code == ResponseCode.ErrorInvalidArgument)
            {
                // ErrorInvalidArgument, position 349, is the later counterpart of
                // ErrorMissingArgument at 216; the contact email address and index codes that
                // follow, at 350 and 351, are also matched one value each.
                return "ErrorInvalidArgument";
            }
            else if (code == ResponseCode.ErrorInvalidContactEmailAddress)
            {
                return "ErrorInvalidContactEmailAddress";
            }
            else if (code == ResponseCode.ErrorInvalidContactEmailIndex)
            {
                return "ErrorInvalidContactEmailIndex";
            }

            else if (code == ResponseCode.ErrorInvalidImContactId)
            {
                return "ErrorInvalidImContactId";
            }

            else if (code == ResponseCode.ErrorInvalidImDistributionGroupSmtpAddress)
            {
                return "ErrorInvalidImDistributionGroupSmtpAddress";
            }

            else if (code == ResponseCode.ErrorInvalidImGroupId)
            {
                return "ErrorInvalidImGroupId";
            }

            else if (code == ResponseCode.ErrorInvalidItemForOperationArchiveItem)
            {
                // The tenth ErrorInvalidItemForOperation code; the other nine are at 130 to 138,
                // so this one costs 355 comparisons.
                return "ErrorInvalidItemForOperationArchiveItem";
            }
            else if (code == ResponseCode.ErrorInvalidLogonType)
            {
                return "ErrorInvalidLogonType";
            }
            else if (code == ResponseCode.ErrorInvalidMailbox)
            {
                return "ErrorInvalidMailbox";
            }
            else if (code == ResponseCode.ErrorInvalidPhoneCallId)
            {
                // ErrorInvalidPhoneCallId, ErrorInvalidPhoneNumber and later
                // ErrorPhoneNumberNotDialable at 358, 359 and 370 are the phone codes; each
                // literal copies its member.
                return "ErrorInvalidPhoneCallId";
            }
            else if (code == ResponseCode.ErrorInvalidPhoneNumber)
            {
                return "ErrorInvalidPhoneNumber";
            }
            else if (code == ResponseCode.ErrorInvalidRetentionTagTypeMismatch)
            {
                // Four ErrorInvalidRetentionTag codes run from 360 to 363, and a fifth,
                // ErrorInvalidRetentionTagNone, is the very last test at 439; their order here is
                // not alphabetical either.
                return "ErrorInvalidRetentionTagTypeMismatch";
            }
            else if (code == ResponseCode.ErrorInvalidRetentionTagInvisible)
            {
                return "ErrorInvalidRetentionTagInvisible";
            }
            else if (code == ResponseCode.ErrorInvalidRetentionTagInheritance)
            {
                return "ErrorInvalidRetentionTagInheritance";
            }
            else if (code == ResponseCode.ErrorInvalidRetentionTagIdGuid)
            {
                return "ErrorInvalidRetentionTagIdGuid";
            }

            else if (code == ResponseCode.ErrorInvalidSIPUri)
            {
                // The literal keeps SIP in capitals with Uri in mixed case, copying the member
                // exactly; ErrorInvalidSid at 175 shares letters but not value.
                return "ErrorInvalidSIPUri";
            }

            else if (code == ResponseCode.ErrorIPGatewayNotFound)
            {
                return "ErrorIPGatewayNotFound";
            }

            else if (code == ResponseCode.ErrorMailboxHoldNotFound)
            {
                // ErrorMailboxHoldNotFound, ErrorMailTipsDisabled and
                // ErrorMultiLegacyMailboxAccess at 366 to 368 are grouped loosely by initial
                // letter, unlike the mostly alphabetical run above.
                return "ErrorMailboxHoldNotFound";
            }
            else if (code == ResponseCode.ErrorMailTipsDisabled)
            {
                return "ErrorMailTipsDisabled";
            }
            else if (code == ResponseCode.ErrorMultiLegacyMailboxAccess)
            {
                return "ErrorMultiLegacyMailboxAccess";
            }
            else if (code == ResponseCode.ErrorNoPublicFolderServerAvailable)
            {
                return "ErrorNoPublicFolderServerAvailable";
            }

            else if (code == ResponseCode.ErrorPhoneNumberNotDialable)
            {
                return "ErrorPhoneNumberNotDialable";
            }

            else if (code == ResponseCode.ErrorPromptPublishingOperationFailed)
            {
                // ErrorPromptPublishingOperationFailed at 371 is unrelated in the chain to
                // ErrorUnifiedMessagingPromptNotFound at 386 and
                // ErrorDeleteUnifiedMessagingPromptFailed at 340, though all mention prompts.
                return "ErrorPromptPublishingOperationFailed";
            }

            else if (code == ResponseCode.ErrorPublicFolderMailboxDiscoveryFailed)
            {
                return "ErrorPublicFolderMailboxDiscoveryFailed";
            }
            else if (code == ResponseCode.ErrorPublicFolderOperationFailed)
            {
                return "ErrorPublicFolderOperationFailed";
            }
            else if (code == ResponseCode.ErrorPublicFolderSyncException)
            {
                return "ErrorPublicFolderSyncException";
            }
            else if (code == ResponseCode.ErrorSubmissionQuotaExceeded)
            {
                // ErrorSubmissionQuotaExceeded at 375 and ErrorQuotaExceeded at 263 are separate
                // values; ErrorIndividualMailboxLimitReached at 94 is another limit code with no
                // shared branch.
                return "ErrorSubmissionQuotaExceeded";
            }
            else if (code == ResponseCode.ErrorSubscriptionUnsubscribed)
            {
                return "ErrorSubscriptionUnsubscribed";
            }
            else if (code == ResponseCode.ErrorTeamMailboxNotFound)
            {
                // Seven ErrorTeamMailbox codes run from 377 to 383. The last,
                // ErrorTeamMailboxErrorUnknown, contains Error twice, and the literal keeps both,
                // so a caller stripping a leading Error still sees Error inside.
                return "ErrorTeamMailboxNotFound";
            }
            else if (code == ResponseCode.ErrorTeamMailboxNotLinkedToSharePoint)
            {
                return "ErrorTeamMailboxNotLinkedToSharePoint";
            }
            else if (code == ResponseCode.ErrorTeamMailboxUrlValidationFailed)
            {
                return "ErrorTeamMailboxUrlValidationFailed";
            }
            else if (code == ResponseCode.ErrorTeamMailboxNotAuthorizedOwner)
            {
                return "ErrorTeamMailboxNotAuthorizedOwner";
            }
            else if (code == ResponseCode.ErrorTeamMailboxActiveToPendingDelete)
            {
                return "ErrorTeamMailboxActiveToPendingDelete";
            }
            else if (code == ResponseCode.ErrorTeamMailboxFailedSendingNotifications)
            {
                return "ErrorTeamMailboxFailedSendingNotifications";
            }
            else if (code == ResponseCode.ErrorTeamMailboxErrorUnknown)
            {
                return "ErrorTeamMailboxErrorUnknown";
            }
            else if (code == ResponseCode.ErrorUnifiedMessagingDialPlanNotFound)
            {
                // Five ErrorUnifiedMessaging codes at 384 to 388 have relatives elsewhere:
                // ErrorDeleteUnifiedMessagingPromptFailed at 340,
                // ErrorUserNotUnifiedMessagingEnabled at 390 and ErrorUMServerUnavailable at 425.
                return "ErrorUnifiedMessagingDialPlanNotFound";
            }
            else if (code == ResponseCode.ErrorUnifiedMessagingReportDataNotFound)
            {
                return "ErrorUnifiedMessagingReportDataNotFound";
            }
            else if (code == ResponseCode.ErrorUnifiedMessagingPromptNotFound)
            {
                return "ErrorUnifiedMessagingPromptNotFound";
            }
            else if (code == ResponseCode.ErrorUnifiedMessagingRequestFailed)
            {
                return "ErrorUnifiedMessagingRequestFailed";
            }
            else if (code == ResponseCode.ErrorUnifiedMessagingServerNotFound)
            {
                return "ErrorUnifiedMessagingServerNotFound";
            }
            else if (code == ResponseCode.ErrorUnableToRemoveImContactFromGroup)
            {
                return "ErrorUnableToRemoveImContactFromGroup";
            }

            else if (code == ResponseCode.ErrorUserNotUnifiedMessagingEnabled)
            {
                return "ErrorUserNotUnifiedMessagingEnabled";
            }
            else if (code == ResponseCode.ErrorValueOutOfRange)
            {
                return "ErrorValueOutOfRange";
            }
            else if (code == ResponseCode.ErrorWrongServerVersion)
            {
                // ErrorWrongServerVersion at 392 and ErrorWrongServerVersionDelegate at 393 form
                // one more prefix pair; whole-value equality keeps them apart in either order.
                return "ErrorWrongServerVersion";
            }
            else if (code == ResponseCode.ErrorWrongServerVersionDelegate)
            {
                return "ErrorWrongServerVersionDelegate";
            }
            else if (code == ResponseCode.ErrorMissingInformationSharingFolderId)
            {
                // ErrorMissingInformationSharingFolderId, position 394, opens a run of sharing and
                // federation codes; its two MissingInformation relatives are back at 219 and 220.
                return "ErrorMissingInformationSharingFolderId";
            }
            else if (code == ResponseCode.ErrorDuplicateSOAPHeader)
            {
                return "ErrorDuplicateSOAPHeader";
            }
            else if (code == ResponseCode.ErrorSharingSynchronizationFailed)
            {
                return "ErrorSharingSynchronizationFailed";
            }
            else if (code == ResponseCode.ErrorSharingNoExternalEwsAvailable)
            {
                return "ErrorSharingNoExternalEwsAvailable";
            }
            else if (code == ResponseCode.ErrorFreeBusyDLLimitReached)
            {
                return "ErrorFreeBusyDLLimitReached";
            }
            else if (code == ResponseCode.ErrorInvalidGetSharingFolderRequest)
            {
                return "ErrorInvalidGetSharingFolderRequest";
            }
            else if (code == ResponseCode.ErrorNotAllowedExternalSharingByPolicy)
            {
                // Three NotAllowedByPolicy codes for external sharing, users and permissions sit
                // at 400 to 402; a caller testing for policy refusals needs all three texts.
                return "ErrorNotAllowedExternalSharingByPolicy";
            }
            else if (code == ResponseCode.ErrorUserNotAllowedByPolicy)
            {
                return "ErrorUserNotAllowedByPolicy";
            }
            else if (code == ResponseCode.ErrorPermissionNotAllowedByPolicy)
            {
                return "ErrorPermissionNotAllowedByPolicy";
            }
            else if (code == ResponseCode.ErrorOrganizationNotFederated)
            {
                // ErrorOrganizationNotFederated, ErrorInvalidOrganizationRelationshipForFreeBusy
                // and ErrorInvalidFederatedOrganizationId at 403, 410 and 411 mention
                // organizations; ErrorUserWithoutFederatedProxyAddress at 409 shares the word
                // Federated.
                return "ErrorOrganizationNotFederated";
            }
            else if (code == ResponseCode.ErrorMailboxFailover)
            {
                return "ErrorMailboxFailover";
            }
            else if (code == ResponseCode.ErrorInvalidExternalSharingInitiator)
            {
                return "ErrorInvalidExternalSharingInitiator";
            }
            else if (code == ResponseCode.ErrorMessageTrackingPermanentError)
            {
                // ErrorMessageTrackingPermanentError and ErrorMessageTrackingTransientError, at
                // 406 and 407, differ in one word, like ErrorInternalServerError and
                // ErrorInternalServerTransientError near the top; each literal copies its own
                // member.
                return "ErrorMessageTrackingPermanentError";
            }
            else if (code == ResponseCode.ErrorMessageTrackingTransientError)
            {
                return "ErrorMessageTrackingTransientError";
            }
            else if (code == ResponseCode.ErrorMessageTrackingNoSuchDomain)
            {
                return "ErrorMessageTrackingNoSuchDomain";
            }
            else if (code == ResponseCode.ErrorUserWithoutFederatedProxyAddress)
            {
                return "ErrorUserWithoutFederatedProxyAddress";
            }
            else if (code == ResponseCode.ErrorInvalidOrganizationRelationshipForFreeBusy)
            {
                return "ErrorInvalidOrganizationRelationshipForFreeBusy";
            }
            else if (code == ResponseCode.ErrorInvalidFederatedOrganizationId)
            {
                return "ErrorInvalidFederatedOrganizationId";
            }
            else if (code == ResponseCode.ErrorInvalidExternalSharingSubscriber)
            {
                // ErrorInvalidExternalSharingSubscriber, ErrorInvalidSharingData,
                // ErrorInvalidSharingMessage and ErrorNotSupportedSharingMessage at 412 to 415 add
                // to ErrorInvalidExternalSharingInitiator at 405 and the sharing codes at 396 and
                // 397.
                return "ErrorInvalidExternalSharingSubscriber";
            }
            else if (code == ResponseCode.ErrorInvalidSharingData)
            {
                return "ErrorInvalidSharingData";
            }
            else if (code == ResponseCode.ErrorInvalidSharingMessage)
            {
                return "ErrorInvalidSharingMessage";
            }
            else if (code == ResponseCode.ErrorNotSupportedSharingMessage)
            {
                return "ErrorNotSupportedSharingMessage";
            }
            else if (code == ResponseCode.ErrorApplyConversationActionFailed)
            {
                // ErrorApplyConversationActionFailed at 416 is matched by value like the rest and
                // brings no detail beyond its name.
                return "ErrorApplyConversationActionFailed";
            }
            else if (code == ResponseCode.ErrorInboxRulesValidationError)
            {
                // The three rule codes at 417 to 419, from ErrorInboxRulesValidationError to
                // ErrorRulesOverQuota, return their member names unchanged, including the product
                // word in the middle one.
                return "ErrorInboxRulesValidationError";
            }
            else if (code == ResponseCode.ErrorOutlookRuleBlobExists)
            {
                return "ErrorOutlookRuleBlobExists";
            }
            else if (code == ResponseCode.ErrorRulesOverQuota)
            {
                return "ErrorRulesOverQuota";
            }
            else if (code == ResponseCode.ErrorNewEventStreamConnectionOpened)
            {
                // ErrorNewEventStreamConnectionOpened and ErrorMissedNotificationEvents at 420 and
                // 421 are plain value tests like the rest; nothing here inspects event data.
                return "ErrorNewEventStreamConnectionOpened";
            }
            else if (code == ResponseCode.ErrorMissedNotificationEvents)
            {
                return "ErrorMissedNotificationEvents";
            }
            else if (code == ResponseCode.ErrorDuplicateLegacyDistinguishedName)
            {
                return "ErrorDuplicateLegacyDistinguishedName";
            }
            else if (code == ResponseCode.ErrorInvalidClientAccessTokenRequest)
            {
                return "ErrorInvalidClientAccessTokenRequest";
            }
            else if (code == ResponseCode.ErrorNoSpeechDetected)
            {
                // Speech codes ErrorNoSpeechDetected and ErrorSpeechGrammarError at 424 and 428
                // enclose ErrorUMServerUnavailable, ErrorRecipientNotFound and
                // ErrorRecognizerNotInstalled; ErrorRecipientNotFound here at 426 is distinct from
                // ErrorMailRecipientNotFound at 206.
                return "ErrorNoSpeechDetected";
            }
            else if (code == ResponseCode.ErrorUMServerUnavailable)
            {
                return "ErrorUMServerUnavailable";
            }
            else if (code == ResponseCode.ErrorRecipientNotFound)
            {
                return "ErrorRecipientNotFound";
            }
            else if (code == ResponseCode.ErrorRecognizerNotInstalled)
            {
                return "ErrorRecognizerNotInstalled";
            }
            else if (code == ResponseCode.ErrorSpeechGrammarError)
            {
                return "ErrorSpeechGrammarError";
            }
            else if (code == ResponseCode.ErrorInvalidManagementRoleHeader)
            {
                // ErrorInvalidManagementRoleHeader at 429 and ErrorDuplicateSOAPHeader at 395 are
                // both header codes by name; placement gives them no grouping.
                return "ErrorInvalidManagementRoleHeader";
            }
            else if (code == ResponseCode.ErrorLocationServicesDisabled)
            {
                // Four ErrorLocationServices codes at 430 to 433 cover disabled, timed out, failed
                // and invalid requests, in that order, which is not alphabetical.
                return "ErrorLocationServicesDisabled";
            }
            else if (code == ResponseCode.ErrorLocationServicesRequestTimedOut)
            {
                return "ErrorLocationServicesRequestTimedOut";
            }
            else if (code == ResponseCode.ErrorLocationServicesRequestFailed)
            {
                return "ErrorLocationServicesRequestFailed";
            }
            else if (code == ResponseCode.ErrorLocationServicesInvalidRequest)
            {
                return "ErrorLocationServicesInvalidRequest";
            }
            else if (code == ResponseCode.ErrorMailboxScopeNotAllowedWithoutQueryString)
            {
                // ErrorMailboxScopeNotAllowedWithoutQueryString at 434,
                // ErrorArchiveMailboxSearchFailed at 435 and ErrorInvalidPhotoSize at 436 are
                // among the last codes, so each costs over four hundred comparisons.
                return "ErrorMailboxScopeNotAllowedWithoutQueryString";
            }
            else if (code == ResponseCode.ErrorArchiveMailboxSearchFailed)
            {
                return "ErrorArchiveMailboxSearchFailed";
            }
            else if (code == ResponseCode.ErrorInvalidPhotoSize)
            {
                return "ErrorInvalidPhotoSize";
            }
            else if (code == ResponseCode.ErrorSearchQueryHasTooManyKeywords)
            {
                // ErrorSearchQueryHasTooManyKeywords and ErrorSearchTooManyMailboxes at 437 and
                // 438 are the last codes before ErrorInvalidRetentionTagNone; a value that matches
                // here has already failed 436 tests.
                return "ErrorSearchQueryHasTooManyKeywords";
            }
            else if (code == ResponseCode.ErrorSearchTooManyMailboxes)
            {
                return "ErrorSearchTooManyMailboxes";
            }
            else if (code == ResponseCode.ErrorInvalidRetentionTagNone)
            {
                // This is the last explicit test. Any new branch placed after the final else will
                // not compile, so additions go above this point.
                return "ErrorInvalidRetentionTagNone";
            }
            else
            {
                // Every code without its own branch ends here, so an unlisted value, a newly added
                // enum member or an integer cast to ResponseCode outside the declared members all
                // come out as this name rather than raising an error. The
                // ErrorDiscoverySearchesDisabled member itself has no branch above and reaches
                // this name only through the fallback. A new code therefore needs its own branch,
                // or its name will be reported as this one in logs and error reports.
                return "ErrorDiscoverySearchesDisabled";
            }
        }
    }
}
