namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>Represents an operation which carries a description.</summary>
    public interface IOperationWithDescription
    {
        /// <summary>The description of the operation.</summary>
        string Description
        {
            get;
        }

        /// <summary>A value indicating whether the description has been explicitly set.</summary>
        bool IsCustomDescription
        {
            get;
        }
    }
}
