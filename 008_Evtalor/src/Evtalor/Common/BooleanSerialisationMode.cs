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
    }
}
