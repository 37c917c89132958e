/*
 * Converts between enum values and the exact text used for them when requests are written and
 * responses are read. Most enums get two static overloads with the same name: string in, enum out,
 * and enum in, string out. Each method tests the input with a chain of equality checks and ends
 * with a fixed fallback, so unknown text, null or an unlisted enum value yields that fallback and
 * no exception. String comparisons use C#'s ordinal, case-sensitive `==`. Most text matches the
 * enum member name, but some pairs use codes such as "SendOnlyToAll", "EXCH", lowercase package
 * names or digits. The class holds no state, and the methods can be called in any order.
 */
using System;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public partial class EnumUtil
    {
        /// <summary>
        /// Writes Calendar and Task under their own names. Every other value, including None, falls
        /// through to the text "None".
        /// </summary>
        internal static string ParseReminderGroup(ReminderGroup group)
        {
            if (group == ReminderGroup.Calendar)
            {
                return "Calendar";
            }
            else if (group == ReminderGroup.Task)
            {
                return "Task";
            }

            return "None";
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "calendar" or null gives None. The text "None"
        /// also reaches None through the fallback, so the three values read back as they were
        /// written.
        /// </summary>
        internal static ReminderGroup ParseReminderGroup(String group)
        {
            if (group == "Calendar")
            {
                return ReminderGroup.Calendar;
            }
            else if (group == "Task")
            {
                return ReminderGroup.Task;
            }

            return ReminderGroup.None;
        }

        /// <summary>
        /// All, Current and Old each get their own name. Any other value, such as None, is written
        /// as "None".
        /// </summary>
        internal static string ParseReminderType(ReminderType type)
        {
            if (type == ReminderType.All)
            {
                return "All";
            }
            else if (type == ReminderType.Current)
            {
                return "Current";
            }
            else if (type == ReminderType.Old)
            {
                return "Old";
            }

            return "None";
        }

        /// <summary>
        /// There is no branch for "Old". It and every other string besides "All" and "Current" land
        /// on the fallback. For example, "Old" gives Old, but "None", "" and null also give Old.
        /// </summary>
        internal static ReminderType ParseReminderType(string type)
        {
            if (type == "All")
            {
                return ReminderType.All;
            }
            else if (type == "Current")
            {
                return ReminderType.Current;
            }
                
            // Fallback for all unmatched input, including null, because `==` on a null string
            // simply compares unequal.
            return ReminderType.Old;
        }

       /// <summary>
       /// Only Dismiss is tested, so any other ReminderActionType value is written as "Snooze".
       /// </summary>
       internal static string ParseReminderActionType(ReminderActionType type)
        {
            if (type == ReminderActionType.Dismiss)
            {
                return "Dismiss";
            }
                
            return "Snooze";
        }

        /// <summary>
        /// Exact match on "Dismiss"; "Snooze", "dismiss" or null all return Snooze.
        /// </summary>
        internal static ReminderActionType ParseReminderActionType(string type)
        {
            if (type == "Dismiss")
            {
                return ReminderActionType.Dismiss;
            }
                    
            return ReminderActionType.Snooze;
        }

        /// <summary>
        /// Tests four status names in order. "Read" has no branch of its own and, like any unknown
        /// or null text, reaches Read through the fallback.
        /// </summary>
        internal static MessageTrackingDeliveryStatus ParseMessageTrackingDeliveryStatus(String status)
        {
            if (status == "Unsuccessful")
            {
                return MessageTrackingDeliveryStatus.Unsuccessful;
            }
            else if (status == "Pending")
            {
                return MessageTrackingDeliveryStatus.Pending;
            }
            else if (status == "Delivered")
            {
                return MessageTrackingDeliveryStatus.Delivered;
            }
            else if (status == "Transferred")
            {
                return MessageTrackingDeliveryStatus.Transferred;
            }
            
            // Read doubles as the default for text outside the four names above. A caller cannot
            // distinguish a real "Read" from an unrecognised value.
            return MessageTrackingDeliveryStatus.Read;
        }

        /// <summary>
        /// Mirror of the string overload. Unsuccessful, Pending, Delivered and Transferred get
        /// their names, and any remaining value is written as "Read".
        /// </summary>
        internal static string ParseMessageTrackingDeliveryStatus(MessageTrackingDeliveryStatus status)
        {
            if (status == MessageTrackingDeliveryStatus.Unsuccessful)
            {
                return "Unsuccessful";
            }
            else if (status == MessageTrackingDeliveryStatus.Pending)
            {
                return "Pending";
            }
            else if (status == MessageTrackingDeliveryStatus.Delivered)
            {
                return "Delivered";
            }
            else if (status == MessageTrackingDeliveryStatus.Transferred)
            {
                return "Transferred";
            }

            return "Read";
        }

        /// <summary>
        /// Four property names are matched exactly. "All" and anything unmatched fall through to
        /// UserConfigurationProperty.All. For example, "Dictionary" gives Dictionary, while
        /// "dictionary" gives All.
        /// </summary>
        internal static UserConfigurationProperty ParseUserConfigurationProperty(string property)
        {
            if (property == "Id")
            {
                return UserConfigurationProperty.Id;
            }
            else if (property == "Dictionary")
            {
                return UserConfigurationProperty.Dictionary;
            }
            else if (property == "XmlData")
            {
                return UserConfigurationProperty.XmlData;
            }
            else if (property == "BinaryData")
            {
                return UserConfigurationProperty.BinaryData;
            }
            
            return UserConfigurationProperty.All;
        }

        /// <summary>
        /// Id, Dictionary, XmlData and BinaryData get their names. Every other value is written as
        /// "All", which reads back as All through the string overload's fallback.
        /// </summary>
        internal static string ParseUserConfigurationProperty(UserConfigurationProperty property)
        {
            if (property == UserConfigurationProperty.Id)
            {
                return "Id";
            }
            else if (property == UserConfigurationProperty.Dictionary)
            {
                return "Dictionary";
            }
            else if (property == UserConfigurationProperty.XmlData)
            {
                return "XmlData";
            }
            else if (property == UserConfigurationProperty.BinaryData)
            {
                return "BinaryData";
            }

            return "All";
        }


        /// <summary>
        /// "Organization" and "Forest" are matched. "Site", null and any other text give Site.
        /// </summary>
        internal static MessageTrackingScope ParseMessageTrackingScope(string scope)
        {
            if (scope == "Organization")
            {
                return MessageTrackingScope.Organization;
            }
            else if(scope == "Forest")
            {
                return MessageTrackingScope.Forest;
            }
        
            return MessageTrackingScope.Site;
            
        }

        /// <summary>
        /// Organization and Forest are named explicitly. Any other scope value is written as
        /// "Site".
        /// </summary>
        internal static string ParseMessageTrackingScope(MessageTrackingScope scope)
        {
            if (scope == MessageTrackingScope.Organization)
            {
                return "Organization";
            }
            else if (scope == MessageTrackingScope.Forest)
            {
                return "Forest";
            }

            return "Site";

        }

         /// <summary>
         /// The text for SendToAll is "SendOnlyToAll", not the member name. So "SendOnlyToAll"
         /// gives SendToAll, while the literal "SendToAll" falls through to SendToNone, as do
         /// "SendToNone" and null.
         /// </summary>
         internal static SendMeetingInvitations ParseSendMeetingInvitations(string operation)
        {
            if(operation == "SendOnlyToAll")
            {
                return SendMeetingInvitations.SendToAll;
            }
            else if (operation == "SendToAllAndSaveCopy")
            {
                return SendMeetingInvitations.SendToAllAndSaveCopy;
            }
        
            return SendMeetingInvitations.SendToNone;
            
        }

        /// <summary>
        /// Writes SendToAll as "SendOnlyToAll", matching the string overload, so that pair reads
        /// back unchanged. Values other than the two tested are written as "SendToNone".
        /// </summary>
        internal static string ParseSendMeetingInvitations(SendMeetingInvitations operation)
        {
            if (operation == SendMeetingInvitations.SendToAll)
            {
                return "SendOnlyToAll";
            }
            else if (operation == SendMeetingInvitations.SendToAllAndSaveCopy)
            {
                return "SendToAllAndSaveCopy";
            }

            return "SendToNone";

        }

        /// <summary>
        /// Only "SpecifiedOccurrenceOnly" is tested. "AllOccurrences" and any other input give
        /// AllOccurrences.
        /// </summary>
        internal static AffectedTaskOccurrences ParseAffectedTaskOccurrences(string occurrences)
        {
            if (occurrences == "SpecifiedOccurrenceOnly")
            {
                return AffectedTaskOccurrences.SpecifiedOccurrenceOnly;
            }
        
            return AffectedTaskOccurrences.AllOccurrences;
            
        }

        /// <summary>
        /// SpecifiedOccurrenceOnly is the only value named. Every other value is written as
        /// "AllOccurrences".
        /// </summary>
        internal static string ParseAffectedTaskOccurrences(AffectedTaskOccurrences occurrences)
        {
            if (occurrences == AffectedTaskOccurrences.SpecifiedOccurrenceOnly)
            {
                return "SpecifiedOccurrenceOnly";
            }
          
            return "AllOccurrences";

        }

        /// <summary>
        /// Nine type names are checked one by one. "ByteArray" has no branch and is reached by the
        /// fallback, so unknown or null text also becomes ByteArray. For example, "Integer64" gives
        /// Integer64, and "Int64" gives ByteArray.
        /// </summary>
        internal static UserConfigurationDictionaryObjectType ParseUserConfigurationDictionaryObjectType(string type)
        {
            if (type == "DateTime")
            {
                return UserConfigurationDictionaryObjectType.DateTime;
            } 
            else if (type == "Boolean")
            {
                return UserConfigurationDictionaryObjectType.Boolean;
            }
            else if (type == "Byte")
            {
                return UserConfigurationDictionaryObjectType.Byte;
            }
            else if (type == "String")
            {
                return UserConfigurationDictionaryObjectType.String;
            }
            else if (type == "Integer32")
            {
                return UserConfigurationDictionaryObjectType.Integer32;
            }
            else if (type == "UnsignedInteger32")
            {
                return UserConfigurationDictionaryObjectType.UnsignedInteger32;
            }
            else if (type == "Integer64")
            {
                return UserConfigurationDictionaryObjectType.Integer64;
            }
            else if (type == "UnsignedInteger64")
            {
                return UserConfigurationDictionaryObjectType.UnsignedInteger64;
            }
            else if (type == "StringArray")
            {
                return UserConfigurationDictionaryObjectType.StringArray;
            }
            
            // Default for every string not matched above.
            return UserConfigurationDictionaryObjectType.ByteArray;
        }

        /// <summary>
        /// Mirror of the string overload. The nine tested values get their names, and any other
        /// value, including ByteArray, is written as "ByteArray".
        /// </summary>
        internal static string ParseUserConfigurationDictionaryObjectType(UserConfigurationDictionaryObjectType type)
        {
            if (type == UserConfigurationDictionaryObjectType.DateTime)
            {
                return "DateTime";
            }
            else if (type == UserConfigurationDictionaryObjectType.Boolean)
            {
                return "Boolean";
            }
            else if (type == UserConfigurationDictionaryObjectType.Byte)
            {
                return "Byte";
            }
            else if (type == UserConfigurationDictionaryObjectType.String)
            {
                return "String";
            }
            else if (type == UserConfigurationDictionaryObjectType.Integer32)
            {
                return "Integer32";
            }
            else if (type == UserConfigurationDictionaryObjectType.UnsignedInteger32)
            {
                return "UnsignedInteger32";
            }
            else if (type == UserConfigurationDictionaryObjectType.Integer64)
            {
                return "Integer64";
            }
            else if (type == UserConfigurationDictionaryObjectType.UnsignedInteger64)
            {
                return "UnsignedInteger64";
            }
            else if (type == UserConfigurationDictionaryObjectType.StringArray)
            {
                return "StringArray";
            }

            return "ByteArray";

        }

        /// <summary>
        /// "MailTips" and "UnifiedMessagingConfiguration" are matched. "ProtectionRules" and any
        /// other text become ProtectionRules through the fallback.
        /// </summary>
        internal static ServiceConfigurationType ParseServiceConfigurationType(string type)
        {
            if (type == "MailTips")
            {
                return ServiceConfigurationType.MailTips;
            }
            else if(type == "UnifiedMessagingConfiguration")
            {
                return ServiceConfigurationType.UnifiedMessagingConfiguration;
            }
        
            return ServiceConfigurationType.ProtectionRules;
            
        }

        /// <summary>
        /// MailTips and UnifiedMessagingConfiguration are written by name. Any other value is
        /// written as "ProtectionRules".
        /// </summary>
        internal static string ParseServiceConfigurationType(ServiceConfigurationType type)
        {
            if (type == ServiceConfigurationType.MailTips)
            {
                return "MailTips";
            }
            else if (type == ServiceConfigurationType.UnifiedMessagingConfiguration)
            {
                return "UnifiedMessagingConfiguration";
            }

            return "ProtectionRules";

        }

        /// <summary>
        /// OK is the only value tested, so every other ConnectionStatus is written as "Closed".
        /// </summary>
        internal static string ParseConnectionStatus(ConnectionStatus status)
        {
            if (status == ConnectionStatus.OK)
            {
                return "OK";
            }
                
            return "Closed";
        }

        /// <summary>
        /// Only the exact text "OK" gives OK. "ok", "Closed", empty text and null give Closed.
        /// </summary>
        internal static ConnectionStatus ParseConnectionStatus(string status)
        {
            if (status == "OK")
            {
                return ConnectionStatus.OK;
            }
                    
            return ConnectionStatus.Closed;
        }

        /// <summary>
        /// Reads four-letter protocol codes: "EXCH" gives Exchange and "EXPR" gives ExchangeProxy.
        /// The match is case-sensitive, so "exch" and every other string, including "Web", give
        /// Web.
        /// </summary>
        internal static Independentsoft.Exchange.Autodiscover.ProtocolType ParseProtocolType(string type)
        {
            if (type == "EXCH")
            {
                return Independentsoft.Exchange.Autodiscover.ProtocolType.Exchange;
            }
            else if (type == "EXPR")
            {
                return Independentsoft.Exchange.Autodiscover.ProtocolType.ExchangeProxy;
            }

            return Independentsoft.Exchange.Autodiscover.ProtocolType.Web;
        }

        /// <summary>
        /// Writes Exchange as "EXCH" and ExchangeProxy as "EXPR". Any other value is written as
        /// "Web", which the string overload maps back to Web through its fallback.
        /// </summary>
        internal static string ParseProtocolType(Independentsoft.Exchange.Autodiscover.ProtocolType type)
        {
            if (type == Independentsoft.Exchange.Autodiscover.ProtocolType.Exchange)
            {
                return "EXCH";
            }
            else if (type == Independentsoft.Exchange.Autodiscover.ProtocolType.ExchangeProxy)
            {
                return "EXPR";
            }

            return "Web";
        }

        /// <summary>
        /// Package names are matched in lowercase: "basic", "kerb", "kerbntlm", "ntlm" and
        /// "certificate". Capitalised text such as "Basic" does not match and, like null, gives
        /// None. "kerb" and "kerbntlm" are compared as whole strings, so their order does not
        /// matter.
        /// </summary>
        internal static Independentsoft.Exchange.Autodiscover.AuthenticationPackage ParseAuthenticationPackage(string package)
        {
            if (package == "basic")
            {
                return Independentsoft.Exchange.Autodiscover.AuthenticationPackage.Basic;
            }
            else if (package == "kerb")
            {
                return Independentsoft.Exchange.Autodiscover.AuthenticationPackage.Kerberos;
            }
            else if (package == "kerbntlm")
            {
                return Independentsoft.Exchange.Autodiscover.AuthenticationPackage.KerberosNtlm;
            }
            else if (package == "ntlm")
            {
                return Independentsoft.Exchange.Autodiscover.AuthenticationPackage.Ntlm;
            }
            else if (package == "certificate")
            {
                return Independentsoft.Exchange.Autodiscover.AuthenticationPackage.Certificate;
            }

            return Independentsoft.Exchange.Autodiscover.AuthenticationPackage.None;
        }

        /// <summary>
        /// Writes the same lowercase tokens the string overload accepts. The fallback text "None"
        /// is capitalised and matches no branch when read back, so it still returns None through
        /// the fallback.
        /// </summary>
        internal static string ParseAuthenticationPackage(Independentsoft.Exchange.Autodiscover.AuthenticationPackage package)
        {
            if (package == Independentsoft.Exchange.Autodiscover.AuthenticationPackage.Basic)
            {
                return "basic";
            }
            else if (package == Independentsoft.Exchange.Autodiscover.AuthenticationPackage.Kerberos)
            {
                return "kerb";
            }
            else if (package == Independentsoft.Exchange.Autodiscover.AuthenticationPackage.KerberosNtlm)
            {
                return "kerbntlm";
            }
            else if (package == Independentsoft.Exchange.Autodiscover.AuthenticationPackage.Ntlm)
            {
                return "ntlm";
            }
            else if (package == Independentsoft.Exchange.Autodiscover.AuthenticationPackage.Certificate)
            {
                return "certificate";
            }

            return "None";
        }

        /// <summary>
        /// Unlike the package names above, methods are matched in capitalised form, such as "Basic"
        /// and "Ntlm". So "basic" gives None here, while "basic" gives Basic in the package parser.
        /// </summary>
        internal static Independentsoft.Exchange.Autodiscover.AuthenticationMethod ParseAuthenticationMethod(string method)
        {
            if (method == "Basic")
            {
                return Independentsoft.Exchange.Autodiscover.AuthenticationMethod.Basic;
            }
            else if (method == "Digest")
            {
                return Independentsoft.Exchange.Autodiscover.AuthenticationMethod.Digest;
            }
            else if (method == "Fba")
            {
                return Independentsoft.Exchange.Autodiscover.AuthenticationMethod.Fba;
            }
            else if (method == "Ntlm")
            {
                return Independentsoft.Exchange.Autodiscover.AuthenticationMethod.Ntlm;
            }
            else if (method == "WindowsIntegrated")
            {
                return Independentsoft.Exchange.Autodiscover.AuthenticationMethod.WindowsIntegrated;
            }
            
            return Independentsoft.Exchange.Autodiscover.AuthenticationMethod.None;
        }

        /// <summary>
        /// Writes the capitalised names the string overload reads. Any untested value, including
        /// None, is written as "None".
        /// </summary>
        internal static string ParseAuthenticationMethod(Independentsoft.Exchange.Autodiscover.AuthenticationMethod method)
        {
            if (method == Independentsoft.Exchange.Autodiscover.AuthenticationMethod.Basic)
            {
                return "Basic";
            }
            else if (method == Independentsoft.Exchange.Autodiscover.AuthenticationMethod.Digest)
            {
                return "Digest";
            }
            else if (method == Independentsoft.Exchange.Autodiscover.AuthenticationMethod.Fba)
            {
                return "Fba";
            }
            else if (method == Independentsoft.Exchange.Autodiscover.AuthenticationMethod.Ntlm)
            {
                return "Ntlm";
            }
            else if (method == Independentsoft.Exchange.Autodiscover.AuthenticationMethod.WindowsIntegrated)
            {
                return "WindowsIntegrated";
            }

            return "None";
        }


        /// <summary>
        /// Two of the texts differ from the member names: "SendOnlyToAll" gives SendToAll and
        /// "SendOnlyToChanged" gives SendToChanged. The two SaveCopy variants use their member
        /// names. Everything else, including the literal "SendToAll", gives SendToNone.
        /// </summary>
        internal static SendMeetingOption ParseSendMeetingOption(string option)
        {
            if (option == "SendOnlyToAll")
            {
                return SendMeetingOption.SendToAll;
            }
            else if (option == "SendOnlyToChanged")
            {
                return SendMeetingOption.SendToChanged;
            }
            else if (option == "SendToAllAndSaveCopy")
            {
                return SendMeetingOption.SendToAllAndSaveCopy;
            }
            else if (option == "SendToChangedAndSaveCopy")
            {
                return SendMeetingOption.SendToChangedAndSaveCopy;
            }
            
            // Fallback for unmatched input, so unknown options are read as "send to nobody".
            return SendMeetingOption.SendToNone;
        }

        /// <summary>
        /// Writes the same "SendOnly…" texts the string overload expects, so the four named options
        /// read back unchanged. Any other value is written as "SendToNone".
        /// </summary>
        internal static string ParseSendMeetingOption(SendMeetingOption option)
        {
            if (option == SendMeetingOption.SendToAll)
            {
                return "SendOnlyToAll";
            }
            else if (option == SendMeetingOption.SendToChanged)
            {
                return "SendOnlyToChanged";
            }
            else if (option == SendMeetingOption.SendToAllAndSaveCopy)
            {
                return "SendToAllAndSaveCopy";
            }
            else if (option == SendMeetingOption.SendToChangedAndSaveCopy)
            {
                return "SendToChangedAndSaveCopy";
            }
            
            return "SendToNone";
        }

        /// <summary>
        /// Two codes are matched by exact name. "SystemPolicyBlocksSharingWithThisRecipient" and
        /// any unrecognised or null code both give that last member.
        /// </summary>
        internal static InvalidRecipientResponseCode ParseInvalidRecipientResponseCode(string code)
        {
            if (code == "CannotObtainTokenFromSTS")
            {
                return InvalidRecipientResponseCode.CannotObtainTokenFromSTS;
            }
            else if (code == "RecipientOrganizationNotFederated")
            {
                return InvalidRecipientResponseCode.RecipientOrganizationNotFederated;
            }
                        
            return InvalidRecipientResponseCode.SystemPolicyBlocksSharingWithThisRecipient;
        }

        /// <summary>
        /// CannotObtainTokenFromSTS and RecipientOrganizationNotFederated are named. Any other code
        /// is written as "SystemPolicyBlocksSharingWithThisRecipient".
        /// </summary>
        internal static string ParseInvalidRecipientResponseCode(InvalidRecipientResponseCode code)
        {
            if (code == InvalidRecipientResponseCode.CannotObtainTokenFromSTS)
            {
                return "CannotObtainTokenFromSTS";
            }
            else if (code == InvalidRecipientResponseCode.RecipientOrganizationNotFederated)
            {
                return "RecipientOrganizationNotFederated";
            }
                            
            return "SystemPolicyBlocksSharingWithThisRecipient";
        }
        
        /// <summary>
        /// "SendAndSaveCopy" and "SendOnly" are matched. "SaveOnly" and all other text give
        /// SaveOnly.
        /// </summary>
        internal static MessageDisposition ParseMessageDisposition(string disposition)
        {
            if (disposition == "SendAndSaveCopy")
            {
                return MessageDisposition.SendAndSaveCopy;
            }
            else if (disposition == "SendOnly")
            {
                return MessageDisposition.SendOnly;
            }
                                
            return MessageDisposition.SaveOnly;
        }

        /// <summary>
        /// Writes SendAndSaveCopy and SendOnly by name. Any other disposition is written as
        /// "SaveOnly".
        /// </summary>
        internal static string ParseMessageDisposition(MessageDisposition disposition)
        {
            if (disposition == MessageDisposition.SendAndSaveCopy)
            {
                return "SendAndSaveCopy";
            }
            else if (disposition == MessageDisposition.SendOnly)
            {
                return "SendOnly";
            }
                                
            return "SaveOnly";
        }
        
              
        /// <summary>
        /// Each branch uses whole-string equality, so "ActiveDirectory" does not capture
        /// "ActiveDirectoryContacts". Likewise "Contacts" does not capture
        /// "ContactsActiveDirectory", whatever the order. Unknown or null text gives None.
        /// </summary>
        internal static ResolveNamesSearchScope ParseResolveNamesSearchScope(string scope)
        {
            if (scope == "ActiveDirectory")
            {
                return ResolveNamesSearchScope.ActiveDirectory;
            }
            else if (scope == "ActiveDirectoryContacts")
            {
                return ResolveNamesSearchScope.ActiveDirectoryContacts;
            }
            else if (scope == "Contacts")
            {
                return ResolveNamesSearchScope.Contacts;
            }
            else if (scope == "ContactsActiveDirectory")
            {
                return ResolveNamesSearchScope.ContactsActiveDirectory;
            }
                                
            return ResolveNamesSearchScope.None;
        }

        /// <summary>
        /// Four scopes are written by name. Any other value is written as "None".
        /// </summary>
        internal static string ParseResolveNamesSearchScope(ResolveNamesSearchScope scope)
        {
            if (scope == ResolveNamesSearchScope.ActiveDirectory)
            {
                return "ActiveDirectory";
            }
            else if (scope == ResolveNamesSearchScope.ActiveDirectoryContacts)
            {
                return "ActiveDirectoryContacts";
            }
            else if (scope == ResolveNamesSearchScope.Contacts)
            {
                return "Contacts";
            }
            else if (scope == ResolveNamesSearchScope.ContactsActiveDirectory)
            {
                return "ContactsActiveDirectory";
            }
                                
            return "None";
        }

        /// <summary>
        /// Only "OK" gives OK. Any other text, including "Unsubscribe" and null, gives Unsubscribe.
        /// </summary>
        internal static SubscriptionStatus ParseSubscriptionStatus(string status)
        {
            if (status == "OK")
            {
                return SubscriptionStatus.OK;
            }
                                
            return SubscriptionStatus.Unsubscribe;
        }

        /// <summary>
        /// OK is written as "OK", and every other status as "Unsubscribe".
        /// </summary>
        internal static string ParseSubscriptionStatus(SubscriptionStatus status)
        {
            if (status == SubscriptionStatus.OK)
            {
                return "OK";
            }
                                
            return "Unsubscribe";
        }

        /// <summary>
        /// NormalItems and NormalAndAssociatedItems are written by name. Any other value, such as
        /// None, is written as "None".
        /// </summary>
        internal static string ParseSyncItemsScope(SyncItemsScope scope)
        {
            if (scope == SyncItemsScope.NormalItems)
            {
                return "NormalItems";
            }
            else if (scope == SyncItemsScope.NormalAndAssociatedItems)
            {
                return "NormalAndAssociatedItems";
            }

            return "None";
        }

        /// <summary>
        /// Exact match on the two scope names. Unknown text, "None" and null give None, so the pair
        /// reads back unchanged.
        /// </summary>
        internal static SyncItemsScope ParseSyncItemsScope(string scope)
        {
            if (scope == "NormalItems")
            {
                return SyncItemsScope.NormalItems;
            }
            else if (scope == "NormalAndAssociatedItems")
            {
                return SyncItemsScope.NormalAndAssociatedItems;
            }

            return SyncItemsScope.None;
        }

        /// <summary>
        /// Eight sizes are tested from HR48x48 up to HR504x504. Any other value, including
        /// HR648x648, is written as "HR648x648".
        /// </summary>
        internal static string ParseUserPhotoSizeType(UserPhotoSizeType type)
        {
            if (type == UserPhotoSizeType.HR48x48)
            {
                return "HR48x48";
            }
            else if (type == UserPhotoSizeType.HR64x64)
            {
                return "HR64x64";
            }
            else if (type == UserPhotoSizeType.HR96x96)
            {
                return "HR96x96";
            }
            else if (type == UserPhotoSizeType.HR120x120)
            {
                return "HR120x120";
            }
            else if (type == UserPhotoSizeType.HR240x240)
            {
                return "HR240x240";
            }
            else if (type == UserPhotoSizeType.HR360x360)
            {
                return "HR360x360";
            }
            else if (type == UserPhotoSizeType.HR432x432)
            {
                return "HR432x432";
            }
            else if (type == UserPhotoSizeType.HR504x504)
            {
                return "HR504x504";
            }

            return "HR648x648";
        }

        /// <summary>
        /// Size names are matched exactly and case-sensitively, so "hr96x96" does not match.
        /// Unmatched input, including null, becomes HR648x648 rather than an error. For example,
        /// "HR240x240" gives HR240x240, and "HR100x100" gives HR648x648.
        /// </summary>
        internal static UserPhotoSizeType ParseUserPhotoSizeType(string type)
        {
            if (type == "HR48x48")
            {
                return UserPhotoSizeType.HR48x48;
            }
            else if (type == "HR64x64")
            {
                return UserPhotoSizeType.HR64x64;
            }
            else if (type == "HR96x96")
            {
                return UserPhotoSizeType.HR96x96;
            }
            else if (type == "HR120x120")
            {
                return UserPhotoSizeType.HR120x120;
            }
            else if (type == "HR240x240")
            {
                return UserPhotoSizeType.HR240x240;
            }
            else if (type == "HR360x360")
            {
                return UserPhotoSizeType.HR360x360;
            }
            else if (type == "HR432x432")
            {
                return UserPhotoSizeType.HR432x432;
            }
            else if (type == "HR504x504")
            {
                return UserPhotoSizeType.HR504x504;
            }

            return UserPhotoSizeType.HR648x648;
        }

        /// <summary>
        /// "AlwaysOverwrite" and "NeverOverwrite" are matched. "AutoResolve" and all other text
        /// give AutoResolve.
        /// </summary>
        internal static ConflictResolution ParseConflictResolution(string resolution)
        {
            if (resolution == "AlwaysOverwrite")
            {
                return ConflictResolution.AlwaysOverwrite;
            }
            else if (resolution == "NeverOverwrite")
            {
                return ConflictResolution.NeverOverwrite;
            }
                                
            return ConflictResolution.AutoResolve;
        }

        /// <summary>
        /// AlwaysOverwrite and NeverOverwrite are written by name. Any other value is written as
        /// "AutoResolve".
        /// </summary>
        internal static string ParseConflictResolution(ConflictResolution resolution)
        {
            if (resolution == ConflictResolution.AlwaysOverwrite)
            {
                return "AlwaysOverwrite";
            }
            else if (resolution == ConflictResolution.NeverOverwrite)
            {
                return "NeverOverwrite";
            }
                                
            return "AutoResolve";
        }

        /// <summary>
        /// Nine names are checked in sequence, starting with "All". "TotalMemberCount" has no
        /// branch and is the fallback, so misspelt or null text is read as TotalMemberCount.
        /// </summary>
        internal static MailTipType ParseMailTipType(string type)
        {
            if (type == "All")
            {
                return MailTipType.All;
            }
            else if (type == "CustomMailTip")
            {
                return MailTipType.CustomMailTip;
            }
            else if (type == "DeliveryRestriction")
            {
                return MailTipType.DeliveryRestriction;
            }
            else if (type == "ExternalMemberCount")
            {
                return MailTipType.ExternalMemberCount;
            }
            else if (type == "InvalidRecipient")
            {
                return MailTipType.InvalidRecipient;
            }
            else if (type == "MailboxFullStatus")
            {
                return MailTipType.MailboxFullStatus;
            }
            else if (type == "MaxMessageSize")
            {
                return MailTipType.MaxMessageSize;
            }
            else if (type == "ModerationStatus")
            {
                return MailTipType.ModerationStatus;
            }
            else if (type == "OutOfOfficeMessage")
            {
                return MailTipType.OutOfOfficeMessage;
            }
            
            // Default reached by "TotalMemberCount" and by any text not matched above.
            return MailTipType.TotalMemberCount;
        }

        /// <summary>
        /// Mirror of the string overload. The nine tested values get their names, and any other
        /// value is written as "TotalMemberCount".
        /// </summary>
        internal static string ParseMailTipType(MailTipType type)
        {
            if (type == MailTipType.All)
            {
                return "All";
            }
            else if (type == MailTipType.CustomMailTip)
            {
                return "CustomMailTip";
            }
            else if (type == MailTipType.DeliveryRestriction)
            {
                return "DeliveryRestriction";
            }
            else if (type == MailTipType.ExternalMemberCount)
            {
                return "ExternalMemberCount";
            }
            else if (type == MailTipType.InvalidRecipient)
            {
                return "InvalidRecipient";
            }
            else if (type == MailTipType.MailboxFullStatus)
            {
                return "MailboxFullStatus";
            }
            else if (type == MailTipType.MaxMessageSize)
            {
                return "MaxMessageSize";
            }
            else if (type == MailTipType.ModerationStatus)
            {
                return "ModerationStatus";
            }
            else if (type == MailTipType.OutOfOfficeMessage)
            {
                return "OutOfOfficeMessage";
            }

            return "TotalMemberCount";
        }

        /// <summary>
        /// Four attendee types are matched by name. "Room" and every other string, including null,
        /// give Room.
        /// </summary>
        internal static MeetingAttendeeType ParseMeetingAttendeeType(string type)
        {
            if (type == "Optional")
            {
                return MeetingAttendeeType.Optional;
            }
            else if (type == "Organizer")
            {
                return MeetingAttendeeType.Organizer;
            }
            else if (type == "Required")
            {
                return MeetingAttendeeType.Required;
            }
            else if (type == "Resource")
            {
                return MeetingAttendeeType.Resource;
            }
            
            return MeetingAttendeeType.Room;
        }

        /// <summary>
        /// Optional, Organizer, Required and Resource are written by name. Any other value is
        /// written as "Room".
        /// </summary>
        internal static string ParseMeetingAttendeeType(MeetingAttendeeType type)
        {
            if (type == MeetingAttendeeType.Optional)
            {
                return "Optional";
            }
            else if (type == MeetingAttendeeType.Organizer)
            {
                return "Organizer";
            }
            else if (type == MeetingAttendeeType.Required)
            {
                return "Required";
            }
            else if (type == MeetingAttendeeType.Resource)
            {
                return "Resource";
            }

            return "Room";
        }

        /// <summary>
        /// Eleven filter values are written by their member names. Any value not listed, including
        /// None, is written as "None".
        /// </summary>
        internal static string ParseViewFilter(ViewFilter type)
        {
            if (type == ViewFilter.All)
            {
                return "All";
            }
            else if (type == ViewFilter.Flagged)
            {
                return "Flagged";
            }
            else if (type == ViewFilter.HasAttachment)
            {
                return "HasAttachment";
            }
            else if (type == ViewFilter.Suggestions)
            {
                return "Suggestions";
            }
            else if (type == ViewFilter.SuggestionsDelete)
            {
                return "SuggestionsDelete";
            }
            else if (type == ViewFilter.SuggestionsRespond)
            {
                return "SuggestionsRespond";
            }
            else if (type == ViewFilter.TaskActive)
            {
                return "TaskActive";
            }
            else if (type == ViewFilter.TaskCompleted)
            {
                return "TaskCompleted";
            }
            else if (type == ViewFilter.TaskOverdue)
            {
                return "TaskOverdue";
            }
            else if (type == ViewFilter.ToOrCcMe)
            {
                return "ToOrCcMe";
            }
            else if (type == ViewFilter.Unread)
            {
                return "Unread";
            }

            return "None";
        }

        /// <summary>
        /// Mirror of the enum overload, with the same eleven names. Unmatched, differently cased or
        /// null text gives None. For example, "Unread" gives Unread, and "unread" gives None.
        /// </summary>
        internal static ViewFilter ParseViewFilter(string type)
        {
            if (type == "All")
            {
                return ViewFilter.All;
            }
            else if (type == "Flagged")
            {
                return ViewFilter.Flagged;
            }
            else if (type == "HasAttachment")
            {
                return ViewFilter.HasAttachment;
            }
            else if (type == "Suggestions")
            {
                return ViewFilter.Suggestions;
            }
            else if (type == "SuggestionsDelete")
            {
                return ViewFilter.SuggestionsDelete;
            }
            else if (type == "SuggestionsRespond")
            {
                return ViewFilter.SuggestionsRespond;
            }
            else if (type == "TaskActive")
            {
                return ViewFilter.TaskActive;
            }
            else if (type == "TaskCompleted")
            {
                return ViewFilter.TaskCompleted;
            }
            else if (type == "TaskOverdue")
            {
                return ViewFilter.TaskOverdue;
            }
            else if (type == "ToOrCcMe")
            {
                return ViewFilter.ToOrCcMe;
            }
            else if (type == "Unread")
            {
                return ViewFilter.Unread;
            }

            return ViewFilter.None;
        }

        /// <summary>
        /// "Exception", "Occurrence", "RecurringMaster" and "Single" are matched exactly. Anything
        /// else gives None.
        /// </summary>
        internal static InstanceType ParseInstanceType(string type)
        {
            if (type == "Exception")
            {
                return InstanceType.Exception;
            }
            else if (type == "Occurrence")
            {
                return InstanceType.Occurrence;
            }
            else if (type == "RecurringMaster")
            {
                return InstanceType.RecurringMaster;
            }
            else if (type == "Single")
            {
                return InstanceType.Single;
            }

            return InstanceType.None;
        }

        /// <summary>
        /// The four instance kinds are written by name. Any other value is written as "None".
        /// </summary>
        internal static string ParseInstanceType(InstanceType type)
        {
            if (type == InstanceType.Exception)
            {
                return "Exception";
            }
            else if (type == InstanceType.Occurrence)
            {
                return "Occurrence";
            }
            else if (type == InstanceType.RecurringMaster)
            {
                return "RecurringMaster";
            }
            else if (type == InstanceType.Single)
            {
                return "Single";
            }

            return "None";
        }

        /// <summary>
        /// Reads the numeric form of the flag status: "1" gives Complete and "2" gives Marked. "0",
        /// other digits, padded text such as " 1" and null all give None.
        /// </summary>
        internal static FlagStatus ParseFlagStatus(string status)
        {
            if (status == "1")
            {
                return FlagStatus.Complete;
            }
            else if (status == "2")
            {
                return FlagStatus.Marked;
            }

            return FlagStatus.None;
        }

        /// <summary>
        /// Numeric counterpart of the string overload. Complete is written as "1", Marked as "2",
        /// and anything else as "0", which reads back as None.
        /// </summary>
        internal static string ParseFlagStatus(FlagStatus status)
        {
            if (status == FlagStatus.Complete)
            {
                return "1";
            }
            else if (status == FlagStatus.Marked)
            {
                return "2";
            }

            return "0";
        }

        /// <summary>
        /// Word-based variant of the numeric reader: "Complete" gives Complete and "Flagged" gives
        /// Marked. "NotFlagged" and any other text give None.
        /// </summary>
        internal static FlagStatus ParseFlagStatus2(string status)
        {
            if (status == "Complete")
            {
                return FlagStatus.Complete;
            }
            else if (status == "Flagged")
            {
                return FlagStatus.Marked;
            }

            return FlagStatus.None;
        }

        /// <summary>
        /// Writes Marked as "Flagged", not by its member name. The fallback text is "NotFlagged",
        /// which ParseFlagStatus2(string) maps back to None.
        /// </summary>
        internal static string ParseFlagStatus2(FlagStatus status)
        {
            if (status == FlagStatus.Complete)
            {
                return "Complete";
            }
            else if (status == FlagStatus.Marked)
            {
                return "Flagged";
            }

            return "NotFlagged";
        }

        /// <summary>
        /// Maps the digit codes "1" to "6" to six colours. Any other string, such as "0", "7" or
        /// null, gives None. For example, "3" gives Green.
        /// </summary>
        internal static FlagIcon ParseFlagIcon(string icon)
        {
            if (icon == "1")
            {
                return FlagIcon.Purple;
            }
            else if (icon == "2")
            {
                return FlagIcon.Orange;
            }
            else if (icon == "3")
            {
                return FlagIcon.Green;
            }
            else if (icon == "4")
            {
                return FlagIcon.Yellow;
            }
            else if (icon == "5")
            {
                return FlagIcon.Blue;
            }
            else if (icon == "6")
            {
                return FlagIcon.Red;
            }

            return FlagIcon.None;
        }

        /// <summary>
        /// Inverse of the string overload. Each colour is written as its digit, and None or any
        /// untested value is written as "0".
        /// </summary>
        internal static string ParseFlagIcon(FlagIcon icon)
        {
            if (icon == FlagIcon.Purple)
            {
                return "1";
            }
            else if (icon == FlagIcon.Orange)
            {
                return "2";
            }
            else if (icon == FlagIcon.Green)
            {
                return "3";
            }
            else if (icon == FlagIcon.Yellow)
            {
                return "4";
            }
            else if (icon == FlagIcon.Blue)
            {
                return "5";
            }
            else if (icon == FlagIcon.Red)
            {
                return "6";
            }

            return "0";
        }

        /// <summary>
        /// CallerIdentity is the only value tested. Every other value is written as
        /// "ExtensionCallback".
        /// </summary>
        internal static string ParseClientAccessTokenType(ClientAccessTokenType type)
        {
            if (type == ClientAccessTokenType.CallerIdentity)
            {
                return "CallerIdentity";
            }

            return "ExtensionCallback";
        }

        /// <summary>
        /// Only the exact text "CallerIdentity" gives CallerIdentity. All other input gives
        /// ExtensionCallback.
        /// </summary>
        internal static ClientAccessTokenType ParseClientAccessTokenType(string type)
        {
            if (type == "CallerIdentity")
            {
                return ClientAccessTokenType.CallerIdentity;
            }

            return ClientAccessTokenType.ExtensionCallback;
        }

        /// <summary>
        /// "Deep" gives Deep. "Shallow", any other text and null give Shallow.
        /// </summary>
        internal static SearchFolderTraversal ParseSearchFolderTraversal(string traversal)
        {
            if (traversal == "Deep")
            {
                return SearchFolderTraversal.Deep;
            }
            
            return SearchFolderTraversal.Shallow;
        }

        /// <summary>
        /// Deep is written as "Deep", and every other value as "Shallow".
        /// </summary>
        internal static string ParseSearchFolderTraversal(SearchFolderTraversal traversal)
        {
            if (traversal == SearchFolderTraversal.Deep)
            {
                return "Deep";
            }
            
            return "Shallow";
        }

        /// <summary>
        /// Same rule as the search-folder traversal, but for a separate enum: only "Deep" gives
        /// Deep, and everything else gives Shallow.
        /// </summary>
        internal static ConversationQueryTraversal ParseConversationQueryTraversal(string traversal)
        {
            if (traversal == "Deep")
            {
                return ConversationQueryTraversal.Deep;
            }
            
            return ConversationQueryTraversal.Shallow;
        }

        /// <summary>
        /// Deep is written as "Deep", and any other value as "Shallow".
        /// </summary>
        internal static string ParseConversationQueryTraversal(ConversationQueryTraversal traversal)
        {
            if (traversal == ConversationQueryTraversal.Deep)
            {
                return "Deep";
            }
            
            return "Shallow";
        }

        /// <summary>
        /// Public, unlike most methods here. Four options are matched by exact name, and unknown or
        /// null text gives None.
        /// </summary>
        public static DeliverMeetingRequests ParseDeliverMeetingRequests(String deliver)
        {
            if (deliver == "DelegatesAndMe")
            {
                return DeliverMeetingRequests.DelegatesAndMe;
            }
            else if (deliver == "DelegatesAndSendInformationToMe")
            {
                return DeliverMeetingRequests.DelegatesAndSendInformationToMe;
            }
            else if (deliver == "DelegatesOnly")
            {
                return DeliverMeetingRequests.DelegatesOnly;
            }
            else if (deliver == "NoForward")
            {
                return DeliverMeetingRequests.NoForward;
            }
            
            return DeliverMeetingRequests.None;
        }

        /// <summary>
        /// Public mirror of the string overload. The four options are written by name, and any
        /// other value is written as "None".
        /// </summary>
        public static String ParseDeliverMeetingRequests(DeliverMeetingRequests deliver)
        {
            if (deliver == DeliverMeetingRequests.DelegatesAndMe)
            {
                return "DelegatesAndMe";
            }
            else if (deliver == DeliverMeetingRequests.DelegatesAndSendInformationToMe)
            {
                return "DelegatesAndSendInformationToMe";
            }
            else if (deliver == DeliverMeetingRequests.DelegatesOnly)
            {
                return "DelegatesOnly";
            }
            else if (deliver == DeliverMeetingRequests.NoForward)
            {
                return "NoForward";
            }
            
            return "None";
        }

        /// <summary>
        /// "SoftDeleted" and "Shallow" are matched. The fallback is Associated, so "Associated",
        /// unknown text such as "Deep", and null all give Associated.
        /// </summary>
        internal static ItemQueryTraversal ParseItemQueryTraversal(string traversal)
        {
            if (traversal == "SoftDeleted")
            {
                return ItemQueryTraversal.SoftDeleted;
            }
            else if (traversal == "Shallow")
            {
                return ItemQueryTraversal.Shallow;
            }

            // Default for everything not matched above. Shallow is not the default here, unlike in
            // the folder traversal parser.
            return ItemQueryTraversal.Associated;
        }

        /// <summary>
        /// SoftDeleted and Shallow are written by name. Any other value is written as "Associated".
        /// </summary>
        internal static string ParseItemQueryTraversal(ItemQueryTraversal traversal)
        {
            if (traversal == ItemQueryTraversal.SoftDeleted)
            {
                return "SoftDeleted";
            }
            else if (traversal == ItemQueryTraversal.Shallow)
            {
                return "Shallow";
            }

            return "Associated";
        }

        /// <summary>
        /// "Deep" and "SoftDeleted" are matched. The fallback here is Shallow, so "Shallow" and any
        /// unknown text give Shallow.
        /// </summary>
        internal static FolderQueryTraversal ParseFolderQueryTraversal(string traversal)
        {
            if (traversal == "Deep")
            {
                return FolderQueryTraversal.Deep;
            }
            else if (traversal == "SoftDeleted")
            {
                return FolderQueryTraversal.SoftDeleted;
            }

            return FolderQueryTraversal.Shallow;
        }

        /// <summary>
        /// Deep and SoftDeleted are written by name. Any other value is written as "Shallow".
        /// </summary>
        internal static string ParseFolderQueryTraversal(FolderQueryTraversal traversal)
        {
            if (traversal == FolderQueryTraversal.Deep)
            {
                return "Deep";
            }
            else if (traversal == FolderQueryTraversal.SoftDeleted)
            {
                return "SoftDeleted";
            }

            return "Shallow";
        }

        /// <summary>
        /// Eight comparison modes are matched by whole-string equality, so "Loose" does not capture
        /// "LooseAndIgnoreCase". Unknown or null text gives None. For example, "IgnoreCase" gives
        /// IgnoreCase, and "ignorecase" gives None.
        /// </summary>
        internal static ContainmentComparison ParseContainmentComparison(string comparison)
        {
            if (comparison == "Exact")
            {
                return ContainmentComparison.Exact;
            }
            else if (comparison == "IgnoreCase")
            {
                return ContainmentComparison.IgnoreCase;
            }
            else if (comparison == "IgnoreCaseAndNonSpacingCharacters")
            {
                return ContainmentComparison.IgnoreCaseAndNonSpacingCharacters;
            }
            else if (comparison == "IgnoreNonSpacingCharacters")
            {
                return ContainmentComparison.IgnoreNonSpacingCharacters;
            }
            else if (comparison == "Loose")
            {
                return ContainmentComparison.Loose;
            }
            else if (comparison == "LooseAndIgnoreCase")
            {
                return ContainmentComparison.LooseAndIgnoreCase;
            }
            else if (comparison == "LooseAndIgnoreCaseAndIgnoreNonSpace")
            {
                return ContainmentComparison.LooseAndIgnoreCaseAndIgnoreNonSpace;
            }
            else if (comparison == "LooseAndIgnoreNonSpace")
            {
                return ContainmentComparison.LooseAndIgnoreNonSpace;
            }

            return ContainmentComparison.None;
        }
    }
}
