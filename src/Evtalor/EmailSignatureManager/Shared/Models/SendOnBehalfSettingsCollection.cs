using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Models
	{
	/// <summary>
	/// Collection of send-on-behalf settings
	/// </summary>
	public class SendOnBehalfSettingsCollection: DataObjectCollectionBase<SendOnBehalfSettings, string>
		{
		#region Constants
		private const string ELEMENT_NAME_ROOT = "SendOnBehalfSettingsCollection";
		#endregion

		#region Constructors
		/// <summary>
		/// Internal constructor
		/// </summary>
		internal SendOnBehalfSettingsCollection() :
			base()
			{
			// Only SortByOrdinal sets this true, so it stays false after construction and after a
			// normal sort.
			this.AppliedDefaultSortOrder = false;
			}

		/// <summary>
		/// Create a <see cref="SendOnBehalfSettingsCollection" /> from an <see cref="System.Collections.IEnumerable"/> collection
		/// </summary>
		public SendOnBehalfSettingsCollection(System.Collections.IEnumerable collection) :
			this()
			{
			foreach (object item in collection)
				{
				SendOnBehalfSettings settings = item as SendOnBehalfSettings;
				if (settings != null)
					{
					this.ProtectedAdd(settings);
					}
				}
			}
		#endregion

		#region Public methods
		/// <summary>
		/// Sort the collection according to the Ordinal value of the items
		/// </summary>
		public void SortByOrdinal()
			{
			this.AppliedDefaultSortOrder = false;

			// Count the items that have no ordinal assigned
			int duplicateCounter = 0;
			foreach (SendOnBehalfSettings compare in this.mItems)
				{
				if (compare.Ordinal == 0)
					{
					duplicateCounter++;
					}
				}

			if (duplicateCounter > 0)
				{
				// Renumbering keeps the current list order and doesn't sort; three items with
				// ordinals 5, 0, 2 become 1, 2, 3 in that order.
				for (int counter = 0; counter < this.mItems.Count; counter++)
					{
					SendOnBehalfSettings temp = this.mItems[counter];

					temp.Ordinal = counter + 1;

					// Mark as unchanged in case no property (e.g. Ordinal) has been modified
					temp.MarkUnchanged();
					}

				this.AppliedDefaultSortOrder = true;
				}
			else
				{
				// No zero ordinals, so this sorts ascending by ordinal. List.Sort isn't stable, so
				// items sharing an ordinal may swap places.
				this.mItems.Sort(
					delegate(SendOnBehalfSettings x, SendOnBehalfSettings y)
					{
						return x.Ordinal.CompareTo(y.Ordinal);
					});
				}
			}

		/// <summary>
		/// Deserialise the specified XML into a send-on-behalf settings collection
		/// </summary>
		public static SendOnBehalfSettingsCollection Deserialise(string xml)
			{
			SendOnBehalfSettingsCollection collection = new SendOnBehalfSettingsCollection();

			// Null, empty or whitespace input returns an empty collection rather than throwing;
			// malformed XML still throws from LoadXml.
			if (string.IsNullOrWhiteSpace(xml) == false)
				{
				// Load the XML into an XML document
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml);

				if (doc.DocumentElement.Name != ELEMENT_NAME_ROOT)
					{
					throw new ApplicationException(string.Format("Unexpected document root element: {0}", doc.DocumentElement.Name));
					}

				// Iterate top-level child elements
				foreach (XmlNode node in doc.DocumentElement)
					{
					// Each top-level child is passed to the item deserialiser, and a null result
					// is skipped instead of being added.
					SendOnBehalfSettings settings = SendOnBehalfSettings.Deserialise(node);

					if (settings != null)
						{
						collection.Add(settings);
						}
					}

				// Sort the collection by Ordinal
				collection.SortByOrdinal();
				}

			return collection;
			}

		/// <summary>
		/// Serialise the current collection as an XML string
		/// </summary>
		[Obsolete("Use Serialise(Boolean, Boolean) instead")]
		public string Serialise()
			{
			return this.Serialise(false, false);
			}

		/// <summary>
		/// Serialise the current collection as an XML string
		/// </summary>
		[Obsolete("Use Serialise(Boolean, Boolean) instead")]
		public string Serialise(bool markUnchanged)
			{
			return this.Serialise(markUnchanged, false);
			}

		/// <summary>
		/// Serialise the current collection as an XML string
		/// </summary>
		public string Serialise(bool markUnchanged, bool omitDeclaration)
			{
			StringBuilder builder = new StringBuilder();

			using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(builder, false, Encoding.Unicode, omitDeclaration))
				{
				writer.WriteStartElement(ELEMENT_NAME_ROOT);

				foreach (SendOnBehalfSettings settings in this)
					{
					settings.Serialise(writer);
					}

				writer.WriteEndElement();
				} // XmlWriter will dispose

			// Items are marked unchanged only after the writer has finished, so a failure while
			// writing leaves the change tracking as it was.
			if (markUnchanged == true)
				{
				this.MarkAllUnchanged();
				}

			return builder.ToString();
			}
		#endregion

		#region Properties
		/// <summary>
		/// Determines whether the collection has been sorted in a default sort order after deserialisation
		/// </summary>
		public bool AppliedDefaultSortOrder
			{
			get;
			private set;
			}
		#endregion
		}
	}
