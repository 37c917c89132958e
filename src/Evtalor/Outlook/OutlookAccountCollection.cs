/*
 * Holds the accounts of one profile in insertion order, along with an ID dictionary and a separate
 * list of stores. Summary facts are updated as each account is added: the default send account,
 * the principal Exchange account and the number of Exchange accounts. Accounts passed only to
 * AddStore go into the store list and the dictionary, but not into the main list. Count, the
 * indexer, enumeration and both Find methods therefore never see them.
 */
using SmartAssembly.Attributes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Evtalor.Outlook
{
   [DoNotObfuscateType]
   public class OutlookAccountCollection : IEnumerable<OutlookAccount>
   {
      #region Member Variables
      private List<OutlookAccount> mAccounts;
      private Dictionary<string, OutlookAccount> mAccountLookup;
      private List<OutlookAccount> mStores;
      #endregion

      #region Constructor/Destructor
      /// <summary>
      /// capacity only presizes the three containers; it does not limit how many accounts can be
      /// added.
      /// </summary>
      internal OutlookAccountCollection(int capacity)
      {
         mAccounts = new List<OutlookAccount>(capacity);
         mAccountLookup = new Dictionary<string, OutlookAccount>(capacity);
         mStores = new List<OutlookAccount>(capacity);
         DefaultSendAccount = null;
         PrincipalExchangeAccount = null;
         ExchangeAccountCount = 0;
      }
      #endregion
      #region Internal Methods
      /// <summary>
      /// IDs must be unique across Add calls, because the dictionary throws on a repeated key. When
      /// several accounts claim default-send or principal status, the last one added wins.
      /// </summary>
      internal void Add(OutlookAccount account)
      {
         mAccounts.Add(account);
         mAccountLookup.Add(account.ID, account);

         if (account.IsStore)
         {
            AddStore(account);
         }

         if (account.IsDefaultSendAccount)
         {
            DefaultSendAccount = account;
         }

         if (account.IsPrincipalExchangeAccount)
         {
            PrincipalExchangeAccount = account;
         }

         if (account.IsExchangeServer)
         {
            ExchangeAccountCount++;
         }
      }

      /// <summary>
      /// Safe to call for an ID already in the lookup: the dictionary entry is then left pointing
      /// at the first account, while the store list still gains this one.
      /// </summary>
      internal void AddStore(OutlookAccount account)
      {
         mStores.Add(account);

         if (!mAccountLookup.ContainsKey(account.ID))
         {
            mAccountLookup.Add(account.ID, account);
         }
      }
      #endregion
      #region Public Methods

      /// <summary>
      /// Linear scan returning the first case-insensitive ordinal match, or null if none matches.
      /// </summary>
      public OutlookAccount FindByName(string name)
      {
         OutlookAccount found = null;

         foreach (OutlookAccount account in mAccounts)
         {
            if (string.Equals(account.Name, name, StringComparison.OrdinalIgnoreCase))
            {
               found = account;
               break;
            }
         }

         return found;
      }

      /// <summary>
      /// Scans the main list rather than the dictionary, ignoring case. A null id matches nothing
      /// and gives null.
      /// </summary>
      public OutlookAccount FindByID(string id)
      {
         OutlookAccount found = null;

         foreach (OutlookAccount account in mAccounts)
         {
            if (account.ID.Equals(id, StringComparison.OrdinalIgnoreCase))
            {
               found = account;
               break;
            }
         }

         return found;
      }

      public ReadOnlyCollection<OutlookAccount> GetStores()
      {
         // The read-only wrapper tracks the underlying list, so stores added later are visible
         // through it.
         return mStores.AsReadOnly();
      }

      #endregion
      #region Properties
      [DoNotObfuscate]
      public int Count => mAccounts.Count;
      [DoNotObfuscate]
      public bool ConnectsToExchange => ExchangeAccountCount > 0;
      [DoNotObfuscate]
      public int ExchangeAccountCount { get; private set; }
      [DoNotObfuscate]
      public OutlookAccount DefaultSendAccount { get; private set; }
      [DoNotObfuscate]
      public OutlookAccount PrincipalExchangeAccount { get; private set; }
      [DoNotObfuscate]
      public OutlookAccount this[int index] => mAccounts[index];
      #endregion
      #region IEnumerable<OutlookAccount>
      [DoNotObfuscate]
      public IEnumerator<OutlookAccount> GetEnumerator()
      {
         return mAccounts.GetEnumerator();
      }
      [DoNotObfuscate]
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
         return mAccounts.GetEnumerator();
      }
      #endregion
   }
}
