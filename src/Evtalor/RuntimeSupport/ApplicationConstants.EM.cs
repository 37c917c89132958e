using System;

using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.RuntimeSupport
{
    /// <summary>Part 2 of 2 partial definitions of application specific constants.</summary>
    public static partial class ApplicationConstants
    {
        #region Email Signature Manager constants

        /// <summary>Email Signature Manager constants.</summary>
        public static class EmailSignatureManager
        {
            #region Product constants

            /// <summary>The application product enumeration value for the Email Signature Manager product.</summary>
            public const Products APPLICATION_PRODUCT        = Products.EmailSignatureManager;

            /// <summary>The display name of the Email Signature Manager product.</summary>
            public const string PRODUCT_DISPLAY_NAME     = "Evtalor Email Signature Manager";

            /// <summary>The root application registry key of the Email Signature Manager solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of <b>SOFTWARE\Evtalor\Email Signature Manager</b>. On computers with a 32-bit operating
            /// system, this will be taken directly from the SOFTWARE node, but on 64 bit systems, the key will be resolved from the SOFTWARE node of the
            /// <b>Wow6432Node</b> node.
            /// </remarks>
            public const string ROOT_REGISTRY_SUBKEY     = @"Email Signature Manager";

            /// <summary>The application root registry key of the Email Signature Manager solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of <b>SOFTWARE\Evtalor\Email Signature Manager</b>. On computers with a 32-bit operating
            /// system, this will be taken directly from the SOFTWARE node, but on 64 bit systems, the key will be resolved from the SOFTWARE node of the
            /// <b>Wow6432Node</b> node.
            /// </remarks>
            public const string APPLICATION_REGISTRY_KEY     = @"SOFTWARE\Evtalor\Email Signature Manager";

            /// <summary>The Azure application id (GUID) of the Email Signature Manager.</summary>
            public const string AZURE_APPLICATION_ID         = "<ESM_AZURE_APPLICATION_ID>";
            
            /// <summary>The application help file (CHM) file default name.</summary>
            public const string APPLICATION_HELP_FILE_NAME    = "Evtalor.EmailSignatureManager.chm";

            #endregion

            #region Service constants

            /// <summary>The application root registry key of the Email Signature Manager web service.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of <b>SOFTWARE\Evtalor\Email Signature Manager Service</b>. On computers with a 32-bit
            /// operating system, this will be taken directly from the SOFTWARE node, but on 64 bit systems, the key will be resolved from the SOFTWARE node of
            /// the <b>Wow6432Node</b> node.
            /// </remarks>
            public const string SERVICE_REGISTRY_KEY         = @"SOFTWARE\Evtalor\Email Signature Manager Service";
            
            /// <summary>The Email Signature Manager service name.</summary>
            public const string SERVICE_NAME                 = "EVTALORESMS";
            
            /// <summary>The Email Signature Manager service display name.</summary>
            public const string SERVICE_DISPLAY_NAME         = "Evtalor Email Signature Manager Service";

            /// <summary>The default Email Signature Manager Web Service IP port.</summary>
            public const int    DEFAULT_SERVICE_IP_PORT     = 5656;

            #endregion

            #region Client access service constants
            
            /// <summary>The application root registry key of the Email Signature Manager Client Access service.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of <b>SOFTWARE\Evtalor\Email Signature Manager Client Access Service</b>. On computers with a
            /// 32-bit operating system, this will be taken directly from the SOFTWARE node, but on 64 bit systems, the key will be resolved from the SOFTWARE
            /// node of the <b>Wow6432Node</b> node.
            /// </remarks>
            public const string CLIENT_ACCESS_SERVICE_REGISTRY_KEY = @"SOFTWARE\Evtalor\Email Signature Manager Client Access Service";
            
            /// <summary>The Email Signature Manager Client Access service name.</summary>
            public const string CLIENT_ACCESS_SERVICE_NAME         = "EVTALORESMCAS";
            
            /// <summary>The Email Signature Manager Client Access service display name.</summary>
            public const string CLIENT_ACCESS_SERVICE_DISPLAY_NAME = "Evtalor Email Signature Manager Client Access Service";
            
            /// <summary>The Email Signature Manager Client Access service name stored within the Service Connection Point.</summary>
            public const string CLIENT_ACCESS_SERVICE_SCP_NAME     = "Email Signature Manager Client Access Service";
            
            /// <summary>The default Email Signature Manager Client Access Service IP port.</summary>
            public const int    DEFAULT_CLIENT_ACCESS_SERVICE_IP_PORT = 5757;

            /// <summary>The GUID of the Service Connection Point of the Client Access Service.</summary>
            public static readonly Guid CLIENT_ACCESS_SERVICE_SCP_GUID = new("BFEEA0B4-921B-4444-836F-E66F39D54500");

            /// <summary>The server protocol identifier of the Client Access Server.</summary>
            public const string CLIENT_ACCESS_SERVER_PROTOCOL_IDENTIFIER = "cas://";

            #endregion

            #region ESM Deployment Agent constants

            /// <summary>The Azure application id (GUID) used by the ESM Deployment Agent.</summary>
            public const string AGENT_AZURE_APPLICATION_ID              = "<ESM_AGENT_AZURE_APPLICATION_ID>";

            /// <summary>The default XML templates configuration file for the ESM Deployment Agent.</summary>
            public const string AGENT_TEMPLATES_CONFIGURATION_FILE_NAME = "Email Signature Manager.xml";

            /// <summary>The Windows semaphore name used by all components of ESM Deployment Agent application to detect and coordinate application shut down.</summary>
            public const string AGENT_SHUT_DOWN_SEMAPHORE_NAME          = @"Local\ESM Deployment Agent - Shut Down";

            #endregion

            #region ESM Transport Agent constants

            /// <summary>The application root registry key of the ESM Transport Agent solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of
            /// <b>SOFTWARE\Evtalor\Email Signature Manager Transport Agent</b>. On computers with a 32-bit operating system, this will be taken directly from
            /// the SOFTWARE node, but on 64 bit systems, the key will be resolved from the SOFTWARE node of the <b>Wow6432Node</b> node.
            /// </remarks>
            public const string TRANSPORT_AGENT_REGISTRY_KEY                    = @"SOFTWARE\Evtalor\Email Signature Manager Transport Agent";

            /// <summary>The event-writing source name used in the application event log when the ESM Transport Agent is running.</summary>
            public const string TRANSPORT_AGENT_EVENT_SOURCE_NAME               = @"Evtalor Email Signature Manager Transport Agent";

            /// <summary>The event-writing source name used in the application event log when the ESM Web Service is running.</summary>
            public const string WEB_SERVICE_EVENT_SOURCE_NAME = @"Evtalor Email Signature Manager Web Service";

            /// <summary>The ID of the Windows semaphore used to controls the refreshing of the domain lists cache.</summary>
            public const string TRANSPORT_AGENT_REFRESH_DOMAIN_CACHE_SEMAPHORE_NAME = @"Global\ESM Transport Agent - Refresh Domain List";

            /// <summary>The default update interval for Agent operations.</summary>
            public const int    DEFAULT_UPDATE_INTERVAL = 240;

            #endregion

            #region File processing constants

            /// <summary>The default maximum number of attempts made when uploading a file.</summary>
            public const ushort DEFAULT_MAXIMUM_FILE_UPLOAD_ATTEMPTS = 3;

            #endregion

            #region Signature Converter constants

            /// <summary>
            /// The application root registry key of the Email Signature Manager Signature Converter.
            /// </summary>
            public const string SIGNATURE_CONVERTER_REGISTRY_KEY = @"SOFTWARE\Evtalor\Email Signature Manager Signature Converter";

            #endregion


            #region Entoto edition constants

            /// <summary>
            /// Entoto edition constants.
            /// </summary>
            public static class Entoto
            {
                #region Assembly and file version constants

                /// <summary>The assembly and .EXE file version constant of the ESM Add-in.</summary>
                public const string APPLICATION_VERSION                    = "9.7.0.409";

                /// <summary>The assembly and .EXE file version constant of the ESM Deployment Agent.</summary>
                public const string AGENT_VERSION                        = "4.3.3.328";

                #endregion


                #region Beta release constants

                /// <summary>Returns whether this build is the application is a <see cref="IsBetaRelease">beta release</see>.</summary>
                public static bool IsBetaRelease                        { get => false; }

                /// <summary>Specifies the expiry date of an application produced as a <see cref="IsBetaRelease">beta release</see>.</summary>
                /// <remarks>The value of the constant will be equal to <see cref="DateTime.MaxValue"/> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static DateTime   BetaReleaseExpiry            { get => IsBetaRelease ? new DateTime(2022, 12, 31) : DateTime.MaxValue; }

                /// <summary>Returns whether the application was supplied as a <see cref="IsBetaRelease">beta release</see> that has now passed its
                /// date of expiry specified in <see cref="BetaReleaseExpiry"/>.</summary>
                /// <remarks>The value of the constant will be <b>false</b> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static bool        IsExpiredBetaRelease    { get => IsBetaRelease && DateTime.Today > BetaReleaseExpiry; }

                #endregion


                #region Application product license version constants

                /// <summary>Email Signature Manager Entoto application product license version constant.</summary>
                public const string        APPLICATION_PRODUCT_LICENSE_VERSION        = "9.0";

                #endregion
            }

            #endregion

            #region Franklin edition constants

            /// <summary>Franklin edition constants.</summary>
            public static class Franklin
            {
                #region Assembly and file version constants

                /// <summary>The assembly and .EXE file version constant of the ESM Add-in.</summary>
                public const string APPLICATION_VERSION                        = "10.1.1.427";

                /// <summary>The assembly and .EXE file version constant of the ESM Deployment Agent.</summary>
                public const string AGENT_VERSION                            = "4.4.2.335";

                #endregion


                #region Beta release constants

                /// <summary>Returns whether this build is the application is a <see cref="IsBetaRelease">beta release</see>.</summary>
                public static bool IsBetaRelease                            { get => false; }

                /// <summary>Specifies the expiry date of an application produced as a <see cref="IsBetaRelease">beta release</see>.</summary>
                /// <remarks>The value of the constant will be equal to <see cref="DateTime.MaxValue"/> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static DateTime   BetaReleaseExpiry            { get => IsBetaRelease ? new DateTime(2024, 12, 31) : DateTime.MaxValue; }

                /// <summary>Returns whether the application was supplied as a <see cref="IsBetaRelease">beta release</see> that has now passed its
                /// date of expiry specified in <see cref="BetaReleaseExpiry"/>.</summary>
                /// <remarks>The value of the constant will be <b>false</b> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static bool        IsExpiredBetaRelease    { get => IsBetaRelease && DateTime.Today > BetaReleaseExpiry; }

                #endregion


                #region Application product license version constants

                /// <summary>Email Signature Manager Franklin application product license version constant.</summary>
                public const string        APPLICATION_PRODUCT_LICENSE_VERSION        = "10.0";

                #endregion
            }

            #endregion

            #region Goldberg edition constants

            /// <summary>Goldberg edition constants.</summary>
            public static class Goldberg
            {
                #region Assembly and file version constants

                /// <summary>The assembly and .EXE file version constant of the ESM Add-in.</summary>
                public const string APPLICATION_VERSION                        = "11.0.1.452";

                /// <summary>The assembly and .EXE file version constant of the ESM Deployment Agent.</summary>
                public const string AGENT_VERSION                            = "5.0.0.335";

                #endregion


                #region Beta release constants

                /// <summary>Returns whether this build is the application is a <see cref="IsBetaRelease">beta release</see>.</summary>
                public static bool IsBetaRelease                            { get => false; }

                /// <summary>Specifies the expiry date of an application produced as a <see cref="IsBetaRelease">beta release</see>.</summary>
                /// <remarks>The value of the constant will be equal to <see cref="DateTime.MaxValue"/> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static DateTime   BetaReleaseExpiry            { get => IsBetaRelease ? new DateTime(2025, 12, 31) : DateTime.MaxValue; }

                /// <summary>Returns whether the application was supplied as a <see cref="IsBetaRelease">beta release</see> that has now passed its
                /// date of expiry specified in <see cref="BetaReleaseExpiry"/>.</summary>
                /// <remarks>The value of the constant will be <b>false</b> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static bool        IsExpiredBetaRelease    { get => IsBetaRelease && DateTime.Today > BetaReleaseExpiry; }

                #endregion


                #region Application product license version constants

                /// <summary>Email Signature Manager Goldberg application product license version constant.</summary>
                public const string        APPLICATION_PRODUCT_LICENSE_VERSION        = "11.0";

                #endregion
            }
            #endregion
        }

        #endregion

        #region Out-of-Office Reply Extender constants

        /// <summary>Out-of-Office Reply Extender constants.</summary>
        public static class OutOfOfficeExtender
        {
            #region Product constants

            /// <summary>The application product enumeration value for the Out-of-Office Reply Extender product.</summary>
            public const Products APPLICATION_PRODUCT        = Products.OutOfOfficeExtender;

            /// <summary>The display name of the Out-of-Office Reply Extender product.</summary>
            public const string PRODUCT_DISPLAY_NAME     = "Evtalor Out-of-Office Extender";

            /// <summary>The application root registry key of the Out-of-Office Reply Extender solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of
            /// <b>Software\Evtalor\Out-of-Office Extender</b>. On computers with a 32-bit operating system, this will be taken directly from the SOFTWARE
            /// node, but on 64 bit systems, the key will be resolved from the SOFTWARE node of the <b>Wow6432Node</b> node.
            /// </remarks>
            public const string ROOT_REGISTRY_SUBKEY         = @"Out-of-Office Extender";

            /// <summary>The application root registry key of the Out-of-Office Reply Extender solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of <b>SOFTWARE\Evtalor\Out-of-Office Extender</b>. On computers with a 32-bit operating
            /// system, this will be taken directly from the SOFTWARE node, but on 64 bit systems, the key will be resolved from the SOFTWARE node of the
            /// <b>Wow6432Node</b> node.
            /// </remarks>
            public const string APPLICATION_REGISTRY_KEY     = @"SOFTWARE\Evtalor\Out-of-Office Extender";

            /// <summary>The redirected application root registry key of the Out-of-Office Reply Extender solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of
            /// <b>SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\SOFTWARE\Evtalor\Out-of-Office Extender</b>. This key is not used on computers
            /// with a 32-bit operating system.
            /// </remarks>
            public const string REDIRECTED_FULL_ROOT_REGISTRY_KEY = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\SOFTWARE\Evtalor\Out-of-Office Extender";

            /// <summary>The Azure application id (GUID) of the Out-of-Office Reply Extender.</summary>
            public const string AZURE_APPLICATION_ID     = "<OOOE_AZURE_APPLICATION_ID>";

            #endregion

            #region Service constants

            /// <summary>The Out-of-Office Extender service name.</summary>
            public const string SERVICE_NAME             = "EVTALOROOE";

            /// <summary>The Out-of-Office Extender service display name.</summary>
            public const string SERVICE_DISPLAY_NAME     = "Evtalor Out-of-Office Extender Service";

            /// <summary>The Out-of-Office Extender event-writing source name used in the application event log when the background service is running.</summary>
            public const string SERVICE_EVENT_SOURCE_NAME = @"Evtalor Out of Office Extender Service";

            /// <summary>The application help file (CHM) file default name.</summary>
            public const string APPLICATION_HELP_FILE_NAME    = "Evtalor.OutOfOfficeExtender.chm";

            #endregion


            #region Entoto edition constants

            /// <summary>
            /// Entoto edition constants.
            /// </summary>
            public static class Entoto
            {
                #region Assembly and file version constants

                /// <summary>The assembly and .EXE file version constant of the OOOE Add-in.</summary>
                public const string        APPLICATION_VERSION                        = "8.4.0.113";

                #endregion


                #region Beta release constants

                /// <summary>Returns whether this build is the application is a <see cref="IsBetaRelease">beta release</see>.</summary>
                public static bool IsBetaRelease                                    { get => false; }

                /// <summary>Specifies the expiry date of an application produced as a <see cref="IsBetaRelease">beta release</see>.</summary>
                /// <remarks>The value of the constant will be equal to <see cref="DateTime.MaxValue"/> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static DateTime   BetaReleaseExpiry            { get => IsBetaRelease ? new DateTime(2022, 12, 31) : DateTime.MaxValue; }

                /// <summary>Returns whether the application was supplied as a <see cref="IsBetaRelease">beta release</see> that has now passed its
                /// date of expiry specified in <see cref="BetaReleaseExpiry"/>.</summary>
                /// <remarks>The value of the constant will be <b>false</b> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static bool        IsExpiredBetaRelease    { get => IsBetaRelease && DateTime.Today > BetaReleaseExpiry; }

                #endregion


                /// <summary>Out-of-Office Extender Entoto application product license version constant.</summary>
                public const string        APPLICATION_PRODUCT_LICENSE_VERSION        = "8.0";
            }
            #endregion

            #region Franklin edition constants

            /// <summary>Franklin edition constants.</summary>
            public static class Franklin
            {
                #region Assembly and file version constants

                /// <summary>The assembly and .EXE file version constant of the OOOE Add-in.</summary>
                public const string        APPLICATION_VERSION                        = "9.1.1.125";

                #endregion


                #region Beta release constants

                /// <summary>Returns whether this build is the application is a <see cref="IsBetaRelease">beta release</see>.</summary>
                public static bool IsBetaRelease                                    { get => false; }

                /// <summary>Specifies the expiry date of an application produced as a <see cref="IsBetaRelease">beta release</see>.</summary>
                /// <remarks>The value of the constant will be equal to <see cref="DateTime.MaxValue"/> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static DateTime   BetaReleaseExpiry            { get => IsBetaRelease ? new DateTime(2024, 12, 31) : DateTime.MaxValue; }

                /// <summary>Returns whether the application was supplied as a <see cref="IsBetaRelease">beta release</see> that has now passed its
                /// date of expiry specified in <see cref="BetaReleaseExpiry"/>.</summary>
                /// <remarks>The value of the constant will be <b>false</b> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static bool        IsExpiredBetaRelease    { get => IsBetaRelease && DateTime.Today > BetaReleaseExpiry; }

                #endregion


                /// <summary>Out-of-Office Extender Franklin application product license version constant.</summary>
                public const string        APPLICATION_PRODUCT_LICENSE_VERSION        = "9.0";
            }
            #endregion
        }

        #endregion

        #region Folder Permissions Manager constants

        /// <summary>Folder Permissions Manager constants.</summary>
        public static class FolderPermissionsManager
        {
            #region Product constants

            /// <summary>The application product enumeration value for the Folder Permissions Manager product.</summary>
            public const Products APPLICATION_PRODUCT        = Products.FolderPermissionsManager;

            /// <summary>The display name of the Folder Permissions Manager product.</summary>
            public const string PRODUCT_DISPLAY_NAME   = "Evtalor Folder Permissions Manager";

            /// <summary>The application root registry key of the Folder Permissions Manager solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of
            /// <b>SOFTWARE\Evtalor\Folder Permissions Manager</b>. On computers with a 32-bit operating system, this will be taken directly from the SOFTWARE
            /// node, but on 64 bit systems, the key will be resolved from the SOFTWARE node of the <b>Wow6432Node</b> node.
            /// </remarks>
            public const string ROOT_REGISTRY_SUBKEY         = @"Folder Permissions Manager";

            /// <summary>The application root registry key of the Folder Permissions Manager solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of <b>SOFTWARE\Evtalor\Folder Permissions Manager</b>. On computers with a 32-bit operating
            /// system, this will be taken directly from the SOFTWARE node, but on 64 bit systems, the key will be resolved from the SOFTWARE node of the
            /// <b>Wow6432Node</b> node.
            /// </remarks>
            public const string APPLICATION_REGISTRY_KEY   = @"SOFTWARE\Evtalor\Folder Permissions Manager";

            /// <summary>The redirected application root registry key of the Folder Permissions Manager solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of
            /// <b>SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\SOFTWARE\Evtalor\Folder Permissions Manager</b>. This key is not used on computers
            /// with a 32-bit operating system.
            /// </remarks>
            public const string REDIRECTED_FULL_ROOT_REGISTRY_KEY = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\SOFTWARE\Evtalor\Folder Permissions Manager";

            /// <summary>The Azure application id (GUID) of the Folder Permissions Manager.</summary>
            public const string AZURE_APPLICATION_ID     = "<FPM_AZURE_APPLICATION_ID>";

            /// <summary>The application help file (CHM) file default name.</summary>
            public const string APPLICATION_HELP_FILE_NAME    = "Evtalor.FolderPermissionsManager.chm";

            #endregion


            #region Entoto edition constants

            /// <summary>
            /// Entoto edition constants.
            /// </summary>
            public static class Entoto
            {
                #region Assembly and file version constants

                /// <summary>The assembly and .EXE file version constant of the FPM Add-in.</summary>
                public const string        APPLICATION_VERSION                        = "9.4.0.177";

                #endregion


                #region Beta release constants

                /// <summary>Returns whether this build is the application is a <see cref="IsBetaRelease">beta release</see>.</summary>
                public static bool IsBetaRelease                                    { get => false; }

                /// <summary>Specifies the expiry date of an application produced as a <see cref="IsBetaRelease">beta release</see>.</summary>
                /// <remarks>The value of the constant will be equal to <see cref="DateTime.MaxValue"/> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static DateTime   BetaReleaseExpiry            { get => IsBetaRelease ? new DateTime(2022, 12, 31) : DateTime.MaxValue; }

                /// <summary>Returns whether the application was supplied as a <see cref="IsBetaRelease">beta release</see> that has now passed its
                /// date of expiry specified in <see cref="BetaReleaseExpiry"/>.</summary>
                /// <remarks>The value of the constant will be <b>false</b> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static bool        IsExpiredBetaRelease    { get => IsBetaRelease && DateTime.Today > BetaReleaseExpiry; }

                #endregion


                #region Application product license version constants

                // Folder Permissions Manager Entoto application product license version constant.
                public const string        APPLICATION_PRODUCT_LICENSE_VERSION        = "9.0";

                #endregion
            }

            #endregion

            #region Franklin edition constants

            /// <summary>Franklin edition constants.</summary>
            public static class Franklin
            {
                #region Assembly and file version constants

                /// <summary>The assembly and .EXE file version constant of the FPM Add-in.</summary>
                public const string        APPLICATION_VERSION                        = "10.1.1.192";

                #endregion


                #region Beta release constants

                /// <summary>Returns whether this build is the application is a <see cref="IsBetaRelease">beta release</see>.</summary>
                public static bool IsBetaRelease                                    { get => false; }

                /// <summary>Specifies the expiry date of an application produced as a <see cref="IsBetaRelease">beta release</see>.</summary>
                /// <remarks>The value of the constant will be equal to <see cref="DateTime.MaxValue"/> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static DateTime   BetaReleaseExpiry            { get => IsBetaRelease ? new DateTime(2024, 12, 31) : DateTime.MaxValue; }

                /// <summary>Returns whether the application was supplied as a <see cref="IsBetaRelease">beta release</see> that has now passed its
                /// date of expiry specified in <see cref="BetaReleaseExpiry"/>.</summary>
                /// <remarks>The value of the constant will be <b>false</b> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static bool        IsExpiredBetaRelease    { get => IsBetaRelease && DateTime.Today > BetaReleaseExpiry; }

                #endregion


                #region Application product license version constants

                // Folder Permissions Manager Franklin application product license version constant.
                public const string        APPLICATION_PRODUCT_LICENSE_VERSION        = "10.0";

                #endregion
            }

            #endregion
        }

        #endregion

        #region Out-of-Office Manager constants

        /// <summary>Out-of-Office Manager constants.</summary>
        public static class OutOfOfficeManager
        {
            #region Product constants

            /// <summary>The application product enumeration value for the Out-of-Office Manager product.</summary>
            public const Products APPLICATION_PRODUCT        = Products.OutOfOfficeManager;

            /// <summary>The display name of the Out-of-Office Manager product.</summary>
            public const string PRODUCT_DISPLAY_NAME    = "Evtalor Out-of-Office Manager";

            /// <summary>The application root registry key of the Out-of-Office Manager solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of <b>SOFTWARE\Evtalor\Out-of-Office Manager</b>. On computers with a 32-bit operating system,
            /// this will be taken directly from the SOFTWARE node, but on 64 bit systems, the key will be resolved from the SOFTWARE node of the
            /// <b>Wow6432Node</b> node.
            /// </remarks>
            public const string ROOT_REGISTRY_SUBKEY     = @"Out-of-Office Manager";

            /// <summary>The application root registry key of the Out-of-Office Manager solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of <b>SOFTWARE\Evtalor\Out-of-Office Manager</b>. On computers with a 32-bit operating
            /// system, this will be taken directly from the SOFTWARE node, but on 64 bit systems, the key will be resolved from the SOFTWARE node of the
            /// <b>Wow6432Node</b> node.
            /// </remarks>
            public const string APPLICATION_REGISTRY_KEY = @"SOFTWARE\Evtalor\Out-of-Office Manager";

            /// <summary>The redirected application root registry key of the Out-of-Office Manager solution.</summary>
            /// <remarks>
            /// This registry key relates to the full rooted key of
            /// <b>SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\SOFTWARE\Evtalor\Out-of-Office Manager</b>. This key is not used on computers
            /// with a 32-bit operating system.
            /// </remarks>
            public const string REDIRECTED_FULL_ROOT_REGISTRY_KEY = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\SOFTWARE\Evtalor\Out-of-Office Manager";

            /// <summary>The Azure application id (GUID) of the Out-of-Office Manager.</summary>
            public const string AZURE_APPLICATION_ID     = "<OOOM_AZURE_APPLICATION_ID>";

            /// <summary>The application help file (CHM) file default name.</summary>
            public const string APPLICATION_HELP_FILE_NAME    = "Evtalor.OutOfOfficeManager.chm";

            #endregion


            #region Entoto edition constants

            /// <summary>
            /// Entoto edition constants.
            /// </summary>
            public static class Entoto
            {
                #region Assembly and file version constants

                /// <summary>The assembly and .EXE file version constant of the OOOM Add-in.</summary>
                public const string        APPLICATION_VERSION                        = "9.4.0.134";

                #endregion


                #region Application product license version constants

                /// <summary>Out-of-Office Manager Entoto application product license version constant.</summary>
                public const string        APPLICATION_PRODUCT_LICENSE_VERSION        = "9.0";

                #endregion


                #region Beta release constants

                /// <summary>Returns whether this build is the application is a <see cref="IsBetaRelease">beta release</see>.</summary>
                public static bool IsBetaRelease                                    { get => false; }

                /// <summary>Specifies the expiry date of an application produced as a <see cref="IsBetaRelease">beta release</see>.</summary>
                /// <remarks>The value of the constant will be equal to <see cref="DateTime.MaxValue"/> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static DateTime   BetaReleaseExpiry            { get => IsBetaRelease ? new DateTime(2022, 12, 31) : DateTime.MaxValue; }

                /// <summary>Returns whether the application was supplied as a <see cref="IsBetaRelease">beta release</see> that has now passed its
                /// date of expiry specified in <see cref="BetaReleaseExpiry"/>.</summary>
                /// <remarks>The value of the constant will be <b>false</b> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static bool        IsExpiredBetaRelease    { get => IsBetaRelease && DateTime.Today > BetaReleaseExpiry; }

                #endregion
            }

            #endregion

            #region Franklin edition constants

            /// <summary>Franklin edition constants.</summary>
            public static class Franklin
            {
                #region Assembly and file version constants

                /// <summary>The assembly and .EXE file version constant of the OOOM Add-in.</summary>
                public const string        APPLICATION_VERSION                        = "10.1.1.147";

                #endregion


                #region Application product license version constants

                /// <summary>Out-of-Office Manager Franklin application product license version constant.</summary>
                public const string        APPLICATION_PRODUCT_LICENSE_VERSION        = "10.0";

                #endregion


                #region Beta release constants

                /// <summary>Returns whether this build is the application is a <see cref="IsBetaRelease">beta release</see>.</summary>
                public static bool IsBetaRelease                                    { get => false; }

                /// <summary>Specifies the expiry date of an application produced as a <see cref="IsBetaRelease">beta release</see>.</summary>
                /// <remarks>The value of the constant will be equal to <see cref="DateTime.MaxValue"/> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static DateTime   BetaReleaseExpiry            { get => IsBetaRelease ? new DateTime(2024, 12, 31) : DateTime.MaxValue; }

                /// <summary>Returns whether the application was supplied as a <see cref="IsBetaRelease">beta release</see> that has now passed its
                /// date of expiry specified in <see cref="BetaReleaseExpiry"/>.</summary>
                /// <remarks>The value of the constant will be <b>false</b> if <see cref="IsBetaRelease"/> is not <b>true</b>.</remarks>
                public static bool        IsExpiredBetaRelease    { get => IsBetaRelease && DateTime.Today > BetaReleaseExpiry; }

                #endregion
            }

            #endregion
        }
        #endregion
    }
}
