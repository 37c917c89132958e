using System;

namespace Evtalor.EmailSignatureManager.Shared
{
    /// <summary>
    /// This attribute allows you to specify which members should be treated as name fields.
    /// </summary>
    internal class IsNameFieldAttribute : Attribute
    {
        /// <summary>
        /// Marks a member as a name field unless false is passed explicitly.
        /// </summary>
        internal IsNameFieldAttribute(bool isNameField = true)
        {
            IsNameField = isNameField;
        }

        public bool IsNameField { get; }
    }
}
