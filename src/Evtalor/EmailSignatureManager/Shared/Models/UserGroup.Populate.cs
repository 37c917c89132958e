/*
 * Loads a UserGroup from a database row. Plain columns are copied first. The Data column then
 * decides where the ordinal comes from: either the XML form, which also holds the two flags, or a
 * packed settings string. A rule-based group is then linked to its parent, and the object is
 * marked unchanged.
 */
using System;
using System.Data;
using System.Xml;
using Evtalor.Common;
using Evtalor.DataAccessShared;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
	public partial class UserGroup
	{
		/// <summary>
		/// Loads the group from a User_Groups row. The ordinal and flags come from the Data XML written by Save
		/// (older rows keep the ordinal as an ORDINAL setting there); a rule-based group is linked to its parent
		/// among <paramref name="ruleBasedGroups"/> by ID.
		/// </summary>
		internal void Populate(IDataReader dataReader, RuleBasedGroupCollection ruleBasedGroups)
		{
			Guard.NotNull("dataReader", dataReader);

			this.Id = dataReader.GetFieldValue<string>("ID", null);
			this.Name = dataReader.GetFieldValue<string>("Name", null);
			this.DistinguishedName = dataReader.GetFieldValue<string>("DN", null);
			this.PGID = dataReader.GetFieldValue<string>("PGID", null);
			this.Description = dataReader.GetFieldValue<string>("Description", null);
			this.Comments = dataReader.GetFieldValue<string>("Comments", null);
			this.Templates = dataReader.GetFieldValue<string>("Templates", null);
			this.Settings = dataReader.GetFieldValue<string>("Settings", null);
			this.CreatedDateTime = dataReader.GetDateTimeFieldValue("Created_Time", DateTime.MinValue, DateTimeKind.Unspecified);
			this.CreatedBy = dataReader.GetFieldValue<string>("Created_By", null);
			this.ModifiedDateTime = dataReader.GetDateTimeFieldValue("Modified_Time", DateTime.MinValue, DateTimeKind.Unspecified);
			this.ModifiedBy = dataReader.GetFieldValue<string>("Modified_By", null);

			string data = dataReader.GetFieldValue<string>(XML_ELEMENT_NAME_DATA_ROOT, null);
			// Takes the XML branch only when the text, after leading whitespace, starts with "<"
			// and the root name, compared case-sensitively; null, blank or any other text goes to
			// the settings branch.
			if (!string.IsNullOrWhiteSpace(data) && data.TrimStart().StartsWith("<" + XML_ELEMENT_NAME_DATA_ROOT, StringComparison.Ordinal))
			{
				var document = new XmlDocument();
				document.LoadXml(data);
				XmlElement root = document.DocumentElement;
				// A missing or non-numeric ordinal element gives 0.
				this.Ordinal = int.TryParse(root[XML_ELEMENT_NAME_ORDINAL]?.InnerText, out int ordinal) ? ordinal : 0;
				this.IsRuleBased = (root[XML_ELEMENT_NAME_IS_RULE_BASED_GROUP]?.InnerText).DeserialiseToBoolean(false);
				this.IsDynamicDistributionList = (root[XML_ELEMENT_NAME_IS_DYNAMIC_DISTRIBUTION_LIST]?.InnerText).DeserialiseToBoolean(false);
			}
			else
			{
				// Null data is unpacked as an empty string. This branch sets only the ordinal, so
				// IsRuleBased and IsDynamicDistributionList keep the values the object already
				// had.
				this.Ordinal = GetValueFromSetting(SettingCollection.Unpack(data ?? string.Empty), SETTING_NAME_ORDINAL, 0);
			}

			// Needs both the flag and a collection; when no group with this ID is found, the group
			// stays unlinked and no error is raised.
			if (this.IsRuleBased && ruleBasedGroups != null)
			{
				RuleBasedGroup parent = ruleBasedGroups.GetById(this.Id);
				if (parent != null)
				{
					this.SetParentGroup(parent, false);
				}
			}

			// Runs after every assignment, including the parent link, so the freshly loaded values
			// count as unchanged.
			this.MarkUnchanged();
		}
	}
}
