using System;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    /// <summary>
    /// 	Indicates how the Exchange Web Service URL confiugration property should
    /// 	be used in relation to the discovered URL
    /// </summary>
    [Serializable]
    public enum CustomExchangeWebServiceURLUsage
    {
        /// <summary>
        /// Do not use the custom URL (i.e. discover the URL)
        /// </summary>
        DoNotUse = 0,

        /// <summary>
        /// Use the custom URL exclusively
        /// </summary>
        UseExclusively = 1,

        /// <summary>
        /// Use the custom URL in addition to the discovered URL as the first URL
        /// </summary>
        UseAsFirstURL = 2,

        /// <summary>
        /// Use the custom URL in addition to the discovered URL as the last URL
        /// </summary>
        UseAsLastURL = 3,
    }
}
