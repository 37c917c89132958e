/*
 * Represents one account in an Outlook profile. It is built from the account's registry key under
 * the current user's hive. The constructor reads the name, service name, class id and service UID
 * from that key and maps the class id onto an AccountClass. It then follows the service UID to a
 * section key whose 01023d0d value names a second section key, which AddProfileSection turns into
 * a typed profile section. Finding an ExchangeAccountProfileSection makes the account an Exchange
 * account. That flag drives IsExchangeServer, the principal-account flag, where GetEmailAddress
 * looks and whether the signature properties read or write anything.
 */
using Microsoft.Win32;
using SmartAssembly.Attributes;
using Evtalor.Outlook.ProfileSections;
using Evtalor.Outlook.Enumerations;
using Evtalor.Outlook.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using System;
using System.Diagnostics;
using System.Text;

namespace Evtalor.Outlook
{
   /// <summary>
   /// Instances are created only inside the assembly, and each one is loaded completely by its
   /// constructor. Apart from the signature properties, which go straight to the registry on every
   /// access, all state is fixed once construction ends.
   /// </summary>
   [DoNotObfuscateType]
   public class OutlookAccount
   {
      #region Constants
      // Provider object ids
      private const int MAPI_AB = 34;
      /// <summary>
      /// These values are compared with the first byte of a key's 00033e03 value in
      /// AddProfileSection to choose which profile section class to create.
      /// </summary>
      private const int MAPI_AB_PROVIDER = 35;
      private const int MAPI_HOOK_PROVIDER = 40;
      private const int MAPI_PROFILE_PROVIDER = 38;
      private const int MAPI_SPOOLER = 37;
      private const int MAPI_STORE_PROVIDER = 33;
      private const int MAPI_SUBSYSTEM = 39;
      private const int MAPI_TRANSPORT_PROVIDER = 36;

      // CLSIDs of account types monitored
      private const string CLASSID_ACCOUNT_MANAGER = "{ED475410-B0D6-11D2-8C3B-00104B2A6676}";
      private const string CLASSID_POP3            = "{ED475411-B0D6-11D2-8C3B-00104B2A6676}";
      private const string CLASSID_IMAP            = "{ED475412-B0D6-11D2-8C3B-00104B2A6676}";
      private const string CLASSID_MAPI            = "{ED475414-B0D6-11D2-8C3B-00104B2A6676}";
      private const string CLASSID_ACTIVE_SYNC     = "{ED475415-B0D6-11D2-8C3B-00104B2A6676}";
      private const string CLASSID_MAIL            = "{ED475418-B0D6-11D2-8C3B-00104B2A6676}";
      private const string CLASSID_ADDRESS_BOOK    = "{ED475419-B0D6-11D2-8C3B-00104B2A6676}";
      private const string CLASSID_HOTMAIL_ACCOUNT = "{4DB5CBF0-3B77-4852-BC8E-BB81908861F3}";
      private const string CLASSID_LDAP_ACCOUNT    = "{4DB5CBF2-3B77-4852-BC8E-BB81908861F3}";
      #endregion
      #region Member Variables
      /// <summary>
      /// Filled only through AddProfileSection, which adds at most one section per call. The
      /// constructor contributes at most one: the section reached from the service UID.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private ProfileSectionCollection mProfileSections = new ProfileSectionCollection();
      #endregion

