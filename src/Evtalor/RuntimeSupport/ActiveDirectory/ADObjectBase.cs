using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Reflection;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
	public abstract class ADObjectBase
	{
		/// <summary>
		/// Initializes a new instance of this type.
		/// </summary>
		/// <param name="identifier">
		/// The unique identifier of the object.
		/// </param>
		/// <param name="domain">
		/// The domain of the object (optional).
		/// </param>
		protected ADObjectBase(Guid identifier, DomainInfo domain = null)
		{
			Identifier = identifier;
			SetDomainName(domain);

			InternCommonStringProperties();
		}

		/// <summary>
		/// Initializes a new instace of this type.
		/// </summary>
		/// <param name="entry">
		/// The directory entry to load properties from.
		/// </param>
		/// <param name="domain">
		/// The domain of the object (optional).
		/// </param>
		protected ADObjectBase(DirectoryEntry entry, DomainInfo domain = null)
			: this(entry.Guid, domain)
		{
			// Derived-class properties are filled from the entry before the domain name is set, so
			// SetDomainName can fall back to the distinguished name that was just loaded.
			ObjectClasses = entry.GetObjectClasses();
			AutoPopulate(entry, null, null);
			// Called a second time because the chained constructor ran it before DistinguishedName
			// was loaded and could not yet derive a name from it.
			SetDomainName(domain);

			InternCommonStringProperties();
		}

		/// <summary>
		/// Initializes a new instace of this type.
		/// </summary>
		/// <param name="result">
		/// The search result to load properties from.
		/// </param>
		/// <param name="loadedProperties">
		/// The properties that were loaded into the search result.
		/// </param>
		/// <param name="domain">
		/// The domain of the object (optional).
		/// </param>
		protected ADObjectBase(SearchResult result, string[] loadedProperties = null, DomainInfo domain = null)
		{
			var guidBytes = result.GetPropertyValue<byte[]>("objectGUID");

			// A result without objectGUID gives Guid.Empty, and GetDirectoryEntry then throws for
			// this object.
			if (guidBytes.IsNullOrEmpty())
				Identifier = Guid.Empty;
			else
				Identifier = new Guid(guidBytes);

			ObjectClasses = result.GetObjectClasses();
			AutoPopulate(null, result, loadedProperties);

			SetDomainName(domain);

			InternCommonStringProperties();
		}

		#region Common Properties
		/// <summary>
		/// Gets the name of the object.
		/// </summary>
		[ActiveDirectoryField("name", "RDN", ActiveDirectoryFieldFlags.AutoPopulate)]
		public string Name { get; protected set; }

		/// <summary>
		/// Gets the distinguished name of the object.
		/// </summary>
		[ActiveDirectoryField("distinguishedName", "Obj-Dist-Name", ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.DistinguishedName)]
		public string DistinguishedName { get; protected set; }

		/// <summary>
		/// Gets the display name of the object.
		/// </summary>
		[ActiveDirectoryField("displayName", "Display-Name", ActiveDirectoryFieldFlags.AutoPopulate)]
		public string DisplayName { get; protected set; }

		/// <summary>
		/// Gets the common name of the object.
		/// </summary>
		[ActiveDirectoryField("cn", "Common-Name", ActiveDirectoryFieldFlags.AutoPopulate)]
		public string CommonName { get; protected set; }

		/// <summary>
		/// Gets the display name of the object, or if null the common name of the object.
		/// </summary>
		public string DisplayOrCommonName => DisplayName.OrIfNullOrWhiteSpace(CommonName);

		/// <summary>
		/// Gets the category of the object.
		/// </summary>
		[ActiveDirectoryField("objectCategory", "Object-Category", ActiveDirectoryFieldFlags.AutoPopulate)]
		public string ObjectCategory { get; protected set; }

		/// <summary>
		/// Gets the classes of the object.
		/// </summary>
		[ActiveDirectoryField("objectClass", "Object-Class")]
		public string[] ObjectClasses { get; private set; }

		/// <summary>
		/// Gets the unique identifier of the object.
		/// </summary>
		[ActiveDirectoryField("objectGUID", "Object-Guid")]
		public Guid Identifier { get; private set; }

		/// <summary>
		/// Gets the description of the object.
		/// </summary>
		[ActiveDirectoryField("description", "Description", ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
		[TokenReplacement("Description")]
		public string Description { get; protected set; }

		/// <summary>
		/// Gets the time the object was created.
		/// </summary>
		[ActiveDirectoryField("whenCreated", "When-Created", ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
		public DateTime WhenCreated { get; protected set; }

		/// <summary>
		/// Gets the last time the object was changed.
		/// </summary>
		[ActiveDirectoryField("whenChanged", "When-Changed", ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
		public DateTime WhenChanged { get; protected set; }

		/// <summary>
		/// Gets the name of the domain that this object is a member of.
		/// </summary>
		public string DomainName { get; protected set; }

		/// <summary>
		/// Gets or sets an object associated with this instance.
		/// </summary>
		public object Tag { get; set; }
		#endregion

		/// <summary>
		/// With a search result and a property list only the listed properties are mapped;
		/// otherwise every field attribute on the type is tried. Returns how many properties were
		/// assigned.
		/// </summary>
		private int AutoPopulate(DirectoryEntry entry, SearchResult result, string[] loadedProperties)
		{
			var autoCount = 0;

			if (result != null && loadedProperties != null)
			{
				foreach (var name in loadedProperties)
				{
					var objects = GetObjectsForProperty(name);

					if (objects != null && HandleAttribute(entry, result, objects.Attribute, objects.Info))
						autoCount++;
				}
			}
			else
			{
				var typeProperties = GetTypeProperties();

				if (typeProperties != null)
				{
					foreach (var typeProperty in typeProperties)
					{
						var attributes = typeProperty.GetPropertyADFieldAttributes();

						if (attributes != null)
						{
							foreach (var attribute in attributes)
							{
								if (HandleAttribute(entry, result, attribute, typeProperty))
									autoCount++;
							}
						}
					}
				}
			}

			return autoCount;
		}

		internal PropertyInfo[] GetTypeProperties() => GetType().GetTypeProperties();

		// The key used by this is type name + "->" + the name of the attribute.
		private static Dictionary<string, PropertyObjects> sObjectsLookup = new Dictionary<string, PropertyObjects>();

		private PropertyObjects GetObjectsForProperty(string name)
		{
			PropertyObjects objects = null;

			lock (sObjectsLookup)
			{
				var key = GetType().FullName + "->" + name;

				if (sObjectsLookup.TryGetValue(key, out objects))
					return objects;

				var typeProperties = GetTypeProperties();

				if (typeProperties != null)
				{
					foreach (var typeProperty in typeProperties)
					{
						var attributes = typeProperty.GetPropertyADFieldAttributes();

						if (attributes != null)
						{
							foreach (var attribute in attributes)
							{
								// Matching is on the attribute's directory name without regard to
								// case, and the first property found wins.
								if (name.Equals(attribute.DisplayName, StringComparison.OrdinalIgnoreCase))
								{
									objects = new PropertyObjects(attribute, typeProperty);
									break;
								}
							}
						}

						if (objects != null)
							break;
					}
				}

				sObjectsLookup.Add(key, objects);
			}

			return objects;
		}

		private class PropertyObjects
		{
			internal PropertyObjects(ActiveDirectoryFieldAttribute attribute, PropertyInfo info)
			{
				Attribute = attribute;
				Info = info;
			}

			public ActiveDirectoryFieldAttribute Attribute { get; }
			public PropertyInfo Info { get; }
		}

		private bool HandleAttribute(DirectoryEntry entry, SearchResult result, ActiveDirectoryFieldAttribute attribute, PropertyInfo typeProperty)
		{
			var assigned = false;

			if (attribute.AutoPopulate)
			{
				try
				{
					object value = null;

					if (entry != null)
					{
						if (!attribute.IsMultiValueProperty)
							value = entry.GetPropertyValue<object>(attribute.DisplayName);
						else
							value = entry.GetPropertyValues(attribute.DisplayName);
					}
					else if (result != null)
					{
						if (!attribute.IsMultiValueProperty)
							value = result.GetPropertyValue<object>(attribute.DisplayName);
						else
							value = result.GetPropertyValues(attribute.DisplayName);
					}

					var retval = TripleState.None;

					if (attribute.UseCustomSetHandler)
						retval = SetPropertyValue(attribute, value) ? TripleState.SuccessOrTrue : TripleState.FailureOrFalse;
					else
					{
						if (typeProperty.CanWrite)
						{
							// The value is assigned only when its runtime type equals the property
							// type exactly; a missing value or a different type leaves the
							// property unchanged and logs nothing, since the state stays None.
							if (value != null && value.GetType() == typeProperty.PropertyType)
							{
								typeProperty.SetValue(this, value, null);
								retval = TripleState.SuccessOrTrue;
							}
						}
						else
						{
							// A property with no setter counts as a failure and is logged as a
							// warning.
							retval = TripleState.FailureOrFalse;
						}
					}

					if (retval == TripleState.SuccessOrTrue)
						assigned = true;
					else if (retval == TripleState.FailureOrFalse)
					{
						ApplicationLog.WriteLine(ReportLogLevel.Warning, true,
							"Failed to set property of auto-populate field '{0}'", attribute.CanonicalName);
					}
				}
				catch (Exception exception)
				{
					ApplicationLog.WriteLine(ReportLogLevel.Error, true,
						"An exception occurred auto-populating attribute '{0}':", attribute.DisplayName);

					ApplicationLog.WriteFrameworkException(exception);
				}
			}

			return assigned;
		}

		protected virtual bool SetPropertyValue(ActiveDirectoryFieldAttribute field, object value) => false;

		/// <summary>
		/// Checks if the 'ObjectClasses'/'objectClass' property contains an item that matches the specified name.
		/// </summary>
		/// <param name="name">
		/// The name to look for.
		/// </param>
		/// <returns>
		/// True if a match is found, false if not or an error occurs.
		/// </returns>
		public bool ImplementsClass(string name) => ObjectClasses.ImplementsClass(name);

		/// <summary>
		/// Gets a property value of the directory object this object is based on.
		/// </summary>
		/// <param name="name">
		/// The property to get the value of.
		/// </param>
		/// <param name="index">
		/// The index of the value to retrieve for multi-valued properties.
		/// </param>
		/// <returns>
		/// The value of the specified property.
		/// </returns>
		public object GetPropertyValue(string name, int index)
		{
			object value = null;

			// Makes a fresh directory query each time; returns null when there is no distinguished
			// name, the index is negative or out of range, or nothing is found.
			if (!DistinguishedName.IsNullOrWhiteSpace() && index >= 0)
			{
				using (var entry = ActiveDirectoryUtilities.BuildEntryFromDistinguishedName(DistinguishedName))
				{
					var wanted = new string[] { name };

					using (var searcher = new DirectorySearcher(entry, null, wanted, SearchScope.Base))
					{
						var result = searcher.FindOneWithRetry();

						if (result != null)
						{
							var values = result.GetPropertyValues(name);

							if (values != null && index < values.Count)
								value = values[index];
						}
					}
				}
			}

			return value;
		}

		/// <summary>
		/// Replaces tokens on the provided string with values of properties on this instance.
		/// </summary>
		/// <param name="input">
		/// The input to perform replacement patterns on.
		/// </param>
		/// <returns>
		/// A new string with all property replacement sequences replaced.
		/// </returns>
		public string ReplaceTokens(string input)
		{
			var result = input;
			var properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

			if (!properties.IsNullOrEmpty())
			{
				foreach (var property in properties)
				{
					var attributes = property.GetCustomAttributes<TokenReplacementAttribute>(false);

					if (!attributes.IsNullOrEmpty())
					{
						// A null property value becomes an empty string, so its token is replaced
						// with nothing rather than left in place.
						var propertyValue = Convert.ToString(property.GetValue(this, null)) ?? string.Empty;

						foreach (var attribute in attributes)
							result = attribute.Replace(result, propertyValue);
					}
				}
			}

			return result;
		}

		private void SetDomainName(DomainInfo domain)
		{
			if (domain != null)
			{
				// The name is resolved only when it is not resolved yet; if resolution fails, the
				// domain name is taken from the distinguished name when one is set.
				if (domain.IsResolved)
					DomainName = domain.Name;
				else if (domain.ResolveName())
					DomainName = domain.Name;
			}

			if (DomainName.IsNullOrWhiteSpace() && !DistinguishedName.IsNullOrWhiteSpace())
				DomainName = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(DistinguishedName);
		}

		protected DirectoryEntry GetDirectoryEntry()
		{
			if (Identifier == Guid.Empty)
				throw new NullReferenceException("Unable to create DirectoryEntry object; the identifier of this object is not set");

			var identifier = Identifier.ToString("D").ToUpperInvariant();
			var path = "LDAP://<GUID=" + identifier + ">";
			var entry = ActiveDirectoryUtilities.BuildEntry(path);

			return entry;
		}

		/// <summary>
		/// Performs the operation of interning common string properties.
		/// </summary>
		protected virtual void InternCommonStringProperties()
		{
			// Interning lets the many objects that share a domain hold one string instance.
			if (!DomainName.IsNullOrWhiteSpace())
				DomainName = string.Intern(DomainName);
		}
	}
}
