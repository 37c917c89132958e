using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

using HtmlAgilityPack;
using Independentsoft.Exchange;

using Evtalor.Common;
using Evtalor.Common.Signatures;
using Evtalor.Common.Signatures.Injection;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Exceptions;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.ExceptionHandling;
using Evtalor.ExchangeWebServices;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.Licensing;
using Evtalor.Licensing.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Operations;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
    public static partial class SignRuntime
    {
        #region Classes

        /// <summary>
        /// Holds fixed names used as keys by the deployment code; the internal ones are visible
        /// only inside this assembly, while the two folder names are public.
        /// </summary>
        public class Constants
        {
            internal const string OUTLOOK_SIGNATURE_SECTION = "Outlook";
            internal const string OUTLOOK_SIGNATURE_IMAGES_SECTION = "Outlook Images";

            internal const string OUTLOOK_STATIONERY_SECTION = "Outlook Stationery";
            internal const string OUTLOOK_STATIONERY_IMAGES_SECTION = "Outlook Stationery Images";

            internal const string OWA_USER_OPTIONS_CONFIGURATION_NAME = "OWA.UserOptions";

            internal const string SIGNATURE_HTML_SETTING_NAME = "signaturehtml";
            internal const string SIGNATURE_TEXT_SETTING_NAME = "signaturetext";
            internal const string AUTO_ADD_SIGNATURE_NEW_SETTING_NAME = "autoaddsignature";
            internal const string AUTO_ADD_SIGNATURE_REPLY_FORWARD_SETTING_NAME = "autoaddsignatureonreply";
            internal const string MAILBOX_SIGNATURE_SETTINGS_IDENTIFIER = "EmailSignatureManager.Signatures.Settings";
            internal const string MAILBOX_SIGNATURE_DEPLOYMENT_LOG_NAME = "EmailSignatureManager.Signatures.Log";
            internal const string XML_EXTENDED_PROPERTY_NAME = "ObjectXml";


            /// <summary>
            /// Gets the name of the configuration folder (located in the root of the shared templates folder)
            /// </summary>
            /// <value>The name of the configuration folder</value>
            public const string CONFIGURATION_FOLDER_NAME = "Configuration";


            /// <summary>
            /// Gets the name of the secondary folder (located in the configuration folder) containing files such as banners
            /// </summary>
            /// <value>The name of the secondary folder</value>
            public const string SECONDARY_FOLDER_NAME = "Secondary";
        }


        /// <summary>
        /// Carries the state of one cancellation check to CancelProcessing subscribers; a
        /// subscriber sets Cancel to true to ask the running operation to stop, and
        /// ShouldCancelProcessing returns that value.
        /// </summary>
        public class CancelProcessingEventArgs : EventArgs
        {
            #region Constructors

            /// <summary>
            /// The constructor is internal, so only this assembly creates these args; subscribers
            /// read them and can change only Cancel.
            /// </summary>
            internal CancelProcessingEventArgs(ADUser user, CancelProcessingOperation operation, string result, int percentCompleted)
            {
                User = user;
                Operation = operation;
                Result = result;
                PercentCompleted = percentCompleted;

                // Cancel starts false, so with no subscriber, or with one that leaves it alone,
                // processing continues.
                Cancel = false;
            }

            #endregion

            #region Properties

            public ADUser User { get; }

            public CancelProcessingOperation Operation { get; }

            public string Result { get; }

            /// <summary>
            /// Holds -1 when the caller did not ask for progress or no tracker is set; otherwise it
            /// holds the tracker's PercentCompleted.
            /// </summary>
            public int PercentCompleted { get; }

            public bool Cancel { get; set; }

            #endregion
        }


        /// <summary>
        /// Event data for one deployment log line; the individual flags are decoded once in the
        /// constructor so subscribers can test booleans instead of calling HasFlag.
        /// </summary>
        public class DeploymentLogWrittenArgs : EventArgs
        {
            #region Constructors

            /// <summary>
            /// ex defaults to null, and RecordInDeploymentLog never passes one, so
            /// AssociatedException is null for every line raised from this class.
            /// </summary>
            public DeploymentLogWrittenArgs(string formattedLine, LogLineFlags flags, Exception ex = null)
            {
                FormattedLine = formattedLine;
                Flags = flags;
                // Each boolean mirrors one bit of flags; for example, a value combining
                // WriteToLogFile and Indent gives WriteToLogFile and Indent true and the other
                // four false.
                WriteToDatabase = flags.HasFlag(LogLineFlags.WriteToDatabase);
                WriteToLogFile = flags.HasFlag(LogLineFlags.WriteToLogFile);
                WriteToLogWindow = flags.HasFlag(LogLineFlags.WriteToLogWindow);
                NewSection = flags.HasFlag(LogLineFlags.StartNewSection);
                Indent = flags.HasFlag(LogLineFlags.Indent);
                DoubleIndent = flags.HasFlag(LogLineFlags.DoubleIndent);
                AssociatedException = ex;
            }

            #endregion

            #region Properties

            public string FormattedLine { get; }

            public LogLineFlags Flags { get; }

            public bool WriteToDatabase { get; }

            public bool WriteToLogFile { get; }

            public bool WriteToLogWindow { get; }

            public bool NewSection { get; }

            public bool Indent { get; }

            public bool DoubleIndent { get; }

            public Exception AssociatedException { get; }

            #endregion
        }


        /// <summary>
        /// Bundles everything one worker needs for one user, because the thread handler receives a
        /// single object argument; DeployAndGenerateUserSignaturesHandler unpacks it.
        /// </summary>
        private class UserDeploymentAndGenerationArgs
        {
            #region Constructions

            internal UserDeploymentAndGenerationArgs(Store store, ADUser user,
                DeploymentData deploymentData, TemplateCollection templatesInStore, ApplicationSettings signSettings, int licenseLimit,
                RoamingSignaturesUpdateFlags roamingFlags)
            {
                Store = store;
                User = user;
                DeploymentData = deploymentData;
                TemplatesInStore = templatesInStore;
                SignSettings = signSettings;
                LicenseLimit = licenseLimit;
                RoamingFlags = roamingFlags;
            }

            #endregion

            #region Properties

            public Store Store { get; }

            public ADUser User { get; }

            public DeploymentData DeploymentData { get; }

            public TemplateCollection TemplatesInStore { get; }

            public ApplicationSettings SignSettings { get; }

            public int LicenseLimit { get; }

            public RoamingSignaturesUpdateFlags RoamingFlags { get; }

            #endregion
        }


        /// <summary>
        /// Pairs a user with a work result, so a thread's return value identifies whose deployment
        /// it describes; the handler checks Result for Cancelled.
        /// </summary>
        private class DeployToUserResult
        {
            #region Constructors

            internal DeployToUserResult(ADUser user, TemplatesWorkResult result)
            {
                User = user;
                Result = result;
            }

            #endregion

            #region Properties

            public ADUser User { get; }

            public TemplatesWorkResult Result { get; }

            #endregion
        }


        /// <summary>
        /// Bundles a user's deployment information with the store and settings into one immutable
        /// object so they can be passed as a single argument.
        /// </summary>
        private class WriteSignatureFilesForUserArgs
        {
            #region Constructors

            internal WriteSignatureFilesForUserArgs(UserDeployment.DeploymentInformation deployment, Store store, ApplicationSettings settings)
            {
                Deployment = deployment;
                Store = store;
                Settings = settings;
            }

            #endregion

            #region Properties

            public UserDeployment.DeploymentInformation Deployment { get; }

            public Store Store { get; }

            public ApplicationSettings Settings { get; }

            #endregion
        }

        #endregion

        #region Delegates

        public delegate void CancelProcessingEventHandler(object sender, CancelProcessingEventArgs e);


        public delegate void DeploymentLogWrittenHandler(object sender, DeploymentLogWrittenArgs e);

        #endregion

        #region Events

        /// <summary>
        /// Raised synchronously on the checking thread with a null sender; all subscribers share
        /// one args object, so the Cancel value left after the last subscriber runs is the one
        /// returned.
        /// </summary>
        public static event CancelProcessingEventHandler CancelProcessing;


        internal static void OnCancelProcessing(CancelProcessingEventArgs e)
        {
            // Copying the delegate to a local first means that a subscriber removed on another
            // thread, between the null test and the call, cannot cause a null reference.
            var handler = CancelProcessing;

            handler?.Invoke(null, e);
        }


        /// <summary>
        /// Shorthand for a general check that has no user, no result text and no progress figure.
        /// </summary>
        internal static bool ShouldCancelProcessing()
        {
            return ShouldCancelProcessing(CancelProcessingOperation.General, false);
        }


        internal static bool ShouldCancelProcessing(CancelProcessingOperation operation, bool shouldSupplyPercentComplete)
        {
            return ShouldCancelProcessing(null, operation, null, shouldSupplyPercentComplete);
        }


        /// <summary>
        /// Builds fresh event args for every check, raises CancelProcessing and returns whatever
        /// Cancel holds afterwards; with no subscribers the result is always false.
        /// </summary>
        internal static bool ShouldCancelProcessing(ADUser user, CancelProcessingOperation operation, StringBuilder result, bool shouldSupplyPercentComplete)
        {
            // -1 marks progress as not supplied; it stays -1 when shouldSupplyPercentComplete is
            // false or no tracker exists.
            int percentCompleted = -1;

            if (shouldSupplyPercentComplete && sDeploymentTracker != null)
                percentCompleted = sDeploymentTracker.PercentCompleted;

            // The builder is turned into text here, so subscribers see a snapshot of the result so
            // far; a null builder gives a null Result.
            string resultString = (result != null) ? result.ToString() : null;
            CancelProcessingEventArgs e = new CancelProcessingEventArgs(user, operation, resultString, percentCompleted);

            OnCancelProcessing(e);

            return e.Cancel;
        }


        /// <summary>
        /// Raised only for lines flagged for the log file or the log window; subscribers decide how
        /// to render each line from the booleans in the args.
        /// </summary>
        public static event DeploymentLogWrittenHandler DeploymentLogWritten;


        internal static void OnDeploymentLogWritten(DeploymentLogWrittenArgs e)
        {
            var handler = DeploymentLogWritten;

            handler?.Invoke(null, e);
        }

        #endregion

        #region Variables

        /// <summary>
        /// Holds one log buffer per managed thread id, so concurrent workers never append to each
        /// other's text; the concurrent dictionary makes the add, lookup and remove calls
        /// thread-safe.
        /// </summary>
        private static readonly ConcurrentDictionary<int, StringBuilder> sDeploymentLogs = new ConcurrentDictionary<int, StringBuilder>();

        /// <summary>
        /// When this is null, ShouldCancelProcessing reports -1 as the percentage.
        /// </summary>
        private static ProgressTracker sDeploymentTracker = null;

        #endregion

        #region Properties

        /// <summary>
        /// Yields 0 for a beta release whatever the licence, -1 when the licence is not valid, and
        /// otherwise the licensed count: NumberOfLicenses for the per-licence issue basis and
        /// NumberOfMailboxes for any other basis.
        /// </summary>
        public static int LicensedMailboxes
        {
            get
            {
                // Starts at 0, so a beta release returns 0 without consulting the licence manager.
                int licensedMailboxes = 0;

                if (!ApplicationConstants.EmailSignatureManager.Goldberg.IsBetaRelease)
                {
                    if (ApplicationLicenseManager.ValidLicense)
                    {
                        if (ApplicationLicenseManager.CurrentLicense.IssueBasis == LicenceIssueBasis.PerLicence)
                            licensedMailboxes = ApplicationLicenseManager.CurrentLicense.NumberOfLicenses;
                        else
                            licensedMailboxes = ApplicationLicenseManager.CurrentLicense.NumberOfMailboxes;
                    }
                    else
                    {
                        licensedMailboxes = -1;
                    }
                }

                return licensedMailboxes;
            }
        }


        /// <summary>
        /// Returns the evaluation notice HTML from the embedded resources; EvaluationExclaimerText
        /// returns the plain-text counterpart.
        /// </summary>
        public static string EvaluationExclaimerHtml
        {
            get { return Properties.Resources.EvaluationExclaimerHtml; }
        }


        public static string EvaluationExclaimerText
        {
            get { return Properties.Resources.EvaluationExclaimerText; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs up to four optional transforms on a template's HTML in a fixed order, each feeding
        /// the next: charset rewrite, image size attributes, copying images local, then VML. The
        /// original HTML stays on the result, and the final text is stored with SetUpdated only if
        /// every chosen step completes. A failed image copy is rethrown as
        /// CopyImagesLocalFailedException so the caller can react; any other exception is logged
        /// and swallowed, so SetUpdated is never called.
        /// </summary>
        internal static ProcessHtmlForInstallResult ProcessHtmlForInstall(string templateName, string html, DirectoryInfo folder,
            EmbeddedImageCollection imagesToEmbed, ProcessHtmlForInstallOptions options)
        {
            // The result holds the original HTML from the start, so callers can compare it with
            // the updated text.
            ProcessHtmlForInstallResult returnResult = new ProcessHtmlForInstallResult(templateName, html);

            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("ProcessHtmlForInstall")))
            {
                try
                {
                    string updatedHtml = returnResult.Original;

                    // A null html is only logged here and processing continues; if a later step
                    // throws because of it, the general catch below handles the exception.
                    if (html != null)
                    {
                        ab.WriteLine("Processing HTML ({0:#,##0} characters) for template '{1}':", html.Length, templateName);

                        if (folder != null)
                            ab.WriteLine("  - Path: {0}", folder.FullName);
                    }
                    else
                    {
                        ab.WriteLine("ERROR: The HTML to process is null!");
                    }

                    if (options.HasFlag(ProcessHtmlForInstallOptions.ChangeEncodingToWindows1252))
                    {
                        ab.WriteLine("Converting header content declaration to Windows-1252...");
                        updatedHtml = ConvertCharsetToWindows1252(updatedHtml);
                    }

                    // This step runs before image copying, so the copy engine receives HTML that
                    // already carries the size attributes.
                    if (options.HasFlag(ProcessHtmlForInstallOptions.InsertImageSizeAttributes))
                    {
                        ab.WriteLine("Inserting image size tags...");
                        updatedHtml = InsertImageSizeAttributesEngine.Process(updatedHtml, templateName);
                    }

                    // Copying needs a target folder. If the flag is set but folder is null, the
                    // step is skipped silently and the image references stay as they were.
                    if (options.HasFlag(ProcessHtmlForInstallOptions.CopyImagesLocal) && (folder != null))
                    {
                        ab.WriteLine("Copying images local...");

                        CopyImagesEngine copyImagesEngine = new CopyImagesEngine(updatedHtml, templateName, false, true, false);
                        returnResult.CopyImagesResult = copyImagesEngine.Process(folder, imagesToEmbed);

                        // A single failed image aborts the whole install. The exception carries
                        // the copy result, so the caller can report how many images failed.
                        if (returnResult.CopyImagesResult.HasFailureOccurred)
                        {
                            throw new CopyImagesLocalFailedException(
                                string.Format("Failed to copy {0} image(s) used by the signature", returnResult.CopyImagesResult.FailureCount),
                                returnResult.CopyImagesResult);
                        }

                        updatedHtml = returnResult.CopyImagesResult.Html;
                    }

                    // VML is added only when the copy step copied images into an existing folder,
                    // so this step must stay after the copy step.
                    if (options.HasFlag(ProcessHtmlForInstallOptions.AddVmlCode) && returnResult.HasCopiedImages && (folder != null))
                    {
                        ab.WriteLine("Adding Vector Markup Language (VML) code...");

                        AddVectorMarkupLanguageEngine vmlEngine = new AddVectorMarkupLanguageEngine(updatedHtml, templateName);
                        returnResult.AddVmlResult = vmlEngine.Process(folder.FullName);
                        updatedHtml = returnResult.AddVmlResult.Html;
                    }

                    returnResult.SetUpdated(updatedHtml);
                }
                catch (CopyImagesLocalFailedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    ab.HandleFrameworkException(ex);
                }

                // The character count is logged only when updated text exists.
                if (returnResult.Updated != null)
                    ab.SetMethodResult("HTML updated; {0:#,##0} characters", returnResult.Updated.Length);
            }

            return returnResult;
        }


        /// <summary>
        /// Changes a Unicode charset declared in the content type meta tag of the HTML header to Windows-1252.
        /// </summary>
        /// <param name="html">The HTML.</param>
        /// <returns>The updated HTML.</returns>
        private static string ConvertCharsetToWindows1252(string html)
        {
            // The search ignores case, so "CHARSET=unicode" also matches; only this token is
            // replaced, and a value such as "charset=utf-8" is left as it is.
            const string unicodeCharset = "charset=Unicode";

            string returnHtml = html;

            // The document is parsed only to find the tag. The edit itself is spliced into the
            // original string, so all other markup, spacing and case stay exactly as they were.
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(returnHtml);

            HtmlNode head = document.DocumentNode.SelectSingleNode("/html/head");

            if (head != null)
            {
                // Only direct children of head are examined, and the loop stops after the first
                // meta that declares Content-Type, whether or not that meta was changed.
                foreach (HtmlNode node in head.ChildNodes)
                {
                    if (!string.Equals(node.Name, "meta", StringComparison.OrdinalIgnoreCase))
                        continue;

                    bool isContentType = false;

                    // Attributes are read in source order, so http-equiv must come before content.
                    // If content appears first it is never rewritten, yet the outer loop still
                    // stops at this meta.
                    foreach (HtmlAttribute attribute in node.Attributes)
                    {
                        if (string.Equals(attribute.Name, "http-equiv", StringComparison.OrdinalIgnoreCase)
                            && string.Equals(attribute.Value, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            isContentType = true;
                        }
                        else if (isContentType && string.Equals(attribute.Name, "content", StringComparison.OrdinalIgnoreCase))
                        {
                            if (attribute.Value == null)
                                break;

                            int index = attribute.Value.IndexOf(unicodeCharset, StringComparison.OrdinalIgnoreCase);

                            if (index == -1)
                                break;

                            // Example: "text/html; charset=Unicode" becomes "text/html;
                            // charset=Windows-1252", keeping whatever came before and after the
                            // token.
                            string newValue = attribute.Value.Substring(0, index) + "charset=Windows-1252" + attribute.Value.Substring(index + unicodeCharset.Length);

                            // The original value is found in the raw HTML at its first
                            // case-insensitive occurrence, and the new value replaces the text
                            // there.
                            index = returnHtml.IndexOf(attribute.Value, StringComparison.OrdinalIgnoreCase);
                            returnHtml = returnHtml.Substring(0, index) + newValue + returnHtml.Substring(index + attribute.Value.Length);

                            break;
                        }
                    }

                    if (isContentType)
                        break;
                }
            }

            return returnHtml;
        }


        /// <summary>
        /// Picks the mobile signature from the deployment data, generates it for the user and saves
        /// it to the store under the store lock. ClearMobileSignature wins over any configured
        /// template and saves a blank signature; DoNotChangeMobileSignature or a missing template
        /// collection leaves nothing to save. The result is OK or Error after a save attempt,
        /// Excluded for an excluded user with nothing saved, Error after a failed lookup or data
        /// load, and Skipped otherwise; an exception also gives Error.
        /// </summary>
        private static DeploymentStatusResult GenerateMobileDeviceSignatureForUser(EWSUser ewsUser, Store store, UserDeployment deployment,
            DeploymentData deploymentData,
            TemplateCollection templatesInStore, ApplicationSettings signSettings)
        {
            // Starts as Error, so an exception thrown before any branch assigns a value still
            // reports failure.
            DeploymentStatusResult returnResult = DeploymentStatusResult.Error;
            DeploymentOperation operation = new DeploymentOperation("GenerateMobileDeviceSignatureForUser");

            using (AuditedBlock ab = new AuditedBlock(operation))
            {
                try
                {
                    ADUser user = ewsUser.DirectoryUser;
                    user.GetEmailAddressUsage();
                    UserData userData = null;
                    Signature generatedSignature = null;
                    bool generationError = false;


                    if (deploymentData.ClearMobileSignature)
                    {
                        // Build a blank signature for the user
                        generatedSignature = TemplateHelper.BuildBlankSignature();
                        RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Generating mobile device signature.");
                        RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "Generated blank signature (to clear any existing mobile signature).");
                    }
                    else if (!deploymentData.DoNotChangeMobileSignature && (deploymentData.Templates != null))
                    {
                        // The id in MobileSignature is resolved against the deployment data
                        // templates; a null result is reported below as a signature that was not
                        // found.
                        generatedSignature = deploymentData.Templates.GetById(deploymentData.MobileSignature).AsType<Signature>(false);

                        if (generatedSignature != null)
                        {
                            RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Generating mobile device signature '{0}'.", generatedSignature.Name);
                            // User data is fetched with errors reported to the deployment log; a
                            // failed fetch returns a result whose Data is null, which is the case
                            // tested next.
                            userData = FetchUserData(generatedSignature, user, store, true).Data;

                            if (userData != null)
                            {
                                RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "User data loaded from {0}.", userData.SourceName);

                                // Content is generated with the mobile-specific defaults;
                                // generatedSignature is then replaced by a clone that carries that
                                // content.
                                GeneratedTemplateContent generatedContent = generatedSignature.GenerateContent(templatesInStore, ProcessTemplateOptions.DefaultForMobileDeviceSignatures, user, userData, signSettings);

                                generatedSignature = generatedSignature.CloneWithNewContent(generatedContent);
                            }
                            else
                            {
                                generationError = true;

                                ab.WriteLine("Failed to generate the signature due to a user data load error");
                                RecordInDeploymentLog(LogLineFlags.WriteToAll, "Failed to generate the signature.");
                            }
                        }
                        else
                        {
                            generationError = true;

                            ab.WriteLine("Mobile signature {0} was not found in the templates collection", deploymentData.MobileSignature);
                            RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "ERROR: Failed to generate mobile device #{0}:", deploymentData.MobileSignature);
                            RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "The signature was not found in the deployment data templates collection.");
                        }
                    }


                    // After a failed user data load, generatedSignature still holds the
                    // unprocessed template; the generationError flag stops that template from
                    // being saved.
                    if ((generatedSignature != null) && !generationError)
                    {
                        int savedToDatabase = 0;
                        int failedToDelivered = 0;

                        RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "Saving generated signature to the database.");

                        Store.SavePregeneratedSignatureResult saveSignatureResult;

                        // The store is shared by all worker threads, so saves to it are serialised
                        // on the store object.
                        lock (store)
                        {
                            saveSignatureResult = store.SaveMobileDeviceSignature(user, generatedSignature);
                        }

                        if ((saveSignatureResult != null) && saveSignatureResult.Success)
                        {
                            savedToDatabase++;
                        }
                        else
                        {
                            RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "ERROR: Failed to save the signature to the database.");

                            ab.WriteLine("Failed to commit changes made to the Mobile_Device_Signatures table");
                            failedToDelivered++;
                        }

                        // Only one save is attempted, so exactly one counter becomes 1: a
                        // successful save gives OK and a failed one gives Error.
                        if (failedToDelivered > 0)
                            returnResult = DeploymentStatusResult.Error;
                        else if (savedToDatabase > 0)
                            returnResult = DeploymentStatusResult.OK;
                        else
                            returnResult = DeploymentStatusResult.Skipped;

                        if ((savedToDatabase > 0) && (failedToDelivered == 0))
                            RecordInDeploymentLog(LogLineFlags.WriteToAll, "Signature successfully generated.");
                        else if ((savedToDatabase > 0) && (failedToDelivered > 0))
                            RecordInDeploymentLog(LogLineFlags.WriteToAll, "WARNING: Signature was generated but some errors occurred.");
                        else if ((savedToDatabase == 0) && (failedToDelivered > 0))
                            RecordInDeploymentLog(LogLineFlags.WriteToAll, "ERROR: Errors occurred generating the signature.");
                    }
                    else if (deploymentData.IsExcluded)
                    {
                        // Reached when nothing is to be saved and the data marks the user as
                        // excluded. This test comes before generationError, so an excluded user is
                        // reported as Excluded even after a failed lookup.
                        ab.WriteLine("The user is excluded from deployment so no mobile signature will be generated");

                        returnResult = DeploymentStatusResult.Excluded;
                    }
                    else
                    {
                        // Error follows a failed template lookup or user data load; otherwise the
                        // result is Skipped, because no mobile signature is configured or it is
                        // set not to change.
                        if (generationError)
                            returnResult = DeploymentStatusResult.Error;
                        else
                            returnResult = DeploymentStatusResult.Skipped;

                        if (!generationError)
                            RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "There is no mobile signature to be generated.");

                        ab.WriteLine("There is no signature to be written to the database for this user (generationError = {0})", generationError);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged by the audited block and not rethrown, so the caller
                    // sees Error.
                    ab.HandleFrameworkException(ex);

                    returnResult = DeploymentStatusResult.Error;
                }
                finally
                {
                    ab.SetReturnValue(returnResult);
                }
            }

            return returnResult;
        }


        /// <summary>
        /// Chooses which send-on-behalf settings apply to the user and generates their signatures
        /// into the caller's lists. An entry for the user personally is looked for first; group
        /// entries are consulted only if none was found or when deployment configuration is
        /// combined. Generated and failed templates are added to the caller's lists only after
        /// every chosen entry has been processed, so an exception leaves those lists untouched.
        /// </summary>
        private static TemplatesWorkResult ProcessSendOnBehalfSettings(SendOnBehalfSettingsCollection sendOnBehalfSettings, ADUser user,
            ApplicationSettings signSettings,
            Store store, TemplateCollection templatesInStore, List<TopLevelTemplate> outlookTemplates, List<GenerationFailedTemplate> failedTemplates)
        {
            TemplatesWorkResult returnResult = TemplatesWorkResult.Unknown;
            DeploymentOperation operation = new DeploymentOperation("ProcessSendOnBehalfSettings");

            using (AuditedBlock ab = new AuditedBlock(operation))
            {
                try
                {
                    List<SendOnBehalfSettings> validSendOnBehalfSettingsForUser = new List<SendOnBehalfSettings>();

                    // First search for user-configured settings
                    if (validSendOnBehalfSettingsForUser.Count == 0)
                    {
                        // Only the first entry for this user is taken, even when combining,
                        // because the loop breaks on the first match.
                        foreach (SendOnBehalfSettings e in sendOnBehalfSettings)
                        {
                            if (e.AppliesTo == SendOnBehalfObjectType.User)
                            {
                                if (e.Identifier == user.Identifier)
                                {
                                    ab.WriteLine("Found send-on-behalf settings specified for the user");
                                    validSendOnBehalfSettingsForUser.Add(e);

                                    break;
                                }
                            }
                        }
                    }


                    // With CombineDeploymentConfiguration set, group entries are added on top of a
                    // user entry; without it, group entries serve only as a fallback.
                    if ((validSendOnBehalfSettingsForUser.Count == 0) || signSettings.CombineDeploymentConfiguration)
                    {
                        // First fetch the groups to which the user belongs
                        ADGroupCollection allUsersGroups = GetUserGroups(user, signSettings);

                        if (allUsersGroups == null)
                            throw new NullReferenceException("Failed to load user's group membership");


                        // Loop through the configured send on behalf settings to determine which, if any, to use
                        foreach (SendOnBehalfSettings e in sendOnBehalfSettings)
                        {
                            if (e.AppliesTo == SendOnBehalfObjectType.Group)
                            {
                                bool add = false;

                                // Membership is tested first against the groups loaded by
                                // GetUserGroups; a dynamic distribution list the user is not found
                                // in is then checked by loading it from Active Directory.
                                if (allUsersGroups.FindByIdentifier(e.Identifier) != null)
                                {
                                    ab.WriteLine("Found send-on-behalf settings specified for group '{0}' of which the user is a member",
                                        e.DisplayName);
                                    validSendOnBehalfSettingsForUser.Add(e);
                                    add = true;
                                }
                                else if (e.IsDynamicDistributionList == TripleState.True)
                                {
                                    // Unknown, which also covers a list that does not load as a
                                    // group, is treated as not a member.
                                    TripleState isMemberOfDDL = TripleState.Unknown;

                                    // The supplied group is a dynamic distribution list; determine using LDAP
                                    if (e.LoadFromActiveDirectory() is ADGroup group)
                                    {
                                        isMemberOfDDL = user.IsMemberOfDDL(group);
                                    }

                                    if (isMemberOfDDL == TripleState.True)
                                    {
                                        ab.WriteLine("Found send-on-behalf settings specified for dynamic distribution list '{0}' of which the user is a member",
                                            e.DisplayName);
                                        validSendOnBehalfSettingsForUser.Add(e);
                                        add = true;
                                    }
                                }

                                // Without combining, the first matching group wins and later
                                // entries are ignored; with combining, every matching group is
                                // collected in the order of the settings collection.
                                if (add && !signSettings.CombineDeploymentConfiguration)
                                    break;
                            }
                        }
                    }


                    // The early return still runs the finally block, so Skipped is recorded on the
                    // audited block.
                    if (validSendOnBehalfSettingsForUser.Count == 0)
                    {
                        ab.WriteLine("No send-on-behalf settings found for the user");

                        returnResult = TemplatesWorkResult.Skipped;

                        return returnResult;
                    }

                    List<TopLevelTemplate> returnTemplates = new List<TopLevelTemplate>();
                    List<GenerationFailedTemplate> returnFailedTemplates = new List<GenerationFailedTemplate>();

                    // Process each valid send on behalf settings in turn
                    foreach (SendOnBehalfSettings e in validSendOnBehalfSettingsForUser)
                    {
                        GenerateSendOnBehalfSignaturesForUser(user, e, signSettings, store, templatesInStore, returnTemplates, returnFailedTemplates);
                    }


                    // Build a list of gnerated templates that were actually created
                    outlookTemplates.AddRange(returnTemplates);
                    failedTemplates.AddRange(returnFailedTemplates);

                    // Example: 2 generated and 1 failed gives SuccessWithErrors; 0 generated and 1
                    // failed gives Failed; 0 and 0 gives Success.
                    if (returnTemplates.Count > 0)
                    {
                        if (returnFailedTemplates.Count == 0)
                            returnResult = TemplatesWorkResult.Success;
                        else
                            returnResult = TemplatesWorkResult.SuccessWithErrors;
                    }
                    else if (returnFailedTemplates.Count > 0)
                        returnResult = TemplatesWorkResult.Failed;
                    else
                        returnResult = TemplatesWorkResult.Success;
                }
                catch (Exception ex)
                {
                    ab.HandleFrameworkException(ex);

                    // The exception is logged and mapped to ExceptionThrown rather than rethrown,
                    // so the caller continues with its other work.
                    RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Failed to generate send-on-behalf signatures.");

                    returnResult = TemplatesWorkResult.ExceptionThrown;
                }
                finally
                {
                    ab.SetReturnValue(returnResult.ToEnglishName());
                }
            }

            return returnResult;
        }


        /// <summary>
        /// Resolves which deployment data applies to a user, in priority order: a deployment
        /// exclusion containing the user, then the user's own record, then group records. An
        /// exclusion yields data that removes installed signatures and skips every later lookup,
        /// even with combined configuration. Group records are consulted when the user has no
        /// record or when combining; the first matching group supplies the data, and with combining
        /// each later match is merged into it. Returns null when nothing applies.
        /// </summary>
        private static DeploymentData DetermineDeploymentData(ADUser directoryUser, ApplicationSettings signSettings,
            Store store, TemplateCollection templatesInStore)
        {
            DeploymentData returnDeploymentData = null;

            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("DetermineDeploymentData")))
            {
                // Check to see if the user is excluded from all deployment
                DeploymentExclusionCollection exclusions = store.LoadExclusions();

                // Each exclusion's users are loaded from Active Directory and compared with the
                // user by distinguished name, using an exact, case-sensitive comparison.
                foreach (DeploymentExclusion e in exclusions)
                {
                    // Load users from the exclusion; exclusions always include sub-groups
                    ADUserCollection users = e.LoadExcludedUsersFromActiveDirectory(signSettings.IncludeNestedGroups);
                    if (users != null)
                    {
                        foreach (ADUser u in users)
                        {
                            if (string.Equals(directoryUser.DistinguishedName, u.DistinguishedName))
                            {
                                returnDeploymentData = DeploymentData.BuildRemoveInstalledSignatures(e);
                                break;
                            }
                        }
                    }
                }

                if (returnDeploymentData == null)
                {
                    User user = store.LoadUser(directoryUser);

                    if (user != null)
                    {
                        // The user's own record provides the starting data; when combining, group
                        // data is merged into it below.
                        returnDeploymentData = user.GetDeploymentData(templatesInStore);
                    }

                    if ((returnDeploymentData == null) || signSettings.CombineDeploymentConfiguration)
                    {
                        if (returnDeploymentData == null)
                            ab.WriteLine("The user does not have a deployment record; searching for group membership...");
                        else
                            ab.WriteLine("Determining combined deployment data based on group membership...");

                        // The user was not found, or combined deployment is supported

                        // First fetch the groups to which the user belongs
                        ADGroupCollection allUsersGroups = GetUserGroups(directoryUser, signSettings);

                        if (allUsersGroups == null)
                            throw new NullReferenceException("Failed to load user's group membership");

                        // Load the rule based groups
                        RuleBasedGroupCollection allRuleBasedGroups = store.LoadRuleBasedGroups();

                        // Load all user groups
                        UserGroupCollection allGroups = store.LoadUserGroups(allRuleBasedGroups);

                        if (allGroups == null)
                            throw new NullReferenceException("Failed to load user groups from the store");

                        // Parsed once before the loop, because every dynamic and rule-based group
                        // lookup in the loop needs it.
                        ADSearchConfiguration searchConfiguration = ADSearchConfiguration.Deserialise(signSettings.ADSearchConfiguration);

                        // Loop through the groups searching for a matching record
                        foreach (UserGroup e in allGroups)
                        {
                            UserGroup match = null;

                            ab.WriteLine("Examining deployment record for group '{0}'", e.DistinguishedName);

                            // First try and find a match within the listing of groups to which the user actually belongs
                            Guid groupIdentifier = e.Id.ConvertIdToGuid();
                            // The store id is converted to a GUID and tested against the groups
                            // already loaded for the user, so ordinary groups need no further
                            // directory lookup.
                            ADGroup group = allUsersGroups.FindByIdentifier(groupIdentifier);

                            if (group != null)
                            {
                                match = e;
                            }
                            else
                            {
                                // A group the user is not found in can still match: a dynamic
                                // distribution list through the DDL membership test, and a
                                // rule-based group only if it loads as a query-based group whose
                                // membership test returns True.
                                if (e.IsDynamicDistributionList)
                                {
                                    // Try a search on the group to see if it is a dynamic distribution list, and if so test for DDL membership
                                    group = e.LoadFromActiveDirectory(searchConfiguration);

                                    if (group != null)
                                    {
                                        if (directoryUser.IsMemberOfDDL(group) == TripleState.True)
                                        {
                                            match = e;
                                        }
                                    }
                                }
                                else if (e.IsRuleBased)
                                {
                                    group = e.LoadFromActiveDirectory(searchConfiguration);

                                    if (group != null)
                                    {
                                        if (group is QueryBasedGroup qbg)
                                        {
                                            if (directoryUser.IsMemberOfQBG(qbg) == TripleState.True)
                                            {
                                                match = e;
                                            }
                                        }
                                    }
                                }
                            }

                            if (match != null)
                            {
                                // The first match establishes the data; without combining, the
                                // search ends here.
                                if (returnDeploymentData == null)
                                {
                                    returnDeploymentData = match.GetDeploymentData(templatesInStore);

                                    if (!signSettings.CombineDeploymentConfiguration)
                                        break;
                                }
                                else
                                {
                                    // With combining, the data of each later matching group,
                                    // including matches after a user record, is merged into the
                                    // existing data through Combine.
                                    if (signSettings.CombineDeploymentConfiguration)
                                    {
                                        // Combine the existing data with the currently matched group
                                        DeploymentData dd2 = match.GetDeploymentData(templatesInStore);
                                        returnDeploymentData.Combine(dd2);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return returnDeploymentData;
        }


        /// <summary>
        /// This method is started on a number of worker threads to deploy signatures to users in turn (from a queue).
        /// If an error occurs the thread fails but other threads will continue (it does not stop and cancel deployment on other threads).
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="obj">The object.</param>
        /// <returns>object.</returns>
        private static object DeployAndGenerateUserSignaturesHandler(ThreadManager manager, object obj)
        {
            // Arguments of any other type produce a bare TemplatesWorkResult.Failed rather than a
            // DeployToUserResult, so code that collects thread results must accept both types.
            if (obj is UserDeploymentAndGenerationArgs args)
            {
                // Deploys to the single user carried by the args, using the store, templates and
                // settings shared with the other workers.
                DeployToUserResult result = DeployAndGenerateUserSignatures(args.User, args.Store,
                    args.DeploymentData, args.TemplatesInStore, args.SignSettings, true, args.LicenseLimit, args.RoamingFlags);

                // A cancelled result is passed on to the thread manager through Cancel, so a
                // cancellation seen on one worker reaches the manager rather than ending with this
                // user.
                if ((result != null) && (result.Result == TemplatesWorkResult.Cancelled))
                    manager.Cancel();

                return result;
            }
            else
            {
                return TemplatesWorkResult.Failed;
            }
        }

        
        /// <summary>
        /// For a licensed user, logs where the deployment data came from and generates every
        /// signature and stationery in the data, plus any send-on-behalf signatures, into shared
        /// lists. It writes all of them to the mailbox with one WriteSignatureSettingsToMailbox
        /// call and then runs CompleteDeployment. For an unlicensed user it writes the settings
        /// with the install argument false and no templates. It returns install flags that are
        /// adjusted afterwards to reflect the mailbox write; an exception adds ExceptionThrown
        /// instead of propagating.
        /// </summary>
        private static List<TemplateInstallResultFlags> DeploySignaturesToUser(EWSUser ewsUser, Store store, UserDeployment deployment,
            DeploymentData deploymentData, TemplateCollection templatesInStore, ApplicationSettings signSettings, bool isLicensed,
            RoamingSignaturesUpdateFlags roamingFlags)
        {
            Guard.NotNull(nameof(ewsUser), ewsUser);
            Guard.NotNull(nameof(store), store);

            List<TemplateInstallResultFlags> returnResults = new List<TemplateInstallResultFlags>();
            
            DeploymentOperation operation = new DeploymentOperation("DeploySignaturesToUser");

            using (AuditedBlock ab = new AuditedBlock(operation))
            {
                ADUser user = ewsUser.DirectoryUser;

                try
                {
                    // isLicensed chooses between a full deployment and a write that installs
                    // nothing.
                    if (isLicensed)
                    {
                        // First enumerate access so that messages will be logged out
                        ewsUser.ReportUserMailboxConfiguration(ab);

                        if (signSettings.DirectDatabaseMode)
                        {
                            RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "Note: The signature settings for the user are being written direct to the database.");
                        }

                        if (deploymentData.Source == DeploymentDataSource.User)
                        {
                            ab.WriteLine("Using the deployment data specified for the user");
                            RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Using the deployment data specified for the user.");
                        }
                        else if (deploymentData.Source == DeploymentDataSource.Group)
                        {
                            if (deploymentData.SourceRuleBased)
                            {
                                ab.WriteLine("Using the deployment data specified for rule-based group '{0}'", deploymentData.SourceName);
                                RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Using the deployment data specified for rule '{0}'.", deploymentData.SourceName);
                            }
                            else
                            {
                                ab.WriteLine("Using the deployment data specified for group '{0}'", deploymentData.SourceName);
                                RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Using the deployment data specified for user group '{0}'.", deploymentData.SourceName);
                            }
                        }
                        else if (deploymentData.Source == DeploymentDataSource.Excluded)
                        {
                            ab.WriteLine("The user has been excluded from receiving signatures");

                            // An exclusion whose source id equals the user's own converted id
                            // excludes the user personally, not through a group or rule.
                            string groupId = user.Identifier.ConvertGuidToId();

                            if (deploymentData.SourceId == groupId)
                            {
                                RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "The user has been excluded from receiving signatures.");
                            }
                            else if (deploymentData.SourceRuleBased)
                            {
                                RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "The user has been excluded from receiving signatures by rule '{0}'.", deploymentData.SourceName);
                            }
                            else
                            {
                                RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "The user has been excluded from receiving signatures by membership of group '{0}'.", deploymentData.SourceName);
                            }

                            RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "All deployed and generated signatures will be removed.");
                        }

                        if (deploymentData.HasCombinedDeployments)
                        {
                            ab.WriteLine("The deployment data includes Outlook signatures combined from the following groups:");
                            RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Outlook signatures are also included from the following groups:");

                            foreach (string groupName in deploymentData.CombinedDeployments)
                            {
                                ab.WriteLine("  => {0}", groupName);
                                RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "- {0}", groupName);
                            }
                        }

                        /*
                         * Save the signatures to Outlook/EWS
                         * ----------------------------------
                         */
                        List<TopLevelTemplate> outlookTemplates = new List<TopLevelTemplate>();
                        List<GenerationFailedTemplate> failedTemplates = new List<GenerationFailedTemplate>();
                        // These record the outcome of the single mailbox write below; each branch
                        // of that test sets one of them.
                        bool success = false;
                        bool failure = false;

                        // An excluded user generates nothing here, so the mailbox write below
                        // receives empty template lists.
                        if (!deploymentData.IsExcluded)
                        {
                            // Generate signatures/stationery and save them to Outlook/OWA/NNTP

                            foreach (Template e in deploymentData.Templates)
                            {
                                // Templates other than Signature and Stationery are skipped and
                                // add no result flag.
                                if (e is Signature signature)
                                {
                                    // Each signature or stationery adds one flag to returnResults,
                                    // so there is one result per template in the data.
                                    TemplateInstallResultFlags flag = DeploySignatureToUser(ewsUser, signature, store, templatesInStore,
                                        deploymentData, signSettings,
                                        outlookTemplates, failedTemplates);

                                    returnResults.Add(flag);
                                }
                                else if (e is Stationery stationery)
                                {
                                    TemplateInstallResultFlags flag = DeployStationeryToUser(ewsUser, stationery, store, templatesInStore, signSettings,
                                        outlookTemplates, failedTemplates);

                                    returnResults.Add(flag);
                                }
                            }

                            // Now generate any send-on-behalf signatures and save them to Outlook/EWS
                            if (!string.IsNullOrWhiteSpace(signSettings.SendOnBehalf))
                            {
                                ab.WriteLine("Deserialising send-on-behalf settings...");
                                SendOnBehalfSettingsCollection sendOnBehalfSettings = SendOnBehalfSettingsCollection.Deserialise(signSettings.SendOnBehalf);

                                if (sendOnBehalfSettings != null)
                                {
                                    List<TopLevelTemplate> tempTemplates = new List<TopLevelTemplate>();
                                    List<GenerationFailedTemplate> tempFailedTemplates = new List<GenerationFailedTemplate>();

                                    TemplatesWorkResult workResult = ProcessSendOnBehalfSettings(sendOnBehalfSettings, user, signSettings, store, templatesInStore,
                                        tempTemplates, tempFailedTemplates);

                                    // Send-on-behalf results become one flag per generated or
                                    // failed template, so they are counted alongside the ordinary
                                    // templates.
                                    foreach (var template in tempTemplates)
                                    {
                                        outlookTemplates.Add(template);
                                        returnResults.Add(TemplateInstallResultFlags.InstalledToOutlook);
                                    }

                                    foreach (var template in tempFailedTemplates)
                                    {
                                        failedTemplates.Add(template);
                                        returnResults.Add(TemplateInstallResultFlags.OutlookInstallFailed);
                                    }

                                    // A Failed or ExceptionThrown result adds one more failure
                                    // flag, so an error that produced no failed templates still
                                    // shows in the results.
                                    if (workResult == TemplatesWorkResult.Failed || workResult == TemplatesWorkResult.ExceptionThrown)
                                    {
                                        returnResults.Add(TemplateInstallResultFlags.OutlookInstallFailed);
                                    }
                                    else if (workResult == TemplatesWorkResult.SuccessWithErrors)
                                    {
                                        if (tempFailedTemplates.Count == 0)
                                            returnResults.Add(TemplateInstallResultFlags.OutlookInstallFailed);
                                    }
                                }
                                else
                                {
                                    ab.WriteLine("WARNING: Failed to deserialise send-on-behalf settings");
                                }
                            }
                        }

                        // Actually write the signatures to EWS
                        var installResult = ewsUser.WriteSignatureSettingsToMailbox(deployment, deploymentData, true, signSettings,
                            templatesInStore, outlookTemplates, failedTemplates);

                        // Only Success counts as success; any other EWS result marks the whole
                        // write as failed.
                        if (!(installResult == EWSOperationResult.Success))
                        {
                            failure = true;
                        }
                        else
                        {
                            success = true;
                        }

                        // Example: results [InstalledToOutlook, OutlookInstallFailed] after a
                        // failed write become [OutlookInstallFailed, OutlookInstallFailed] with
                        // matching equal to 1, so no template is reported as installed when the
                        // mailbox was not updated.
                        if (!success)
                        {
                            // Writing the signature settings to EWS failed; results that report an install to Outlook
                            // are changed to report a failed install
                            if (returnResults.Count > 0)
                            {
                                int matching = 0;

                                for (int i = 0; i < returnResults.Count; i++)
                                {
                                    TemplateInstallResultFlags flag = returnResults[i];

                                    if (flag.HasFlag(TemplateInstallResultFlags.InstalledToOutlook))
                                    {
                                        flag &= ~TemplateInstallResultFlags.InstalledToOutlook;

                                        if (failure)
                                            flag |= TemplateInstallResultFlags.OutlookInstallFailed;

                                        returnResults[i] = flag;
                                        matching++;
                                    }
                                }

                                if (matching > 0)
                                {
                                    ab.WriteLine("WARNING: Writing signatures to the mailbox failed; {0} install result(s) have been updated", matching);
                                }
                            }
                            else
                            {
                                // With no per-template results, a single failure flag is added so
                                // the caller still sees the failed write.
                                returnResults.Add(TemplateInstallResultFlags.OutlookInstallFailed);
                            }
                        }
                        else if (deploymentData.IsExcluded)
                        {
                            // A successful write for an excluded user reports InstallNotRequired,
                            // since nothing was installed.
                            returnResults.Add(TemplateInstallResultFlags.InstallNotRequired);
                        }

                        // Runs whether or not the write succeeded, so OWA clearing and roaming
                        // clean-up are attempted even after a failed write.
                        CompleteDeployment(ewsUser, deploymentData, signSettings, roamingFlags);
                    }
                    else
                    {
                        RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "Unable to deploy signatures.");
                        RecordInDeploymentLog(LogLineFlags.WriteToAll, "License limit reached or exceeded.");

                        // The license limit has been reached; write the settings so that no signatures are installed
                        var installResult = ewsUser.WriteSignatureSettingsToMailbox(deployment, deploymentData, false, signSettings, templatesInStore, null, null);

                        // A successful unlicensed write is still reported as InstalledToOutlook.
                        if (installResult == EWSOperationResult.Success)
                        {
                            returnResults.Add(TemplateInstallResultFlags.InstalledToOutlook);
                        }
                        else
                        {
                            returnResults.Add(TemplateInstallResultFlags.OutlookInstallFailed);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // user was read before the try block, so it is available here for the error
                    // message.
                    ab.WriteLine("Error occurred deploying signatures to '{0}' ({1})", user.DisplayOrCommonName, user.DistinguishedName);
                    ApplicationLog.WriteFrameworkException(ex, operation);

                    RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "An error occurred deploying signatures:");
                    RecordInDeploymentLog(LogLineFlags.WriteToAll, ex.Message);

                    returnResults.Add(TemplateInstallResultFlags.ExceptionThrown);
                }
                finally
                {
                    // Every returned flag is logged in the finally block, including after an
                    // exception.
                    if (returnResults == null || returnResults.Count == 0)
                    {
                        ab.WriteLine("NOTE: No install results to return");
                    }
                    else
                    {
                        ab.WriteLine("Returning the following install results:");

                        foreach (TemplateInstallResultFlags e in returnResults)
                        {
                            ab.WriteLine("  {0}", e.ToEnglishName());
                        }
                    }
                }
            }

            return returnResults;
        }


        /// <summary>
        /// Deploys the stationery.
        /// </summary>
        /// <param name="ewsUser">The EWS user.</param>
        /// <param name="stationery">The stationery.</param>
        /// <param name="store">The store.</param>
        /// <param name="templatesInStore">The templates in store.</param>
        /// <param name="signSettings">The sign settings.</param>
        /// <returns></returns>
        private static TemplateInstallResultFlags DeployStationeryToUser(EWSUser ewsUser, Stationery stationery, Store store,
            TemplateCollection templatesInStore, ApplicationSettings signSettings,
            List<TopLevelTemplate> outlookTemplates, List<GenerationFailedTemplate> failedTemplates)
        {
            TemplateInstallResultFlags returnResult = TemplateInstallResultFlags.Unknown;

            DeploymentOperation operation = new DeploymentOperation("DeployStationeryToUser");

            using (AuditedBlock ab = new AuditedBlock(operation))
            {
                try
                {
                    // Generation only queues content; nothing reaches the mailbox until
                    // DeploySignaturesToUser makes its single write.
                    ab.WriteLine("Building content for stationery '{0}'...", stationery.Name);

                    // The whole generation runs under the store lock, which FetchUserData takes
                    // again; C# locks are re-entrant on the same thread, so the nested lock does
                    // not block.
                    lock (store)
                    {
                        ADUser user = ewsUser.DirectoryUser;
                        FetchUserDataResult fetchUserDataResult = FetchUserData(stationery, user, store, false);

                        if (fetchUserDataResult.Data != null)
                        {
                            GeneratedTemplateContent generatedContent = stationery.GenerateContent(templatesInStore,
                                ProcessTemplateOptions.PreserveOriginalHtmlHeader, user,
                                fetchUserDataResult.Data, signSettings);

                            // The generated clone is only queued in outlookTemplates.
                            // InstalledToOutlook here means the stationery is ready for the later
                            // write, and DeploySignaturesToUser changes the flag if that write
                            // fails.
                            Stationery generatedStationery = stationery.CloneWithNewContent(generatedContent);

                            outlookTemplates.Add(generatedStationery);
                            returnResult = TemplateInstallResultFlags.InstalledToOutlook;
                        }
                        else
                        {
                            // The failed entry is built from the fetch result, so the reason for
                            // the data load failure travels with it.
                            GenerationFailedTemplate failed = GenerationFailedTemplate.Build(stationery, fetchUserDataResult);
                            failedTemplates.Add(failed);

                            returnResult = TemplateInstallResultFlags.OutlookInstallFailed;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ab.HandleFrameworkException(ex);

                    returnResult = TemplateInstallResultFlags.ExceptionThrown;
                }
                finally
                {
                    string resultString = returnResult.ToEnglishName();

                    // Logged in finally, so the outcome appears even when an exception set
                    // ExceptionThrown.
                    ab.WriteLine("Result of deploying stationery '" + stationery.Name + "': " + resultString);
                }
            }

            return returnResult;
        }


        /// <summary>
        /// Applies mailbox-side changes after the main write, for users whose data came from a user
        /// or group record and whose mailbox is accessible. It clears the OWA default signature
        /// when the data asks for that, and removes roaming signature settings and definitions
        /// according to roamingFlags. Errors are logged and swallowed, so they never change the
        /// caller's results.
        /// </summary>
        private static void CompleteDeployment(EWSUser ewsUser, DeploymentData deploymentData,
            ApplicationSettings signSettings,
            RoamingSignaturesUpdateFlags roamingFlags)
        {
            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("CompleteDeployment")))
            {
                try
                {
                    /*
                     * If the deployment package specified an OWA/OWA-mobile/Web Mail default signature, install it
                     * --------------------------------------------------------------------------------------------
                     */
                    ab.WriteLine("Processing installed OWA templates...");

                    // Excluded data, and users without mailbox access, skip all of this.
                    if (((deploymentData.Source == DeploymentDataSource.User) || (deploymentData.Source == DeploymentDataSource.Group))
                        && !ewsUser.NoMailboxAccess)
                    {
                        if (deploymentData.ClearOWADefaultSignature)
                        {
                            OWADeploymentMethod method = ewsUser.DetermineOWADeploymentMethod();

                            // Clearing works by installing a blank signature as the default, and
                            // happens only when the detected deployment method supports OWA
                            // installs; a shared mailbox or an unsupported method is logged
                            // instead.
                            if (method.IsOWAInstallSupported())
                            {
                                RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "OWA signature is set to <None>.");
                                Signature blankSignature = TemplateHelper.BuildBlankSignature();
                                ewsUser.InstallSignatureToOWA(blankSignature, TemplateInstallFlags.InstallAsDefault, signSettings,
                                    deploymentData, null, true, true);
                            }
                            else if (method == OWADeploymentMethod.NotSupportedSharedMailbox)
                            {
                                ab.WriteLine("Unable to clear the OWA signature; the user has a shared mailbox");
                                RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "WARNING: Unable to clear the OWA signature because the user has a shared mailbox.");
                            }
                            else
                            {
                                ab.WriteLine("Unable to clear OWA signature from OWA; OWA deployment is not available");
                                RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "ERROR: Unable to clear OWA signature because OWA deployment is not available.");
                            }
                        }
                        else if (deploymentData.DoNotChangeOWADefaultSignature)
                        {
                            RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "OWA signature is set to <Do Not Change>.");
                        }

                        // RemoveNone skips roaming clean-up; DoNotChangeOWADefaultSignature also
                        // blocks it, which leaves the OWA signature untouched.
                        if (roamingFlags != RoamingSignaturesUpdateFlags.RemoveNone)
                        {
                            if (!deploymentData.DoNotChangeOWADefaultSignature)
                            {
                                string flagsString = roamingFlags.Serialise();
                                ab.WriteLine("Removing roaming signature settings and definitions: " + flagsString);

                                foreach (EWSServer e in ewsUser.GetServers(true))
                                {
                                    // Only Exchange Online (Office 365) servers are used, and the loop stops at the
                                    // first one that provides both a service and a mailbox.
                                    if (e.SourceType == EWSSettingsType.Office365)
                                    {
                                        Independentsoft.Exchange.Service service = null;
                                        Mailbox mailbox = null;

                                        e.GetServiceAndMailbox(true, out service, out mailbox);

                                        if ((service != null) && (mailbox != null))
                                        {
                                            // Each flag bit becomes the boolean for its own call:
                                            // RemoveSettings for the settings call and
                                            // RemoveDefinitions for the definitions call. A value
                                            // with only RemoveSettings passes true, then false.
                                            mailbox.RemoveRoamingSignatureSettings(service, roamingFlags.HasFlag(RoamingSignaturesUpdateFlags.RemoveSettings));
                                            mailbox.RemoveRoamingSignatureDefinitions(service, roamingFlags.HasFlag(RoamingSignaturesUpdateFlags.RemoveDefinitions));

                                            break; // Only one service and mailbox can be utilised
                                        }
                                    }
                                }
                            }
                            else
                            {
                                ab.WriteLine("Deployment is configured to not change the OWA signature; roaming signature settings and definitions will not be deleted");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ab.HandleFrameworkException(ex);
                }
            }
        }


        /// <summary>
        /// Prepares Active Directory caching, header parsing and the image size cache at the start of deployment
        /// </summary>
        private static void InitialiseForDeployment(AuditedBlock auditedBlock)
        {
            // Caching follows the service setting for each cycle. It is switched off explicitly
            // when disabled, so a cache enabled for an earlier cycle does not stay active.
            bool cachingEnabled = ServiceSettings.GetEnableActiveDirectoryCaching();

            if (cachingEnabled)
            {
                ActiveDirectoryUtilities.EnableCaching();
            }
            else
            {
                ActiveDirectoryUtilities.DisableCaching();

                auditedBlock?.WriteLine("NOTE: Active Directory caching has been not been enabled [for this deployment/generation cycle]");
            }

            ActiveDirectoryUtilities.InitialiseKnownDomainNames();
            // Pairs with CleanUpAfterDeployment, which turns off the directory and image size
            // caches at the end of the cycle.
            Utilities.ToggleAllowUnsafeHeaderParsing(true, auditedBlock.ConvertedOperation);
            ImageSizeCache.Instance.Enable();
        }


        /// <summary>
        /// Disables the caches at the end of deployment
        /// </summary>
        private static void CleanUpAfterDeployment()
        {
            ActiveDirectoryUtilities.DisableCaching();
            ImageSizeCache.Instance.Disable();
        }


        /// <summary>
        /// Initialises the deployment log.
        /// </summary>
        private static void InitialiseDeploymentLog()
        {
            // Must be called on each worker thread before any recording; without an entry for the
            // thread, log lines bound for the database are silently dropped.
            int threadId = Thread.CurrentThread.ManagedThreadId;
            StringBuilder sb = new StringBuilder();

            // Assigning by index replaces any buffer left under a reused thread id, so each job
            // starts with an empty log.
            sDeploymentLogs[threadId] = sb;
        }


        /// <summary>
        /// Gets the deployment log.
        /// </summary>
        /// <returns>System.String.</returns>
        private static string GetDeploymentLog()
        {
            // Returns the calling thread's text, so it must run on the same thread that recorded
            // the lines; null means the thread has no buffer.
            int threadId = Thread.CurrentThread.ManagedThreadId;

            if (sDeploymentLogs.TryGetValue(threadId, out StringBuilder log))
            {
                if (log != null)
                    return log.ToString();
            }

            return null;
        }


        /// <summary>
        /// Records a line of text in the deployment log.
        /// </summary>
        /// <param name="formattedLine">The formatted line.</param>
        /// <param name="newSection">if set to <c>true</c> [new section].</param>
        private static void RecordInDeploymentLog(string formattedLine, bool newSection)
        {
            // Lines are appended only for threads with an initialised buffer; for any other thread
            // the call does nothing.
            int threadId = Thread.CurrentThread.ManagedThreadId;

            if (sDeploymentLogs.TryGetValue(threadId, out StringBuilder log))
            {
                if (log != null)
                {
                    // newSection is passed to AppendLineIfNotEmpty before the line itself is
                    // appended with a line break.
                    log.AppendLineIfNotEmpty(newSection).AppendLine(formattedLine);
                }
            }
        }


        /// <summary>
        /// Releases the deployment log.
        /// </summary>
        private static bool ReleaseDeploymentLog()
        {
            // Removes the calling thread's buffer so the dictionary does not keep logs for
            // finished jobs; returns false if the thread had none.
            int threadId = Thread.CurrentThread.ManagedThreadId;

            return sDeploymentLogs.TryRemove(threadId, out StringBuilder log);
        }


        /// <summary>
        /// Gets the user groups.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="signSettings">The sign settings.</param>
        /// <returns>The groups of which the user is a member.</returns>
        private static ADGroupCollection GetUserGroups(ADUser user, ApplicationSettings signSettings)
        {
            ADGroupCollection groups = null;

            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("GetUserGroups")))
            {
                bool includeNestedGroups = signSettings.IncludeNestedGroups;
                // The search configuration is stored serialised in the settings and is parsed
                // again on each call.
                ADSearchConfiguration searchConfiguration = ADSearchConfiguration.Deserialise(signSettings.ADSearchConfiguration);

                groups = user.GetGroups(searchConfiguration, includeNestedGroups, true);
                // A null collection is turned into an exception, so callers never continue with
                // unknown membership.
                if (groups == null)
                    throw new NullReferenceException("Failed to load the groups of which the user is a member");

                // Group names are listed only in verbose mode, and not when raw data logging is
                // on.
                if (ApplicationLog.VerboseLogging && !ApplicationLog.RawDataLogging)
                {
                    ab.WriteLine("Found {0} group(s) of which the user is a member:", groups.Count);

                    foreach (ADGroup e in groups)
                    {
                        ab.WriteLine("  {0} ({1})", e.DisplayOrCommonName, e.DistinguishedName);
                    }
                }

                // The group count is recorded as the method result on the audited block.
                ab.SetMethodResult("Returning {0} group(s)", groups.Count);
            }

            return groups;
        }


        /// <summary>
        /// Writes to the given file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="contents">The contents.</param>
        /// <param name="writeAsUnicode">if set to <c>true</c> [write as unicode].</param>
        /// <param name="makeReadOnly">if set to <c>true</c> [make read only].</param>
        /// <param name="recordContentsToLog">if set to <c>true</c> [record contents to log].</param>
        internal static void WriteToFile(string filename, string contents, bool writeAsUnicode, bool makeReadOnly, bool recordContentsToLog)
        {
            using (AuditedBlock ab = new AuditedBlock(new DeploymentOperation("WriteToFile")))
            {
                // Null is written as an empty file, and empty content is never written as Unicode,
                // because the Unicode writer would put a byte order mark into an otherwise empty
                // file.
                if (contents == null)
                {
                    contents = string.Empty;
                    writeAsUnicode = false;
                }
                else if (contents.Length == 0)
                {
                    writeAsUnicode = false;
                }

                Encoding enc = null;

                // Encoding.Unicode is UTF-16 little-endian; any other case uses the Windows-1252
                // code page.
                if (writeAsUnicode)
                    enc = Encoding.Unicode;
                else
                    enc = Encoding.GetEncoding(1252);

                // The full contents are dumped only when raw data logging is on, the caller asked
                // for it and there is something to dump.
                if (ApplicationLog.RawDataLogging && recordContentsToLog && (contents.Length > 0))
                {
                    ab.WriteLine("Writing file '{0}' ({1:#,##0} characters, encoding is {2}):", filename, contents.Length, enc.EncodingName);

                    ApplicationLog.WriteLine(ReportLogLevel.Verbose, false, contents);
                }
                else
                {
                    ab.WriteLine("Writing file '{0}' ({1:#,##0} characters characters, encoding is {2})...", filename, contents.Length, enc.EncodingName);
                }

                try
                {
                    // Attributes are reset first, so a file made read-only by an earlier call with
                    // makeReadOnly can be overwritten; a failure here is only logged, because the
                    // writes below may still succeed.
                    FileUtilities.SetFileNormal(filename, true, ab.ConvertedOperation);
                }
                catch (Exception ex)
                {
                    if (ApplicationLog.RawDataLogging)
                    {
                        ab.WriteLine("An error occurred setting the file to normal attributes:");
                        ApplicationLog.WriteFrameworkException(ex, ab.Operation);
                    }
                    else
                    {
                        ab.WriteLine("An error occurred setting the file to normal attributes: {0}", ex.Message);
                    }
                }


                bool success = false;

                if (!success)
                {
                    try
                    {
                        // First attempt: overwrite the file in place with the chosen encoding.
                        using (StreamWriter writer = new StreamWriter(filename, false, enc))
                        {
                            writer.Write(contents);
                        }

                        ab.WriteLine("The file contents were successfully written (overwrite)");
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        if (ApplicationLog.RawDataLogging)
                        {
                            ab.WriteLine("An error occurred overwriting the file:");
                            ApplicationLog.WriteFrameworkException(ex, ab.Operation);
                        }
                        else
                        {
                            ab.WriteLine("An error occurred overwriting the file: {0}", ex.Message);
                        }
                    }
                }

                if (!success)
                {
                    try
                    {
                        // Second attempt: delete and recreate. If the file survives the delete, an
                        // IOException is thrown inside this try and logged like any other failure.
                        FileUtilities.DeleteFile(filename, true, ab.ConvertedOperation);

                        if (File.Exists(filename))
                            throw new IOException("Failed to delete file '" + filename + "' prior to writing");

                        using (StreamWriter writer = new StreamWriter(filename, false, enc))
                        {
                            writer.Write(contents);
                        }

                        ab.WriteLine("The file contents were successfully written (delete and create)");
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        if (ApplicationLog.RawDataLogging)
                        {
                            ab.WriteLine("An error occurred deleting and creating the file:");
                            ApplicationLog.WriteFrameworkException(ex, ab.Operation);
                        }
                        else
                        {
                            ab.WriteLine("An error occurred deleting and creating the file: {0}", ex.Message);
                        }
                    }
                }

                // Both attempts failed; the current attributes are logged to help explain why, and
                // then the exception goes to the caller.
                if (!success)
                {
                    if (File.Exists(filename))
                    {
                        FileAttributes currentAttributes = File.GetAttributes(filename);
                        ab.WriteLine("Writing file '{0}' has failed; the current attributes are: {1}", filename, currentAttributes);
                    }
                    else
                    {
                        ab.WriteLine("Writing file '{0}' has failed; there is no existing file", filename);
                    }

                    throw new IOException("Failed to write file '" + filename + "'");
                }

                // Read-only is applied only after a successful write, and the next call clears it
                // again at the start.
                if (makeReadOnly)
                    FileUtilities.SetFileReadOnly(filename);
            }
        }


        internal static Size GetImageSize(string path)
        {
            // Size.Empty is 0x0 and doubles as the not-determined value, so callers cannot tell a
            // failure from an image of zero size.
            Size size = Size.Empty;

            DeploymentOperation operation = new DeploymentOperation("GetImageSize");

            using (AuditedBlock ab = new AuditedBlock(operation, true))
            {
                try
                {
                    ab.WriteLine("Determining the size of image '{0}...", path);

                    // A relative path makes the Uri constructor throw; that exception is logged
                    // and Size.Empty is returned.
                    Uri uri = new Uri(path);

                    // Only UNC file paths and absolute non-file addresses are handled. A local
                    // drive path is a file URI but not UNC, so it matches neither branch and the
                    // size stays empty.
                    if (uri.IsUnc && uri.IsFile)
                    {
                        using (Bitmap bitmap = new Bitmap(uri.LocalPath))
                        {
                            size = bitmap.Size;
                        }
                    }
                    else if (uri.IsAbsoluteUri && !uri.IsFile)
                    {
                        // Remote images are downloaded and cast to Bitmap to read their
                        // dimensions.
                        Bitmap bitmap = (Bitmap)ImageUtilities.DownloadImage(uri, ab.ConvertedOperation);
                        size = bitmap.Size;
                    }

                    if (size != Size.Empty)
                    {
                        ab.WriteLine("The image size is {0}x{1} pixels", size.Width, size.Height);
                    }
                    else
                    {
                        ab.WriteLine("WARNING: The size of the image could not be determined");
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged but not rethrown, so callers get Size.Empty.
                    ApplicationLog.WriteFrameworkException(ex, operation);
                }
            }

            return size;
        }


        /// <summary>
        /// Treats two keys as equal when Equals says so, or when they have the same type, the same
        /// number of values and each pair of values matches by ordinal comparison ignoring case.
        /// Example: values ["Sig"] and ["SIG"] of the same type compare true, while ["Sig"] and
        /// ["Sig","x"] compare false on count. A null on either side always gives false, even when
        /// both are null.
        /// </summary>
        internal static bool CompareUserConfigurationKeys(UserConfigurationDictionaryKey one, UserConfigurationDictionaryKey two)
        {
            if (one == null)
                return false;

            if (two == null)
                return false;

            if (one.Equals(two))
                return true;

            if (one.Type != two.Type)
                return false;

            if (one.Values.Count != two.Values.Count)
                return false;

            // match is set when a differing pair is found, so the method returns its negation.
            bool match = false;

            // Values are compared by position, so the same values in a different order do not
            // match.
            for (int i = 0; i < one.Values.Count; i++)
            {
                string v1 = one.Values[i];
                string v2 = two.Values[i];

                if (!string.Equals(v1, v2, StringComparison.OrdinalIgnoreCase))
                {
                    match = true;
                    break;
                }
            }

            return !match;
        }


        /// <summary>
        /// Prefixes the principal name with "UPN:"; for example "name" becomes "UPN:name". The
        /// guard checks the name before the prefix is added.
        /// </summary>
        internal static string BuildIdentifier(string userPrincipalName)
        {
            Guard.NotNullEmptyOrWhitespace("userPrincipalName", userPrincipalName);

            var result = "UPN:" + userPrincipalName;

            return result;
        }


        /// <summary>
        /// Builds the user's data for the template's data source inside the store lock, with
        /// ApplicationLog in silent exception mode for the duration. Success wraps the data;
        /// failure wraps the exception and leaves Data null, which is the condition callers test.
        /// The finally block restores normal exception handling even when loading throws.
        /// </summary>
        internal static FetchUserDataResult FetchUserData(TopLevelTemplate template, ADUser user, Store store, bool reportErrorToDeploymentLog)
        {
            FetchUserDataResult result = null;

            try
            {
                // While silent mode is on, the exception overloads of RecordInDeploymentLog hand
                // exceptions to RecordExceptionHandledSilently instead of writing an error banner.
                ApplicationLog.SetHandleExceptionsSilently();

                lock (store)
                {
                    // The UserData constructor performs the load; the wrapping result is built
                    // only if the constructor returns.
                    result = new FetchUserDataResult(new UserData(user, template.DataSourceId, store));
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteFrameworkException(ex);

                // The failure goes into the user's deployment log only when the caller asks for
                // it; the exception is always written to the application log.
                if (reportErrorToDeploymentLog)
                    RecordInDeploymentLog(LogLineFlags.WriteToAllWithIndent, "ERROR: Failed to load user data: {0}", ex.Message);

                result = new FetchUserDataResult(ex);
            }
            finally
            {
                ApplicationLog.SetHandleExceptionsNormally();
            }

            return result;
        }


        /// <summary>
        /// Sends one formatted line to up to two destinations, chosen by flag: the calling thread's
        /// database-bound buffer when WriteToDatabase is set, and the DeploymentLogWritten event
        /// when WriteToLogFile or WriteToLogWindow is set. A line with none of these flags is
        /// formatted and then discarded.
        /// </summary>
        internal static void RecordInDeploymentLog(LogLineFlags flags, string line, params object[] args)
        {
            bool writeToDatabase = flags.HasFlag(LogLineFlags.WriteToDatabase);
            bool writeToLogFile = flags.HasFlag(LogLineFlags.WriteToLogFile);
            bool writeToLogWindow = flags.HasFlag(LogLineFlags.WriteToLogWindow);

            string formattedLine = line.Format(flags, args);

            if (writeToDatabase)
            {
                // StartNewSection is decoded here only for the buffer; event subscribers receive
                // it through the args.
                bool newSection = flags.HasFlag(LogLineFlags.StartNewSection);

                RecordInDeploymentLog(formattedLine, newSection);
            }

            if (writeToLogFile || writeToLogWindow)
            {
                // The event args decode the same flags, so subscribers can apply file, window,
                // indent and section handling on their side.
                OnDeploymentLogWritten(new DeploymentLogWrittenArgs(formattedLine, flags));
            }
        }


        /// <summary>
        /// Writes an exception as three lines, all flagged for every destination: a banner, the
        /// manager's description and a closing rule. In silent mode it only records the exception
        /// and writes nothing.
        /// </summary>
        internal static void RecordInDeploymentLog(ExceptionManager manager)
        {
            if (manager != null)
            {
                if (ApplicationLog.IsHandlingExceptionsSilently())
                {
                    ApplicationLog.RecordExceptionHandledSilently(manager.Exception);
                    return;
                }

                string formattedException = manager.BuildDescription(false);

                // The banner starts a new section, so the error stands apart from the lines before
                // it.
                RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "##### Error #####");
                RecordInDeploymentLog(LogLineFlags.WriteToAll, formattedException);
                RecordInDeploymentLog(LogLineFlags.WriteToAll, "#################");
            }
        }


        /// <summary>
        /// Uses the same three-line layout for a bare exception, with its text form instead of a
        /// manager description.
        /// </summary>
        internal static void RecordInDeploymentLog(Exception ex)
        {
            if (ex != null)
            {
                if (ApplicationLog.IsHandlingExceptionsSilently())
                {
                    ApplicationLog.RecordExceptionHandledSilently(ex);
                    return;
                }

                string formattedException = ex.ToString(false);

                RecordInDeploymentLog(LogLineFlags.WriteToAllInNewSection, "##### Error #####");
                RecordInDeploymentLog(LogLineFlags.WriteToAll, formattedException);
                RecordInDeploymentLog(LogLineFlags.WriteToAll, "#################");
            }
        }


        /// <summary>
        /// Combines two EWS results by severity: FatalErrorOccurred outranks ThisServerFailed,
        /// which outranks everything else. Example: Success with ThisServerFailed gives
        /// ThisServerFailed, and ThisServerFailed with FatalErrorOccurred gives FatalErrorOccurred.
        /// </summary>
        internal static EWSOperationResult GetOverallResult(EWSOperationResult resultOne, EWSOperationResult resultTwo)
        {
            if ((resultOne == EWSOperationResult.FatalErrorOccurred) || (resultTwo == EWSOperationResult.FatalErrorOccurred))
            {
                return EWSOperationResult.FatalErrorOccurred;
            }

            if ((resultOne == EWSOperationResult.ThisServerFailed) || (resultTwo == EWSOperationResult.ThisServerFailed))
            {
                return EWSOperationResult.ThisServerFailed;
            }

            // Any pair without one of the two failures gives Success, whatever values the pair
            // holds.
            return EWSOperationResult.Success;
        }
        #endregion
    }
}
