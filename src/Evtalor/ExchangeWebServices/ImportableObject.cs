namespace Evtalor.ExchangeWebServices
{
    public partial class ImportManager
    {
        /// <summary>
        /// Base for anything read from an import file. CSV rows for the same object are joined
        /// through IsEqualTo and Merge before import.
        /// </summary>
        public abstract class ImportableObject
        {
            // Constructor

            protected ImportableObject(string displayName, bool isLegacy)
            {
                DisplayName = displayName;

                IsLegacy = isLegacy;

                // Defaults to one; folder subclasses change it, and Merge raises it.
                ProgressIncrement = 1;
            }


            // Properties

            public string DisplayName { get; protected set; }

            public bool IsLegacy { get; private set; }


            public abstract string DisplayType { get; }


            // Methods

            public abstract bool IsEqualTo(ImportableObject obj);

            public abstract void Merge(ImportableObject obj);


            // We need to define a progress increment because various objects can have different overheads,
            // and the progress tracker is based on the total objects read from the input file

            public int ProgressIncrement { get; protected set; }
        }
    }
}
