namespace Evtalor.Common
{
    /// <summary>
    /// ISerialisableWithTypeName Interface.
    /// </summary>
    public interface ISerialisableWithTypeName
    {
        #region Public Properties

        #region TypeName

        /// <summary>
        /// Gets the type name.
        /// </summary>
        /// <value>The type name of the object.</value>
        string TypeName { get; }

        #endregion

        #region TypePropertyName

        /// <summary>
        /// Gets the name of the type property.
        /// </summary>
        /// <value>The name of the type property.</value>
        string TypePropertyName { get; }

        #endregion

        #endregion
    }
}