      /// <summary>
      /// id is parsed as hexadecimal, so "0000000a" gives IDAsUInt32 = 10. A non-hex id throws
      /// before any registry access. haveFoundPreviousExchangeAccount reports whether an earlier
      /// account in the profile was already Exchange. Only False lets this account become the
      /// principal Exchange account.
      /// </summary>
      internal OutlookAccount(OutlookProfile parent, string id, bool isDefaultSendAccount, bool isStore, TripleState haveFoundPreviousExchangeAccount, string keyName)
      {
         Parent = parent;
         ID = id;
         IDAsUInt32 = Convert.ToUInt32(id, 16);
         Name = "<Unknown>";
         ServiceName = "<Unkonwn>";
         IsDefaultSendAccount = isDefaultSendAccount;
         IsStore = isStore;
         KeyName = keyName;

         // OpenKey yields null when the key is missing. In that case the placeholder names stay,
         // and ClassID and ServiceUID stay null.
         using (RegistryKeyEx nameKey = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, KeyName))
         {
            if (nameKey != null)
            {
               object accountName = nameKey.GetValue("Account Name");
               // Once the key opens, Name and ServiceName are replaced by whatever the decoder
               // returns, even if the values are absent.
               Name = OutlookHelpers.DecodeStringValue(accountName, Encoding.Unicode);
               object serviceName = nameKey.GetValue("Service Name");
               ServiceName = OutlookHelpers.DecodeStringValue(serviceName, Encoding.Unicode);
               // A null ClassID leaves Class as Unknown, and a null ServiceUID means no profile
               // section is looked up.
               ClassID = nameKey.GetValue<string>("clsid", null);
               ServiceUID = nameKey.GetValue<byte[]>("Service UID", null);
            }
         }

         // The order matters. Class needs ClassID from the step above, and the section load needs
         // ServiceUID and Parent. IsPrincipalExchangeAccount needs ExchangeProfileSection, which
         // only the load step sets.
         DetermineAccountClass();

         // Load the Profile section that contains general profile information - for store-only accounts, there will be no profile section
         LoadExchangeProfileSection();

         // Trace: Unknown gives false. True gives false. False gives true only if this account has
         // an Exchange section.
         switch (haveFoundPreviousExchangeAccount)
         {
            case TripleState.Unknown:
               IsPrincipalExchangeAccount = false;
               break;
            default:
               IsPrincipalExchangeAccount = IsExchangeServer && (haveFoundPreviousExchangeAccount == TripleState.False);
               break;
         }
      }

