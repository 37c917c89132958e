namespace Evtalor.RuntimeSupport
{
    /// <summary>Part 1 of 2 partial definitions of application specific constants.</summary>
    public static partial class ApplicationConstants
    {
        /// <summary>Standard company attribute that may be added to the applications.MANIFEST file of Evtalor applications.</summary>
        public const string      STANDARD_COMPANY_ATTRIBUTE       = "Evtalor Limited";

        /// <summary>Standard copyright attribute that may be added to the applications.MANIFEST file of Evtalor applications.</summary>
        public const string      STANDARD_COPYRIGHT_ATTRIBUTE     = "Copyright © 2025 Evtalor Limited";

        /// <summary>The root registry key shared by all Evtalor applications.</summary>
        public const string      RENNEVIA_REGISTRY_KEY              = @"SOFTWARE\Evtalor";

        /// <summary>The registry key holding settings common to all Evtalor applications.</summary>
        public const string      COMMON_REGISTRY_KEY              = @"SOFTWARE\Evtalor\Common";

        /// <summary>The redirected root registry key shared by all Evtalor applications.</summary>
        public const string      REDIRECTED_EVTALOR_REGISTRY_KEY  = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\SOFTWARE\Evtalor";

        #region Infrastructure constants

        /// <summary>Application infrastructure constants.</summary>
        public static class Infrastructure
        {
            #region Product constants

            /// <summary>The display name of the Licence Manager product.</summary>
            public const string LICENCE_MANAGER_PRODUCT_DISPLAY_NAME     = "Evtalor Licence Manager";

            /// <summary>The display name of the Licensing Server product.</summary>
            public const string LICENSING_SERVER_PRODUCT_DISPLAY_NAME     = "Evtalor Licensing Server";

            /// <summary>The display name of the Error Reporting Server product.</summary>
            public const string ERROR_REPORTING_SERVER_PRODUCT_DISPLAY_NAME = "Evtalor Error Reporting Server";

            #endregion

            /// <summary>Entoto infrastructure version constants.</summary>
            public static class Entoto
            {
                #region Assembly and file version constants

                /// <summary>The assembly and <b>.EXE</b> file version constant of the Licence Manager.</summary>
                public const string LICENCE_MANAGER_VERSION        = "2.1.0.27";
                                                                    
                /// <summary>The assembly and <b>.EXE</b> file version constant of the Licensing Server.</summary>
                public const string LICENSING_SERVER_VERSION        = "2.1.1.10";

                /// <summary>The assembly and <b>.EXE</b> file version constant of the Error Reporting Server.</summary>
                public const string ERROR_REPORTING_SERVER_VERSION    = "2.0.1.5";

                #endregion
            }

            /// <summary>Franklin infrastructure version constants.</summary>
            public static class Franklin
            {
                #region Assembly and file version constants

                /// <summary>The assembly and <b>.EXE</b> file version constant of the Licence Manager.</summary>
                public const string LICENCE_MANAGER_VERSION        = "2.2.1.32";

                /// <summary>The assembly and <b>.EXE</b> file version constant of the Licensing Server.</summary>
                public const string LICENSING_SERVER_VERSION        = "2.2.0.12";

                #endregion
            }

            /// <summary>Goldberg infrastructure version constants.</summary>
            public static class Goldberg
            {
                #region Assembly and file version constants

                /// <summary>The assembly and <b>.EXE</b> file version constant of the Licence Manager.</summary>
                public const string LICENCE_MANAGER_VERSION        = "3.0.0.33";

                /// <summary>The assembly and <b>.EXE</b> file version constant of the Licensing Server.</summary>
                public const string LICENSING_SERVER_VERSION        = "3.0.0.13";

                #endregion
            }
        }
        #endregion

        #region Signature 365 constants

        /// <summary>Signature 365 constants.</summary>
        public static class Signature365
        {
            #region Product constants

            /// <summary>The display name of the Signature 365 product.</summary>
            public const string PRODUCT_DISPLAY_NAME                    = "Signature 365";

            /// <summary>The version number of the code shared by the Signature 365 components.</summary>
            public const string SHARED_CODE_VERSION_NUMBER              = "2.0.0.0";

            #endregion

            #region Agent constants

            /// <summary>The assembly and <b>.EXE</b> file version constant of the Signature 365 Agent.</summary>
            public const string AGENT_VERSION                            = "2.3.2.335";

            /// <summary>The Azure application id (GUID) for the Signature 365 Agent.</summary>
            public const string AGENT_AZURE_APPLICATION_ID                 = "<SIGNATURE365_AGENT_AZURE_APPLICATION_ID>";

            /// <summary>The Windows semaphore name used by all components of the Signature 365 Agent application to detect and coordinate application shut down.</summary>
            public const string AGENT_SHUT_DOWN_SEMAPHORE_NAME            = @"Local\Signature 365 Agent - Shut Down";

            /// <summary>The default XML templates configuration file for the Signature 365 Agent.</summary>
            public const string AGENT_TEMPLATES_CONFIGURATION_FILE_NAME = "Signature 365 Agent.xml";

            #endregion

            #region Exchange Agent constants

            /// <summary>The assembly and <b>.EXE</b> file version constant of the Signature 365 Exchange Agent.</summary>
            public const string EXCHANGE_AGENT_VERSION                    = "1.3.1.36";

            /// <summary>The application root registry key of the Signature 365 Exchange Agent.</summary>
            public const string EXCHANGE_AGENT_REGISTRY_KEY                = @"SOFTWARE\Evtalor\Signature 365 Exchange Agent";

            /// <summary>The Windows semaphore name used to signal the Signature 365 Exchange Agent to release its caches.</summary>
            public const string EXCHANGE_AGENT_RELEASE_CACHES_SEMAPHORE_NAME = @"Global\Signature 365 Exchange Agent - Release Caches";


            #endregion

            #region Active Directory Connector constants

            /// <summary>The application root registry key of the Signature 365 Active Directory Connector.</summary>
            public const string ACTIVE_DIRECTORY_CONNECTOR_REGISTRY_KEY = @"SOFTWARE\Evtalor\Signature 365 Active Directory Connector";

            #endregion

            #region Active Directory Connector service constants

            /// <summary>The assembly and <b>.EXE</b> file version constant of the Signature 365 Active Directory Connector.</summary>
            public const string ACTIVE_DIRECTORY_CONNECTOR_VERSION       = "1.3.1.17";

        /// <summary>The Signature 365 Active Directory Connector service name.</summary>
        public const string ACTIVE_DIRECTORY_CONNECTOR_SERVICE_NAME       = "SIGNATURE365ADCS";

            /// <summary>The Signature 365 Active Directory Connector service display name.</summary>
            public const string ACTIVE_DIRECTORY_CONNECTOR_SERVICE_DISPLAY_NAME = "Evtalor Signature 365 Active Directory Connector";

            /// <summary>The Signature 365 Active Directory Connector event-writing source name used in the Application Event Log when the background service is running.</summary>
            public const string ACTIVE_DIRECTORY_CONNECTOR_SERVICE_EVENT_SOURCE_NAME = @"Signature 365 Active Directory Connector";

            #endregion

            #region Database Connector constants

            /// <summary>The application root registry key of the Signature 365 Database Connector.</summary>
            public const string DATABASE_CONNECTOR_REGISTRY_KEY = @"SOFTWARE\Evtalor\Signature 365 Database Connector";

            #endregion

            #region Database Connector service constants

            /// <summary>The assembly and <b>.EXE</b> file version constant of the Signature 365 Database Connector.</summary>
            public const string DATABASE_CONNECTOR_VERSION       = "1.4.1.18";

            /// <summary>The Signature 365 Database Connector service name.</summary>
            public const string DATABASE_CONNECTOR_SERVICE_NAME = "SIGNATURE365DCS";

            /// <summary>The Signature 365 Database Connector service display name.</summary>
            public const string DATABASE_CONNECTOR_SERVICE_DISPLAY_NAME = "Evtalor Signature 365 Database Connector";

            /// <summary>The Signature 365 Database Connector event-writing source name used in the Application Event Log when the background service is running.</summary>
            public const string DATABASE_CONNECTOR_SERVICE_EVENT_SOURCE_NAME = @"Signature 365 Database Connector";

            #endregion

            #region Migration Wizard constants

            /// <summary>The assembly and <b>.EXE</b> file version constant of the Migration Wizard.</summary>
            public const string MIGRATION_WIZARD_VERSION           = "1.2.2.29";

            /// <summary>The application root registry key of the Migration Wizard.</summary>
            public const string MIGRATION_WIZARD_REGISTRY_KEY      = @"SOFTWARE\Evtalor\Migration Wizard";

            #endregion
        }
        #endregion
    }
}
