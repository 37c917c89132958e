namespace Evtalor.Common
{
    public enum BooleanSerialisationMode
    {
        /// <summary>
        /// Serialises booleans as 1/0
        /// </summary>
        Default,

        /// <summary>
        /// Serialises booleans as True / False
        /// </summary>
        Framework,

        /// <summary>Serialises booleans as true / false</summary>
        AsWord,

        /// <summary>Serialises booleans as true / false (XML attribute form)</summary>
        Attribute,

        /// <summary>Serialises booleans as 1/0</summary>
        Common,

        /// <summary>Serialises booleans as 1/0</summary>
        NumericAsIs,

        /// <summary>Serialises booleans as 1/0</summary>
        OneZero,

        /// <summary>Serialises booleans as True / False</summary>
        TrueAndFalseValues,

        /// <summary>Serialises booleans as Yes / No</summary>
        YesNo,
    }
}
