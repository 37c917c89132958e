/*
 * Tracks one directory user's deployment outcome against their stored previous status, and decides
 * whether that user fits within a licence limit. The constructor captures the user, the stored
 * status record and whether that record is new. ThisResult stays Error until SetThisResult maps a
 * template-processing outcome onto it. IsLicensed asks the store for the user's position among, or
 * the number of, records whose result is OK or Error, and logs each step of the decision in an
 * audited block.
 */
using System;
using System.Collections.Generic;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.EmailSignatureManager.Shared
{
    internal class DeploymentStatusManager
    {
        private readonly List<DeploymentStatusDetails> _additionalDetails = new List<DeploymentStatusDetails>();

        internal DeploymentStatusManager(ADUser user, DeploymentStatus status, bool isNewRecord)
        {
            User = user;
            OriginalStatus = status;
            IsNewRecord = isNewRecord;
            // Starting at Error means a manager whose outcome is never set reports a failure
            // rather than a success.
            ThisResult = DeploymentStatusResult.Error;
        }

        public ADUser User { get; }

        public DeploymentStatus OriginalStatus { get; }

        public bool IsNewRecord { get; }

        public string Id => OriginalStatus.Id;

        public string DisplayName => OriginalStatus.Name;

        public DeploymentStatusResult OriginalOverallResult => OriginalStatus.OverallResult;

        public DeploymentStatusResult ThisResult { get; private set; }

        public List<DeploymentStatusDetails> AdditionalDetails => _additionalDetails;

        /// <summary>
        /// Maps each template-processing outcome one-to-one onto a deployment status result.
        /// </summary>
        internal void SetThisResult(TemplatesWorkResult result)
        {
            switch (result)
            {
                case TemplatesWorkResult.Success:
                    this.ThisResult = DeploymentStatusResult.OK;
                    break;
                case TemplatesWorkResult.Skipped:
                    this.ThisResult = DeploymentStatusResult.Skipped;
                    break;
                case TemplatesWorkResult.Excluded:
                    this.ThisResult = DeploymentStatusResult.Excluded;
                    break;
                case TemplatesWorkResult.MissingOrInvalidLicense:
                    this.ThisResult = DeploymentStatusResult.InvalidLicense;
                    break;
                case TemplatesWorkResult.LicenseReachedOrExceeded:
                    this.ThisResult = DeploymentStatusResult.LicenseExceeded;
                    break;
                // Any outcome not listed here, including values added to TemplatesWorkResult
                // later, is reported as Error.
                default:
                    this.ThisResult = DeploymentStatusResult.Error;
                    break;
            }
        }

        /// <summary>
        /// A positive licenseLimit is checked against the store, zero means unlimited, and a
        /// negative limit is treated as not licensed. If an exception is caught, result keeps
        /// whatever value it held at that point, which is false if the throw came before an
        /// assignment.
        /// </summary>
        public bool IsLicensed(Store store, int licenseLimit)
        {
            bool result = false;

            using (var bt = new AuditedBlock(new DeploymentOperation("DeploymentStatusManager.IsLicensed"), false, false, false))
            {
                try
                {
                    if (licenseLimit > 0)
                    {
                        DeploymentStatusResult status = this.OriginalOverallResult;

                        if (this.IsNewRecord)
                        {
                            bt.WriteLine("Determining license status for new user '{0}' ({1})", this.DisplayName, this.Id);
                        }
                        else
                        {
                            bt.WriteLine("Determining license status for existing user '{0}' ({1}); previous result was '{2}'", this.DisplayName, this.Id, status.ToEnglishName(false));
                        }

                        bool needPositionCount = false;

                        if (!this.IsNewRecord)
                        {
                            // Existing user logic only applies if their previous result was OK or Error;
                            // those are the only two results where deployment actually reached the point of
                            // performing the first update, and then decrementing License Usage and getting a new
                            // Deployment Position.
                            needPositionCount = (status == DeploymentStatusResult.OK) || (status == DeploymentStatusResult.Error);
                        }

                        // An existing user whose previous result was OK or Error already holds a
                        // slot, so their rank among those records is compared instead of the total
                        // count.
                        if (needPositionCount)
                        {
                            int position = store.GetDeploymentRecordPosition(this.User.Identifier, this.Id, DeploymentStatusResult.OK, DeploymentStatusResult.Error);
                            // The comparison is inclusive. With a limit of 10, position 10 is
                            // licensed and position 11 is not.
                            result = position <= licenseLimit;
                            bt.WriteLine("Existing Licensed User: User's Position = {0}, License Limit = {1}", position, licenseLimit);
                        }
                        else
                        {
                            // Other users are counted against the records that already hold a
                            // slot.
                            int usageCount = store.GetDeploymentRecordCount(this.User.Identifier, this.Id, DeploymentStatusResult.OK, DeploymentStatusResult.Error);
                            // The comparison is strict because a new user would take one more
                            // slot. With a limit of 10, a count of 9 is licensed and a count of 10
                            // is not.
                            result = usageCount < licenseLimit;
                            bt.WriteLine("New or Unlicensed User: Existing Licensed Users = {0}, License Limit = {1}", usageCount, licenseLimit);
                        }
                    }
                    else if (licenseLimit == 0)
                    {
                        result = true;
                        bt.WriteLine("The licence is unlimited");
                    }
                    else
                    {
                        result = false;
                        bt.WriteLine("Invalid licence limit {0}; assuming {1} is NOT licensed", licenseLimit, this.DisplayName);
                    }
                }
                catch (Exception ex)
                {
                    bt.HandleFrameworkException(ex);
                }
                finally
                {
                    // Runs whether or not an exception was caught, so the decision is always
                    // logged and recorded as the block's return value.
                    if (result)
                    {
                        bt.WriteLine("User '{0}' ({1}) is licensed for deployment", this.DisplayName, this.Id);
                    }
                    else
                    {
                        bt.WriteLine("User '{0}' ({1}) is NOT licensed for deployment", this.DisplayName, this.Id);
                    }
                    bt.SetReturnValue(result);
                }
            }

            return result;
        }
    }
}
