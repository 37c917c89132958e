using System;
using System.Diagnostics;

using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;

namespace Evtalor.RuntimeSupport.ActiveDirectory.Attributes
{
    /// <summary>
    /// Used to indicate a specific property known to Active Directory.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    [DebuggerDisplay("ActiveDirectoryField: {" + nameof(DisplayName) + "} ({" + nameof(CanonicalName) + "}), {" + nameof(Flags) + "}")]
    public class ActiveDirectoryFieldAttribute : Attribute
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="ActiveDirectoryFieldAttribute"/> class.
        /// </summary>
        internal ActiveDirectoryFieldAttribute(string displayName, string canonicalName, ActiveDirectory.Enumerations.ActiveDirectoryFieldFlags flags = ActiveDirectoryFieldFlags.None)
        {
            this.DisplayName = displayName;
            this.CanonicalName = canonicalName;
            this.Flags = flags;
        }

        /// <summary>
        /// Gets the display name of the property.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Gets the canonical name of the property.
        /// </summary>
        public string CanonicalName { get; }

        /// <summary>
        /// Gets the field flags.
        /// </summary>
        public ActiveDirectoryFieldFlags Flags { get; }

        /// <summary>
        /// Gets whether the field is auto-populated from the Active Directory entry.
        /// </summary>
        public bool AutoPopulate
        {
            get
            {
                return this.IsFlagSet(ActiveDirectoryFieldFlags.AutoPopulate);
            }
        }

        /// <summary>
        /// Gets whether the field is Exchange specific (and hence should only be loaded from an Exchange domain).
        /// </summary>
        public bool ExchangeSpecific
        {
            get
            {
                return this.IsFlagSet(ActiveDirectoryFieldFlags.ExchangeSpecific);
            }
        }

        /// <summary>
        /// Gets whether the field should use a custom set handler and NOT be auto-populated.
        /// </summary>
        internal bool UseCustomSetHandler
        {
            get
            {
                return this.IsFlagSet(ActiveDirectoryFieldFlags.UseCustomSetHandler);
            }
        }

        /// <summary>
        /// Gets whether the field is a multi-value property (and hence should be always passed as an array).
        /// </summary>
        internal bool IsMultiValueProperty
        {
            get
            {
                // Properties marked with this flag take their value as an array, even when the
                // directory holds only one value.
                return this.IsFlagSet(ActiveDirectoryFieldFlags.MultiValueProperty);
            }
        }

        /// <summary>
        /// Gets whether the field should be treated as a non-essential property and only loaded when needed.
        /// </summary>
        internal bool IsNonEssential
        {
            get
            {
                return this.IsFlagSet(ActiveDirectoryFieldFlags.NonEssential);
            }
        }

        /// <summary>
        /// Gets whether the field should be treated as a core property and always loaded.
        /// </summary>
        internal bool IsCore
        {
            get
            {
                // The negation means every field without the NonEssential flag, including fields
                // with no flags at all, is treated as core.
                return !this.IsNonEssential;
            }
        }

        /// <summary>
        /// Indicates whether the specified flag is set.
        /// </summary>
        /// <param name="flag">The flag to test.</param>
        /// <returns>True if the flag is set.</returns>
        private bool IsFlagSet(ActiveDirectoryFieldFlags flag)
        {
            bool isSet = false;

            // None is never reported as set, because None & anything always equals None. A
            // combined flag is set only when all of its bits are present.
            if((ActiveDirectoryFieldFlags.None != flag) && ((this.Flags & flag) == flag))
            {
                isSet = true;
            }

            return isSet;
        }
    }
}
