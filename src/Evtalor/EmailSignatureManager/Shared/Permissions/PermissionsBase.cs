/*
 * Holds a named set of fourteen boolean rights plus created and modified audit fields, with change
 * tracking through IsChanged. Each setter raises IsChanged only when the new value differs, so
 * assigning the same value again leaves the object clean. Populate loads the columns and the
 * rights XML from a reader and then calls MarkUnchanged. Save stamps the audit fields and writes
 * them, the name and the rights XML into a DataRow. SerialiseRights writes the rights as child
 * elements of a Rights element. Subclasses supply identity, equality and the manager-level save.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;

using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Permissions
{
    public abstract partial class PermissionsBase : DataObjectBase
    {
        /// <summary>
        /// The root element name doubles as the column name that holds the serialised rights, in
        /// both Populate and Save.
        /// </summary>
        internal const string XML_ELEMENT_NAME_ROOT = "Rights";
        /// <summary>
        /// Each constant names one child element written by SerialiseRights. Renaming one changes
        /// the XML written from then on, while rows saved earlier keep the old name.
        /// </summary>
        internal const string XML_ELEMENT_NAME_EDIT_SIGNATURES = "EditSignatures";
        internal const string XML_ELEMENT_NAME_EDIT_DISCLAIMERS = "EditDisclaimers";
        internal const string XML_ELEMENT_NAME_EDIT_CAMPAIGNS = "EditCampaigns";
        internal const string XML_ELEMENT_NAME_EDIT_STATIONERY = "EditStationery";
        internal const string XML_ELEMENT_NAME_MANAGE_DEPLOYMENT = "ManageDeployment";
        internal const string XML_ELEMENT_NAME_MANAGE_ENVIRONMENT_CONFIGURATION = "EnvironmentConfiguration";
        internal const string XML_ELEMENT_NAME_MANAGE_DOMAIN_CONFIGURATION = "DomainConfiguration";
        internal const string XML_ELEMENT_NAME_MANAGE_DEPLOYMENT_OPTIONS = "DeploymentOptions";
        internal const string XML_ELEMENT_NAME_CONFIGURE_MOBILE_DEVICE_SIGNATURES = "MobileDeviceSignatures";
        internal const string XML_ELEMENT_NAME_CONFIGURE_DATA_SOURCES = "DataSources";
        internal const string XML_ELEMENT_NAME_CONFIGURE_SETTINGS_DATABASE = "SettingsDatabase";
        internal const string XML_ELEMENT_NAME_CONFIGURE_ACCESS_CONTROL = "AccessControl";
        internal const string XML_ELEMENT_NAME_IMPORT_DATABASE = "ImportDatabase";
        internal const string XML_ELEMENT_NAME_CHANGE_LICENCE = "ChangeLicence";

        /// <summary>
        /// Each field backs a property whose setter compares values before assigning.
        /// </summary>
        private string mName;
        private bool mEditSignatures;
        private bool mEditDisclaimers;
        private bool mEditCampaigns;
        private bool mEditStationery;
        private bool mManageDeployment;
        private bool mManageEnvironmentConfiguration;
        private bool mManageDomainConfiguration;
        private bool mManageDeploymentOptions;
        private bool mConfigureMobileDeviceSignatures;
        private bool mConfigureDataSources;
        private bool mConfigureSettingsDatabase;
        private bool mConfigureAccessControl;
        private bool mImportDatabase;
        private bool mChangeLicence;
        /// <summary>
        /// DateTime.MinValue is also the default Populate uses when Created_Time has no value.
        /// </summary>
        private DateTime mCreatedDateTime = DateTime.MinValue;
        private string mCreatedBy;
        private string mModifiedBy;

        /// <summary>
        /// The assignments go through the setters, which may raise IsChanged, so the final line
        /// leaves a new object marked unchanged whatever they did.
        /// </summary>
        protected PermissionsBase()
        {
            Name = null;
            SetAllRights(false);
            CreatedDateTime = DateTime.MinValue;
            CreatedBy = null;
            ModifiedDateTime = DateTime.MinValue;
            ModifiedBy = null;
            IsChanged = false;
        }

        /// <summary>
        /// this() sets the defaults first. Populate then overwrites them from the current row and
        /// ends with MarkUnchanged, so a loaded object starts clean.
        /// </summary>
        protected PermissionsBase(IDataReader reader)
                                        : this()
        {
            Populate(reader);
        }

        public string Name
        {
            get => mName;
            // Protected, so only subclasses and this class can rename a permission record.
            protected set
            {
                if (mName != value)
                {
                    mName = value;
                    IsChanged = true;
                }
            }
        }

        public bool EditSignatures
        {
            get => mEditSignatures;
            // Every rights setter follows this pattern: no change means no flag. No setter clears
            // IsChanged; only the constructor and MarkUnchanged do.
            set
            {
                if (mEditSignatures != value)
                {
                    mEditSignatures = value;
                    IsChanged = true;
                }
            }
        }

        public bool EditDisclaimers
        {
            get => mEditDisclaimers;
            set
            {
                if (mEditDisclaimers != value)
                {
                    mEditDisclaimers = value;
                    IsChanged = true;
                }
            }
        }

        public bool EditCampaigns
        {
            get => mEditCampaigns;
            set
            {
                if (mEditCampaigns != value)
                {
                    mEditCampaigns = value;
                    IsChanged = true;
                }
            }
        }

        public bool EditStationery
        {
            get => mEditStationery;
            set
            {
                if (mEditStationery != value)
                {
                    mEditStationery = value;
                    IsChanged = true;
                }
            }
        }

        public bool ManageDeployment
        {
            get => mManageDeployment;
            set
            {
                if (mManageDeployment != value)
                {
                    mManageDeployment = value;
                    IsChanged = true;
                }
            }
        }

        public bool ManageEnvironmentConfiguration
        {
            get => mManageEnvironmentConfiguration;
            set
            {
                if (mManageEnvironmentConfiguration != value)
                {
                    mManageEnvironmentConfiguration = value;
                    IsChanged = true;
                }
            }
        }

        public bool ManageDomainConfiguration
        {
            get => mManageDomainConfiguration;
            set
            {
                if (mManageDomainConfiguration != value)
                {
                    mManageDomainConfiguration = value;
                    IsChanged = true;
                }
            }
        }

        public bool ManageDeploymentOptions
        {
            get => mManageDeploymentOptions;
            set
            {
                if (mManageDeploymentOptions != value)
                {
                    mManageDeploymentOptions = value;
                    IsChanged = true;
                }
            }
        }

        public bool ConfigureMobileDeviceSignatures
        {
            get => mConfigureMobileDeviceSignatures;
            set
            {
                if (mConfigureMobileDeviceSignatures != value)
                {
                    mConfigureMobileDeviceSignatures = value;
                    IsChanged = true;
                }
            }
        }

        public bool ConfigureDataSources
        {
            get => mConfigureDataSources;
            set
            {
                if (mConfigureDataSources != value)
                {
                    mConfigureDataSources = value;
                    IsChanged = true;
                }
            }
        }

        public bool ConfigureSettingsDatabase
        {
            get => mConfigureSettingsDatabase;
            set
            {
                if (mConfigureSettingsDatabase != value)
                {
                    mConfigureSettingsDatabase = value;
                    IsChanged = true;
                }
            }
        }

        public bool ConfigureAccessControl
        {
            get => mConfigureAccessControl;
            set
            {
                if (mConfigureAccessControl != value)
                {
                    mConfigureAccessControl = value;
                    IsChanged = true;
                }
            }
        }

        public bool ImportDatabase
        {
            get => mImportDatabase;
            set
            {
                if (mImportDatabase != value)
                {
                    mImportDatabase = value;
                    IsChanged = true;
                }
            }
        }

        public bool ChangeLicence
        {
            get => mChangeLicence;
            set
            {
                if (mChangeLicence != value)
                {
                    mChangeLicence = value;
                    IsChanged = true;
                }
            }
        }

        public DateTime CreatedDateTime
        {
            get => mCreatedDateTime;
            // The audit setters are internal and are set by Populate and Save rather than by
            // outside callers.
            internal set
            {
                if (value != mCreatedDateTime)
                {
                    mCreatedDateTime = value;
                    IsChanged = true;
                }
            }
        }

        public string CreatedBy
        {
            get => mCreatedBy;
            internal set
            {
                // String inequality here compares text, so equal text from another string instance
                // is not counted as a change.
                if (value != mCreatedBy)
                {
                    mCreatedBy = value;
                    IsChanged = true;
                }
            }
        }

        public string ModifiedBy
        {
            get => mModifiedBy;
            internal set
            {
                if (value != mModifiedBy)
                {
                    mModifiedBy = value;
                    IsChanged = true;
                }
            }
        }

        internal override void Populate(IDataReader reader)
        {
            // Reads the columns Name, Created_Time, Created_By, Modified_Time and Modified_By. The
            // second argument of each read gives the value used for that column's default.
            Guard.NotNull("reader", reader);

            Name = reader.GetFieldValue<string>("Name", null);
            CreatedDateTime = reader.GetDateTimeFieldValue("Created_Time", DateTime.MinValue, DateTimeKind.Unspecified);
            CreatedBy = reader.GetFieldValue<string>("Created_By", null);
            ModifiedDateTime = reader.GetDateTimeFieldValue("Modified_Time", DateTime.MinValue, DateTimeKind.Unspecified);
            ModifiedBy = reader.GetFieldValue<string>("Modified_By", null);

            // The Rights column holds XML. When it is blank or whitespace, deserialisation is
            // skipped and the rights keep their prior values, which are all false after the
            // constructor.
            string serialisedRights = reader.GetFieldValue<string>(XML_ELEMENT_NAME_ROOT, null);

            if (!string.IsNullOrWhiteSpace(serialisedRights))
            {
                using (XmlReader xml = XmlSerialisationUtilities.GetXmlReaderForString(serialisedRights, true))
                {
                    DerialiseRights(xml);
                }
            }

            // The setters above raised IsChanged, so it is cleared once the load is complete.
            MarkUnchanged();
        }

        /// <summary>
        /// Returns true if any column update reports a change. The |= operator does not
        /// short-circuit, so all six updates run even after one has returned true.
        /// </summary>
        protected virtual bool Save(DataRow row, bool isNewRecord)
        {
            bool saved = false;

            // One timestamp and one user name are used for both stamps, so a first save gets
            // matching created and modified values. DateTime.Now is local time.
            DateTime now = DateTime.Now;
            string user = SignUtilities.GetCurrentUserName();

            // The creation stamp is written for new records, or for existing ones with no creator;
            // otherwise it is kept.
            if (isNewRecord || string.IsNullOrWhiteSpace(CreatedBy))
            {
                CreatedBy = user;
                CreatedDateTime = now;
            }

            ModifiedBy = user;
            ModifiedDateTime = now;

            // The whole rights XML is rebuilt and written on every save, whichever flags changed.
            string serialisedRights = SerialiseRights();

            saved |= row.UpdateFieldValue("Name", Name);
            saved |= row.UpdateFieldValue(XML_ELEMENT_NAME_ROOT, serialisedRights);
            saved |= row.UpdateFieldValue("Created_Time", CreatedDateTime);
            saved |= row.UpdateFieldValue("Created_By", CreatedBy);
            saved |= row.UpdateFieldValue("Modified_Time", ModifiedDateTime);
            saved |= row.UpdateFieldValue("Modified_By", ModifiedBy);

            return saved;
        }

        protected string SerialiseRights()
        {
            StringBuilder sb = new StringBuilder();

            // The writer is disposed at the end of the using block before sb.ToString runs, so its
            // output is complete when read.
            using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(sb, false, Encoding.Unicode, true))
            {
                SerialiseRights(writer);
            }

            return sb.ToString();
        }

        protected void SerialiseRights(XmlWriter writer)
        {
            // Writes the fourteen rights as children of one Rights element, in a fixed order. A
            // caller can pass its own writer to embed the element in a larger document.
            writer.WriteStartElement(XML_ELEMENT_NAME_ROOT);

            writer.WriteElementString(XML_ELEMENT_NAME_EDIT_SIGNATURES, EditSignatures);
            writer.WriteElementString(XML_ELEMENT_NAME_EDIT_DISCLAIMERS, EditDisclaimers);
            writer.WriteElementString(XML_ELEMENT_NAME_EDIT_CAMPAIGNS, EditCampaigns);
            writer.WriteElementString(XML_ELEMENT_NAME_EDIT_STATIONERY, EditStationery);
            writer.WriteElementString(XML_ELEMENT_NAME_MANAGE_DEPLOYMENT, ManageDeployment);
            writer.WriteElementString(XML_ELEMENT_NAME_MANAGE_ENVIRONMENT_CONFIGURATION, ManageEnvironmentConfiguration);
            writer.WriteElementString(XML_ELEMENT_NAME_MANAGE_DOMAIN_CONFIGURATION, ManageDomainConfiguration);
            writer.WriteElementString(XML_ELEMENT_NAME_MANAGE_DEPLOYMENT_OPTIONS, ManageDeploymentOptions);
            writer.WriteElementString(XML_ELEMENT_NAME_CONFIGURE_MOBILE_DEVICE_SIGNATURES, ConfigureMobileDeviceSignatures);
            writer.WriteElementString(XML_ELEMENT_NAME_CONFIGURE_DATA_SOURCES, ConfigureDataSources);
            writer.WriteElementString(XML_ELEMENT_NAME_CONFIGURE_SETTINGS_DATABASE, ConfigureSettingsDatabase);
            writer.WriteElementString(XML_ELEMENT_NAME_CONFIGURE_ACCESS_CONTROL, ConfigureAccessControl);
            writer.WriteElementString(XML_ELEMENT_NAME_IMPORT_DATABASE, ImportDatabase);
            writer.WriteElementString(XML_ELEMENT_NAME_CHANGE_LICENCE, ChangeLicence);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Because each assignment goes through its setter, IsChanged is raised only if at least
        /// one flag actually flips.
        /// </summary>
        protected void SetAllRights(bool value)
        {
            EditSignatures = value;
            EditDisclaimers = value;
            EditCampaigns = value;
            EditStationery = value;
            ManageDeployment = value;
            ManageEnvironmentConfiguration = value;
            ManageDomainConfiguration = value;
            ManageDeploymentOptions = value;
            ConfigureMobileDeviceSignatures = value;
            ConfigureDataSources = value;
            ConfigureSettingsDatabase = value;
            ConfigureAccessControl = value;
            ImportDatabase = value;
            ChangeLicence = value;
        }

        /// <summary>
        /// Copies only the fourteen rights; Name, identity and audit fields are untouched. basis is
        /// dereferenced at once, so a null throws NullReferenceException. IsChanged is raised if
        /// any copied flag differs.
        /// </summary>
        public void UpdateFromPermission(PermissionsBase basis)
        {
            EditSignatures = basis.EditSignatures;
            EditDisclaimers = basis.EditDisclaimers;
            EditCampaigns = basis.EditCampaigns;
            EditStationery = basis.EditStationery;
            ManageDeployment = basis.ManageDeployment;
            ManageEnvironmentConfiguration = basis.ManageEnvironmentConfiguration;
            ManageDomainConfiguration = basis.ManageDomainConfiguration;
            ManageDeploymentOptions = basis.ManageDeploymentOptions;
            ConfigureMobileDeviceSignatures = basis.ConfigureMobileDeviceSignatures;
            ConfigureDataSources = basis.ConfigureDataSources;
            ConfigureSettingsDatabase = basis.ConfigureSettingsDatabase;
            ConfigureAccessControl = basis.ConfigureAccessControl;
            ImportDatabase = basis.ImportDatabase;
            ChangeLicence = basis.ChangeLicence;
        }

        /// <summary>
        /// Each subclass defines what makes two permission records equal; PermissionsRole compares
        /// by Id.
        /// </summary>
        public abstract bool Equals(PermissionsBase obj);
    }
}
