namespace Evtalor.ExchangeWebServices.Folders
{
	using Common;
	using Independentsoft.Exchange;
	using RuntimeSupport;
	using RuntimeSupport.ActiveDirectory;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;

	/// <summary>
	/// Serialisable representation of a collection of permissions
	/// </summary>
	public class SerialisablePermissionCollection : List<SerialisablePermission>
	{
		/// <summary>
		/// Normal constructor
		/// </summary>
		public SerialisablePermissionCollection()
		{
			this.DeserialiseErrorCount = 0;
		}

		public SerialisablePermissionCollection(int capacity)
			: base(capacity)
		{
			this.DeserialiseErrorCount = 0;
		}

		/// <summary>
		/// Each permission is converted to the serialisable form so that new and legacy entries are
		/// written with one schema.
		/// </summary>
		internal SerialisablePermissionCollection(ICollection<CalendarPermission> basis)
			: this(basis.Count)
		{
			// convert to our normalised serialisable permission representation
			foreach(CalendarPermission permission in basis)
			{
				SerialisablePermission serialisable = permission.ToSerialisablePermission();
				this.Add(serialisable);
			}
		}

		#region Serialisation
		/// <summary>
		/// Serialise a collection of permissions
		/// </summary>
		/// <param name="writer">Writer to serialise to</param>
		/// <param name="name">An XML element name that this collection should be encapsulated in</param>
		/// <param name="includeLevelAsRole">Writes out the calculated permissions 'level' as the role in the serialised permissions</param>
		public void Serialise(XmlWriter writer, string name, bool includeLevelAsRole = false)
		{
			Guard.NotNull(nameof(writer), writer);

			writer.WriteStartElement(name);
			foreach(SerialisablePermission permission in this)
			{
				permission.Serialise(writer, includeLevelAsRole);
			}
			writer.WriteEndElement();
		}
		#endregion

		#region Deserialisation
		public static SerialisablePermissionCollection Deserialise(XmlReader reader, ADSearchConfiguration configuration = null)
		{
			Guard.NotNull(nameof(reader), reader);

			SerialisablePermissionCollection item = new SerialisablePermissionCollection();
			// An empty wrapper element has no end tag, so reading into it would consume the
			// following siblings; Skip moves past it instead.
			if(reader.IsEmptyElement)
			{
				reader.Skip();
			}
			else
			{
				bool doContinue = reader.Read();
				int originalDepth = reader.Depth;
				while(doContinue && (reader.Depth >= originalDepth))
				{
					bool isHandled = false;
					if(reader.NodeType == XmlNodeType.Element)
					{
						isHandled = true;
						string name = reader.Name;
						switch(name)
						{
							case SerialisablePermission.XML_ELEMENT_NAME_ROOT:
								SerialisablePermission permissionFromXml = SerialisablePermission.Deserialise(reader);
								item.Add(permissionFromXml);
								break;
							case SerialisablePermission.LEGACY_XML_ELEMENT_NAME_ENTRY:
							case SerialisablePermission.LEGACY_XML_ELEMENT_NAME_ACL_ENTRY:
								// A failed legacy entry is dropped and the rest still load; a null
								// result is skipped without being counted here, so only thrown
								// errors reach the error count.
								try
								{
									SerialisablePermission permissionFromLegacyXml = SerialisablePermission.DeserialiseLegacy(reader, configuration);
									if(permissionFromLegacyXml != null)
									{
										item.Add(permissionFromLegacyXml);
									}
								}
								catch(Exception ex)
								{
									ApplicationLog.WriteFrameworkException(ex);
									item.DeserialiseErrorCount++;
								}
								break;
							default:
								isHandled = false;
								break;
						}
					}

					if(!isHandled)
					{
						doContinue = reader.Read();
					}
				}
			}
			return item;
		}
		#endregion

		/// <summary>
		/// Counts only entries whose member was looked up but not found; default, anonymous and
		/// unassigned users without a directory configuration are not counted.
		/// </summary>
		public int GetCountInvalidUserIds()
		{
			int counter = 0;
			foreach(SerialisablePermission permission in this)
			{
				// this is maintained from SerialisablePermission.SetPropertiesFromLegacyProperties(), where we
				// construct one of the subclasses rather than a regular equatable principle.
				if(permission.UserId is SerialisablePermission.InvalidUserId)
				{
					counter++;
					continue;
				}
			}
			return counter;
		}

		public bool HasInvalidUIserIds() => this.GetCountInvalidUserIds() > 0;

		/// <summary>
		/// Count of permissions in this collection that failed to deserialise
		/// </summary>
		public int DeserialiseErrorCount
		{
			get;
			private set;
		}
	}
}
