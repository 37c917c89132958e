/*
 * Tracks one open change set per managed thread in a static dictionary keyed by thread id. A new
 * transaction replaces and closes any earlier one on the same thread. While a transaction is open,
 * the code on that thread finds it through GetCurrent and adds the successful folder changes and
 * the delegate changes to it. Calling Completed, or disposing the transaction, raises the static
 * TransactionCompleted event with the collected changes and then removes the thread's entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Evtalor.RuntimeSupport;
using Evtalor.ExchangeWebServices.Folders;
using System.Threading;
using Evtalor.ExchangeWebServices.Delegates;
using Evtalor.Common;
using Independentsoft.Exchange;

namespace Evtalor.ExchangeWebServices
{
    public class EWSTransaction : IDisposableWithState
    {
        #region private fields
        private static readonly ConcurrentDictionary<int, EWSTransaction> sCurrentTransactions = new ConcurrentDictionary<int, EWSTransaction>();
        private List<ModifiedFolder> mModifiedFolders;
        private List<DelegateSettings.DelegateChanges> mDelegateChanges;
        private bool _isDiposed;
        #endregion

        #region private constructors
        /// <summary>
        /// Any transaction still registered for this thread is closed first. The disposal path
        /// below runs Completed, which removes that thread's entry, so the TryAdd that follows can
        /// register this instance.
        /// </summary>
        private EWSTransaction()
        {
            ThreadId = Thread.CurrentThread.ManagedThreadId;
            if (sCurrentTransactions.TryGetValue(ThreadId, out EWSTransaction currentTransaction))
            {
                currentTransaction.DisposeWithoutException();
            }
            sCurrentTransactions.TryAdd(ThreadId, this);
        }

        private EWSTransaction(EWSMailbox mailbox)
            : this()
        {
            this.Mailbox = mailbox;
        }

        private EWSTransaction(Folder publicFolder)
            : this()
        {
            this.PublicFolder = publicFolder;
        }

        ~EWSTransaction()
        {
            Dispose(cleanDisposal: false);
        }
        #endregion

        #region Public constructors
        public static EWSTransaction Create(EWSMailbox mailbox)
        {
            return new EWSTransaction(mailbox);
        }

        public static EWSTransaction Create(Folder publicFolder)
        {
            return new EWSTransaction(publicFolder);
        }

        /// <summary>
        /// A mailbox takes precedence over a folder. A folder is used only when isPublicFolder is
        /// true. Otherwise null is returned and nothing is registered for the thread.
        /// </summary>
        public static EWSTransaction Create(IEWSObject obj, Folder folder, bool isPublicFolder)
        {
            if (obj is EWSMailbox mailbox)
            {
                return EWSTransaction.Create(mailbox);
            }
            else if (folder != null && isPublicFolder)
            {
                return EWSTransaction.Create(folder);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the transaction registered for the calling thread, with null passed as the
        /// fallback when there is none.
        /// </summary>
        internal static EWSTransaction GetCurrent()
        {
            return sCurrentTransactions.TryGetValue(Thread.CurrentThread.ManagedThreadId, (EWSTransaction)null);
        }
        #endregion

        #region Public events and delegates
        public delegate void EWSTransactionEventHandler(object sender, EWSTransactionEventArgs args);
        public static event EWSTransactionEventHandler TransactionCompleted;

        /// <summary>
        /// The event is raised with a null sender; handlers get the transaction from the event
        /// arguments.
        /// </summary>
        private static void OnTransactionCompleted(EWSTransactionEventArgs args)
        {
            if (TransactionCompleted != null)
            {
                TransactionCompleted(null, args);
            }
        }
        #endregion

        #region Public methods and functions
        /// <summary>
        /// The list is created on first use, so ModifiedFolders stays null until this is called.
        /// Folders whose Success is false are dropped.
        /// </summary>
        internal void Add(IEnumerable<ModifiedFolder> folders)
        {
            if (mModifiedFolders == null)
            {
                mModifiedFolders = new List<ModifiedFolder>();
            }

            // add only successful folder to the processing list
            foreach (ModifiedFolder folder in folders)
            {
                if (folder.Success)
                {
                    this.mModifiedFolders.Add(folder);
                }
            }
        }

        internal void Add(DelegateSettings.DelegateChanges changes)
        {
            if (mDelegateChanges == null)
            {
                mDelegateChanges = new List<DelegateSettings.DelegateChanges>();
            }

            mDelegateChanges.Add(changes);
        }

        /// <summary>
        /// Exceptions thrown by handlers are logged and swallowed. The entry is removed in finally,
        /// and it uses the stored ThreadId rather than the calling thread, so the correct entry is
        /// removed whichever thread finishes the transaction.
        /// </summary>
        public void Completed()
        {
            this._isDiposed = true;
            try
            {
                OnTransactionCompleted(new EWSTransactionEventArgs(this));
            }
            catch (Exception e)
            {
                ApplicationLog.WriteFrameworkException(e);
            }
            finally
            {
                ((ICollection<KeyValuePair<int, EWSTransaction>>)sCurrentTransactions).Remove(new KeyValuePair<int, EWSTransaction>(ThreadId, this));
            }
        }
        #endregion

        #region public properties
        public EWSMailbox Mailbox { get; }
        public Folder PublicFolder { get; }
        /// <summary>
        /// Returns null when no folders were ever added, not an empty list; DelegateChanges behaves
        /// the same way.
        /// </summary>
        public IList<ModifiedFolder> ModifiedFolders
        {
            get { return this.mModifiedFolders; }
        }
        public IList<DelegateSettings.DelegateChanges> DelegateChanges
        {
            get { return this.mDelegateChanges; }
        }

        internal int ThreadId { get; }
        #endregion

        #region events args
        public class EWSTransactionEventArgs : EventArgs
        {
            #region contructor
            internal EWSTransactionEventArgs(EWSTransaction transaction)
            {
                this.Transaction = transaction;
            }
            #endregion

            #region public properties
            public EWSTransaction Transaction { get; private set; }
            #endregion
        }
        #endregion

        #region IDisposable implementation
        bool IDisposableWithState.IsDisposed
        {
            get { return this._isDiposed; }
        }

        /// <summary>
        /// Finalization is suppressed before disposing, so the finalizer never runs Completed a
        /// second time.
        /// </summary>
        void IDisposable.Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(cleanDisposal: true);
        }

        /// <summary>
        /// The flag ensures that Dispose, whether called directly or from the finalizer, raises the
        /// completion event at most once.
        /// </summary>
        private void Dispose(bool cleanDisposal)
        {
            if (!_isDiposed)
            {
                this.Completed();

                this._isDiposed = true;
            }
        }
        #endregion
    }
}
