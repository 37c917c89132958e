using System;

namespace Evtalor.Licensing.Enumerations
{
    /// <summary>
    /// Extension methods for enumeration conversions that are required but
    /// otherwise unavailable.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// An extension method for <see cref="UpgradeLicenseResults"/> that provides
        /// an <see cref="Int32"/> representation of the enumeration value.
        /// </summary>
        /// <param name="value">
        /// The <see cref="UpgradeLicenseResults"/> enumeration value to operate on,
        /// provided automatically as the first parameter to the calling extension method.
        /// </param>
        /// <returns>
        /// An <see cref="Int32"/> representation of the <see cref="UpgradeLicenseResults"/>
        /// value.
        /// </returns>
        public static Int32 ToInt32(this UpgradeLicenseResults value)
        {
            // Results are negated, so Success stays 0 and each failure becomes negative, for
            // example Revoked (3) gives -3. Unknown (99) gives -99.
            return Convert.ToInt32(value) * -1;
        }

        /// <summary>
        /// An extension method for <see cref="Int32"/> that provides
        /// a conversion into <see cref="UpgradeLicenseResults"/>.
        /// </summary>
        /// <param name="value">
        /// The <see cref="Int32"/> value to convert, provided automatically as the first
        /// parameter to the calling extension method.
        /// </param>
        /// <returns>
        /// An <see cref="UpgradeLicenseResults"/> representation of the <see cref="Int32"/>
        /// value.
        /// </returns>
        public static UpgradeLicenseResults ToUpgradeLicenseResults(this Int32 value)
        {
            // This inverts ToInt32, so -3 gives Revoked. A positive input such as 3 gives -3,
            // which is no defined member and is not rejected.
            return (UpgradeLicenseResults)(value * -1);
        }
    }
}
