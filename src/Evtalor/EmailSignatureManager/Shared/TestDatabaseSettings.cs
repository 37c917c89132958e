namespace Evtalor.EmailSignatureManager.Shared {
    /// <summary>
    /// Simple class used for returning status from SignConfigurationSQLDialog when
    /// processing database settings testing that need to perform more processing
    /// before passing results on
    /// </summary>
    public class TestDatabaseSettings {
        /// <summary>
        /// The <see cref="DatabaseSettings"/> database settings that were tested
        /// </summary>
        public DatabaseSettings Settings { get; }

        /// <summary>
        /// Flags whether the Application Settings should be loaded, because
        /// the Application Settings have not been loaded and the test was successful
        /// </summary>
        public bool LoadApplicationSettings { get; }

        /// <summary>
        /// Initialises the class instance
        /// </summary>
        /// <param name="settings">
        /// The <see cref="DatabaseSettings"/> database settings that were tested
        /// </param>
        /// <param name="loadApplicationSettings">
        /// True if the Application Settings should be loaded, because
        /// the Application Settings have not been loaded and the test was successful,
        /// otherwise false
        /// </param>
        public TestDatabaseSettings(DatabaseSettings settings, bool loadApplicationSettings) {
            // Neither value is validated; settings can be null.
            this.Settings = settings;
            this.LoadApplicationSettings = loadApplicationSettings;
        }
    }
}