      /// <summary>
      /// Get the main email address for an account. Retuns null if there is no suitable email address present.
      /// </summary>
      public string GetEmailAddress()
      {
         string result = null;

         // An Exchange account relies on its section alone; if that returns null, neither registry
         // fallback below is tried.
         if (ExchangeProfileSection != null)
         {
            result = ExchangeProfileSection.GetEmailAddress();
         }
         else
         {
            try
            {
               // The Email value is accepted as a plain string or as Unicode-encoded bytes. Any
               // other type leaves result null.
               using (RegistryKeyEx nameKey = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, KeyName))
               {
                  if (nameKey != null)
                  {
                     object value = nameKey.GetValue("Email");
                     string stringValue = value as string;

                     if (stringValue != null)
                     {
                        result = stringValue;
                     }
                     else
                     {
                        byte[] bytevalue = value as byte[];
                        if (bytevalue != null)
                        {
                           result = OutlookHelpers.DecodeStringValue(bytevalue, Encoding.Unicode);
                        }
                     }
                  }
               }
            }
            catch (Exception e)
            {
               // A registry failure is logged rather than thrown, and the LSMS fallback below
               // still gets its chance.
               ApplicationLog.WriteFrameworkException(e);
            }

            // The second fallback applies only to a service named LSMS in any letter case that has
            // a service UID. It reads 001f6646 from the service's section key, which is located
            // the same way as in LoadExchangeProfileSection.
            if (result.IsNullOrWhiteSpace() && (ServiceUID != null) && !ServiceName.IsNullOrWhiteSpace() && ServiceName.Equals("LSMS", StringComparison.OrdinalIgnoreCase))
            {
               try
               {
                  // Section keys are named by the lowercase hex form of the UID and sit directly
                  // under the profile's key.
                  string hexUid = Utilities.EncodeToHexString(ServiceUID).ToLowerInvariant();
                  string storeSettingsKeyPath = RegistryKeyEx.Combine(Parent.KeyName, hexUid);

                  using (RegistryKeyEx storeSettings = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, storeSettingsKeyPath))
                  {
                     if (storeSettings != null)
                     {
                        result = OutlookHelpers.DecodeStringValue(storeSettings.GetValue<byte[]>("001f6646", null), Encoding.Unicode);
                     }
                  }
               }
               catch (Exception e)
               {
                  ApplicationLog.WriteFrameworkException(e);
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Each check replaces result only when it matches. The constants are all distinct, so at
      /// most one can match. Example: a clsid of {ed475412-b0d6-11d2-8c3b-00104b2a6676} parses
      /// equal to CLASSID_IMAP and gives IMAP. A blank clsid, or one matching none, leaves Unknown.
      /// </summary>
      private void DetermineAccountClass()
      {
         AccountClass result = UpdateIfMatchesClassId(CLASSID_ACCOUNT_MANAGER, AccountClass.AccountManager, AccountClass.Unknown);
         result = UpdateIfMatchesClassId(CLASSID_ADDRESS_BOOK, AccountClass.AddressBook, result);
         result = UpdateIfMatchesClassId(CLASSID_HOTMAIL_ACCOUNT, AccountClass.HotmailAccount, result);
         result = UpdateIfMatchesClassId(CLASSID_ACTIVE_SYNC, AccountClass.ActiveSync, result);
         result = UpdateIfMatchesClassId(CLASSID_IMAP, AccountClass.IMAP, result);
         result = UpdateIfMatchesClassId(CLASSID_LDAP_ACCOUNT, AccountClass.LDAPAccount, result);
         result = UpdateIfMatchesClassId(CLASSID_MAIL, AccountClass.Mail, result);
         result = UpdateIfMatchesClassId(CLASSID_MAPI, AccountClass.MAPI, result);
         result = UpdateIfMatchesClassId(CLASSID_POP3, AccountClass.POP3, result);
         Class = result;
      }

      #region Helper Methods
      /// <summary>
      /// Passes currentClass through unchanged on a miss, so the calls in DetermineAccountClass
      /// form a chain in which a match anywhere survives to the end.
      /// </summary>
      private AccountClass UpdateIfMatchesClassId(string candidate, AccountClass candidateClass, AccountClass currentClass)
      {
         if (IsMatchOnClassId(candidate))
         {
            return candidateClass;
         }

         return currentClass;
      }

      /// <summary>
      /// Comparison is by Guid value, so letter case and braces in the registry string do not
      /// matter. A non-blank ClassID that is not a valid Guid throws FormatException, and this
      /// escapes the constructor.
      /// </summary>
      private bool IsMatchOnClassId(string candidate)
      {
         bool result = false;

         if (!string.IsNullOrWhiteSpace(ClassID))
         {
            Guid accountClassId = new Guid(ClassID);
            Guid uidCandidate = new Guid(candidate);
            result = (accountClassId == uidCandidate);
         }

         return result;
      }

      /// <summary>
      /// Two registry hops are made. The service UID's key holds 01023d0d, and its first 16 bytes
      /// name a second key under the profile, which becomes the account's section. If any step is
      /// missing, no section is added and the account is not Exchange.
      /// </summary>
      private void LoadExchangeProfileSection()
      {
         using (AuditedBlock block = new AuditedBlock(new OutlookSettingsOperation("OutlookAccount.LoadExchangeProfileSection")))
         {
            byte[] sectionId = null;

            if (ServiceUID != null)
            {
               string hexUid = Utilities.EncodeToHexString(ServiceUID).ToLowerInvariant();
               string keyPath = RegistryKeyEx.Combine(Parent.KeyName, hexUid);

               using (RegistryKeyEx mailSettings = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, keyPath))
               {
                  if (mailSettings != null)
                  {
                     // A value shorter than 16 bytes is ignored. A longer one, for example 20
                     // bytes, is cut down with GetBytes(0, 16).
                     byte[] uidPointer = mailSettings.GetValue<byte[]>("01023d0d", null);

                     if (uidPointer != null)
                     {
                        if (uidPointer.Length == 16)
                        {
                           sectionId = uidPointer;
                        }
                        else if (uidPointer.Length > 16)
                        {
                           sectionId = uidPointer.GetBytes(0, 16);
                        }
                     }
                  }
               }
            }

            if (sectionId != null)
            {
               string hexUid = Utilities.EncodeToHexString(sectionId).ToLowerInvariant();
               // The second key lives under the same profile key as the first, named by the
               // lowercase hex of the 16-byte id.
               string keyPath = RegistryKeyEx.Combine(Parent.KeyName, hexUid);

               using (RegistryKeyEx mailSettings = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, keyPath))
               {
                  if (mailSettings != null)
                  {
                     AddProfileSection(mailSettings);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Classification is checked in a fixed order. Any key with a 00036601 value becomes the
      /// Exchange section, replacing any earlier one. Otherwise the first byte of 00033e03 picks
      /// one of the eight provider classes. A key matching neither, or whose type byte is not among
      /// the constants, is dropped.
      /// </summary>
      internal void AddProfileSection(RegistryKeyEx key)
      {
         using (AuditedBlock block = new AuditedBlock(new OutlookSettingsOperation("OutlookAccount.AddProfileSection")))
         {
            ProfileSectionBase profileSection = null;

            ///
            /// Every Exchange profile seems to contain a dummy server pointer at 00036601
            /// which is followed by a block containing a boolean value
            /// So check this first, these profile sections are smaller.
            if (profileSection == null)
            {
               byte[] count = key.GetValue<byte[]>("00036601", null);
               if (count != null)
               {
                  ExchangeProfileSection = new ExchangeAccountProfileSection(this, key, count);
                  profileSection = ExchangeProfileSection;
               }
            }

            if (profileSection == null)
            {
               byte[] pType = key.GetValue<byte[]>("00033e03", null);
               if (pType != null)
               {
                  // Example: a first byte of 33 equals MAPI_STORE_PROVIDER, which creates a
                  // StoreProviderProfileSection. Only byte 0 is examined.
                  int iPType = Convert.ToInt32(pType[0]);
                  switch (iPType)
                  {
                     #region Types
                     case MAPI_AB:
                        profileSection = new AddressBookProfileSection(this, key);
                        break;
                     case MAPI_AB_PROVIDER:
                        profileSection = new AddressBookProviderProfileSection(this, key);
                        break;
                     case MAPI_HOOK_PROVIDER:
                        profileSection = new HookProviderProfileSection(this, key);
                        break;
                     case MAPI_PROFILE_PROVIDER:
                        profileSection = new ProfileProviderProfileSection(this, key);
                        break;
                     case MAPI_SPOOLER:
                        profileSection = new SpoolerProfileSection(this, key);
                        break;
                     case MAPI_STORE_PROVIDER:
                        profileSection = new StoreProviderProfileSection(this, key);
                        break;
                     case MAPI_SUBSYSTEM:
                        profileSection = new SubsystemProfileSection(this, key);
                        break;
                     case MAPI_TRANSPORT_PROVIDER:
                        profileSection = new TransportProviderProfileSection(this, key);
                        break;
                        #endregion
                  }
               }
            }

            if (profileSection != null)
            {
               mProfileSections.Add(profileSection);
            }
         }
      }
      #endregion
      #region Properties
      [DoNotObfuscate]
      internal OutlookProfile Parent { get; private set; }
      [DoNotObfuscate]
      internal string ID { get; private set; }
      [DoNotObfuscate]
      internal uint IDAsUInt32 { get; private set; }
      [DoNotObfuscate]
      public string Name { get; private set; }
      [DoNotObfuscate]
      public string ServiceName { get; private set; }
      [DoNotObfuscate]
      public bool IsDefaultSendAccount { get; private set; }
      [DoNotObfuscate]
      public bool IsStore { get; private set; }
      [DoNotObfuscate]
      public bool IsPrincipalExchangeAccount { get; private set; }
      /// <summary>
      /// A path under HKEY_CURRENT_USER. It is reread on every signature access and email lookup.
      /// </summary>
      internal string KeyName { get; private set; }
      internal string ClassID { get; private set; }
      [DoNotObfuscate]
      public AccountClass Class { get; private set; }
      [DoNotObfuscate]
      internal byte[] ServiceUID { get; private set; }
      [DoNotObfuscate]
      public ExchangeAccountProfileSection ExchangeProfileSection { get; private set; }
      /// <summary>
      /// True exactly when AddProfileSection found a 00036601 value in some key added to this
      /// account.
      /// </summary>
      [DoNotObfuscate]
      public bool IsExchangeServer => (ExchangeProfileSection != null);
      [DoNotObfuscate]
      public string NewSignature
      {
         get
         {
            string result = null;

            // For an account that is not configurable, the getter returns null without touching
            // the registry.
            if (AreDefaultSignaturesConfigurable) // Only some account types "support" configuatble signatures
            {
               using (AuditedBlock block = new AuditedBlock(new OutlookSettingsOperation("OutlookAccount.NewSignature::Get", true)))
               {
                  result = OutlookHelpers.GetRegistrySetting(KeyName, "New Signature", Encoding.Unicode, false);
                  if (!string.IsNullOrEmpty(result))
                  {
                     block.SetMethodResult("New signature for account '{0}' is '{1}'", Name, result);
                  }
                  else
                  {
                     block.SetMethodResult("New signature for account '{0}' not configured", Name);
                  }
               }
            }

            return result;
         }
         set
         {
            // For an account that is not configurable, the write is skipped silently. A null or
            // empty value is logged as clearing and still passed on to SetRegistrySetting.
            if (AreDefaultSignaturesConfigurable)
            {
               using (AuditedBlock block = new AuditedBlock(new OutlookSettingsOperation("OutlookAccount.NewSignature::Set", true)))
               {
                  if (string.IsNullOrEmpty(value))
                  {
                     block.WriteLine("Clearing new signature for account '{0}'", Name);
                  }
                  else
                  {
                     block.WriteLine("Setting new signature for account '{0}' to '{1}'", Name, value);
                  }

                  OutlookHelpers.SetRegistrySetting(KeyName, "New Signature", value, Encoding.Unicode);
               }
            }
         }
      }
      [DoNotObfuscate]
      public string ReplySignature
      {
         get
         {
            string result = null;

            if (AreDefaultSignaturesConfigurable)
            {
               using (AuditedBlock block = new AuditedBlock(new OutlookSettingsOperation("OutlookAccount.ReplySignature::Get", true)))
               {
                  // Same pattern as NewSignature, but it uses the Reply-Forward Signature value.
                  result = OutlookHelpers.GetRegistrySetting(KeyName, "Reply-Forward Signature", Encoding.Unicode, false);
                  if (!string.IsNullOrEmpty(result))
                  {
                     block.SetMethodResult("Reply/forward signature for account '{0}' is '{1}'", Name, result);
                  }
                  else
                  {
                     block.SetMethodResult("Reply/forward signature for account '{0}' not configured", Name);
                  }
               }
            }

            return result;
         }
         set
         {
            // As in NewSignature, the write happens only for configurable accounts.
            if (AreDefaultSignaturesConfigurable)
            {
               using (AuditedBlock block = new AuditedBlock(new OutlookSettingsOperation("OutlookAccount.ReplySignature::Set", true)))
               {
                  if (string.IsNullOrEmpty(value))
                  {
                     block.WriteLine("Clearing reply/forward signature for account '{0}'", Name);
                  }
                  else
                  {
                     block.WriteLine("Setting reply/forward signature for account '{0}' to '{1}'", Name, value);
                  }

                  OutlookHelpers.SetRegistrySetting(KeyName, "Reply-Forward Signature", value, Encoding.Unicode);
               }
            }
         }
      }
      [DoNotObfuscate]
      public bool AreDefaultSignaturesConfigurable
      {
         get
         {
            // Exchange wins regardless of Class. Otherwise only the MAPI, POP3 and IMAP classes
            // qualify.
            if (IsExchangeServer)
            {
               return true;
            }

            switch (Class)
            {
               case AccountClass.MAPI:
               case AccountClass.POP3:
               case AccountClass.IMAP:
                  return true;
               default:
                  return false;
            }
         }
      }
      /// <summary>
      /// Exposes the live collection, so sections added later through AddProfileSection appear in
      /// it.
      /// </summary>
      [DoNotObfuscate]
      public ProfileSectionCollection ProfileSections => mProfileSections;
      #endregion
   }
}
