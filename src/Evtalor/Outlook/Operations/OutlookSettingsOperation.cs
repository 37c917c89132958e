/*
 * Names an audited operation of the Outlook settings library and chooses whether its method entry
 * and exit are recorded.
 */
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.Outlook.Operations
{
    /// <summary>Names an operation of the Outlook settings library, for example "Evtalor.Outlook.OutlookProfile.GetAccounts()".</summary>
    public class OutlookSettingsOperation : LegacyOperationBase
    {
        private readonly bool mRecordEntryAndExit;

        /// <summary>
        /// For example, "OutlookSettings.GetProfiles" becomes
        /// "Evtalor.Outlook.OutlookSettings.GetProfiles()".
        /// </summary>
        internal OutlookSettingsOperation(string methodName, bool recordEntryAndExit = false)
            : base("Evtalor.Outlook." + methodName + "()")
        {
            mRecordEntryAndExit = recordEntryAndExit;
        }

        /// <summary>
        /// Entry and exit are recorded only when the constructor was asked to, which it is not by
        /// default.
        /// </summary>
        protected internal override bool ForceRecordMethodEntryExit => mRecordEntryAndExit;
    }
}
