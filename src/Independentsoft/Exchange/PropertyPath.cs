namespace Independentsoft.Exchange
{
    /// <summary>
    /// A class that represents a path to a property.
    /// </summary>
    public abstract class PropertyPath
    {

        /// <summary>
        /// Initializes a new instance of the PropertyPath class.
        /// </summary>
        protected PropertyPath()
        {

        }

        
    }


}
