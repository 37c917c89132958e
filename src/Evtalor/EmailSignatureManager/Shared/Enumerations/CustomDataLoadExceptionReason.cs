using System;
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    /// <summary>
    /// 	Indicates the reason that data loading failed for a custom data source
    /// </summary>
    [DoNotPruneType, Serializable]
    public enum CustomDataLoadExceptionReason
    {
        /// <summary>
        /// The reason is not known
        /// </summary>
        [SerialisableEnum("Unknown")]
        Unknown = -1,

        #region Data source errors

        /// <summary>
        /// The data source was not found in the store
        /// </summary>
        [SerialisableEnum("DataSourceNotInStore")]
        DataSourceNotInStore = 0,

        /// <summary>
        /// A connection to the data source could not be made
        /// </summary>
        [SerialisableEnum("ConnectToDataSourceFailed")]
        ConnectToDataSourceFailed = 1,

        #endregion

        #region Attribute/value errors

        /// <summary>
        /// The query failed to execute
        /// </summary>
        [SerialisableEnum("QueryFailedToExecute")]
        QueryFailedToExecute = 2,

        /// <summary>
        /// No record was returned for the user
        /// </summary>
        [SerialisableEnum("NoRecordForUser")]
        NoRecordForUser = 3,

        /// <summary>
        /// Multiple records were returned for the user
        /// </summary>
        [SerialisableEnum("MultipleRecordsForUser")]
        MultipleRecordsForUser = 4,

        #endregion
    }
}
