using System;
using System.Collections.Generic;
using System.Reflection;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	/// <summary>
	/// Maps classic and directory field names, in lower case, to Signature 365 names, and records
	/// which of them name the user.
	/// </summary>
	internal class TokenLookupManager
	{
		// fields...
		private readonly Dictionary<string,string> _tokenLookup = new Dictionary<string, string>();
		/// <summary>
		/// A list, not a set; a name listed twice does no harm as it is only searched.
		/// </summary>
		private readonly List<string> _nameFields = new List<string>();

		// constructors...
		internal TokenLookupManager (Type definition)
		{
			AddTokensFrom(definition);
		}

		// methods...
		internal TokenLookupManager AddTokensFrom (Type definition)
		{
			// get all entries from the type, just display the key tokens ignoring the typename...
			FieldInfo[] fields = definition.GetFields();
			// Only public fields are read; each is expected to be a constant, since
			// GetRawConstantValue is called on it.
			foreach (FieldInfo fieldInfo in fields)
			{
				// the enumeration is using a constant value (ie. VALUE = "value")
				string classicKeyName = Convert.ToString(fieldInfo.GetRawConstantValue()).Trim().ToLowerInvariant();

        // check whether or not field "is name field"...
        var nameFieldAttribute = fieldInfo.GetCustomAttribute<IsNameFieldAttribute>();
        // A name field adds both its classic key and its directory key.
        bool isNameField = ((nameFieldAttribute != null) && (nameFieldAttribute.IsNameField));
        if (isNameField)
        {
          _nameFields.Add(classicKeyName);
        }

        // record base classic-token to Signature 365 mapping...
				Signature365MappingAttribute signature365Mapping = fieldInfo.GetCustomAttribute<Signature365MappingAttribute>();
				if (signature365Mapping != null)
				{
					// Later types overwrite duplicate keys, so the last mapping added wins.
					_tokenLookup[classicKeyName] = signature365Mapping.MappedName;
				}

				// potentially also register an alternative mapping from AD to the Signature 365 value...
				ActiveDirectoryMappingAttribute activeDirectoryMapping = fieldInfo.GetCustomAttribute<ActiveDirectoryMappingAttribute>();
				if (activeDirectoryMapping != null)
				{
					// Directory keys are lower case too, so lookups ignore case.
					string activeDirectoryKeyName = activeDirectoryMapping.MappedName.ToLowerInvariant();
					if (signature365Mapping != null)
					{
						_tokenLookup[activeDirectoryKeyName] = signature365Mapping.MappedName;
					}

          if (isNameField)
          {
            _nameFields.Add(activeDirectoryKeyName);
          }
				}
			}

			return this;
		}

		public string LookupToken (string classicName, bool convertIndexer)
		{
			Guard.NotNull("classicName", classicName);

			string result = null;

			// trim leading and trailing whitespace before converting to lowercase...
			string classicRootName = classicName.Trim().ToLowerInvariant();

			string mappedToken;
			// An exact match is tried first, before any prefix search.
			if (_tokenLookup.TryGetValue(classicRootName, out mappedToken))
			{
				result = mappedToken;
			}
			else
			{
				// otherwise, look for a token that the name starts with...
				foreach (KeyValuePair<string, string> kvp in _tokenLookup)
				{
					// The prefix search follows dictionary order, so when several keys fit, which
					// one wins is not set.
					if (classicRootName.StartsWith(kvp.Key, StringComparison.Ordinal))
					{
						// take the rest of the loose extension name as-is...
						string classicLooseRootName = classicName.Trim().Substring(kvp.Key.Length);
						result = kvp.Value + classicLooseRootName;
						break;
					}
				}

				if (result != null)
				{
					// an attribute like extensionAttribute11(PAGER) must be converted to extensionAttribute11["PAGER"]...
					if (convertIndexer && (result.EndsWith(")")))
					{
						int paramStart = result.LastIndexOf("(");
						if (paramStart != -1)
						{
							// Two is taken off for the two brackets: in "X(PAGER)" the opening
							// bracket is at 1 and the length is 8, which gives 5, "PAGER".
							int paramLength = result.Length - paramStart - 2;
							// "X(PAGER)" becomes X["PAGER"]; the suffix is copied as it is, with
							// quotes added around it.
							result = result.Substring(0, paramStart) + "[\"" + result.Substring(paramStart + 1, paramLength) + "\"]";
						}
					}
				}
			}

			return result;
		}

    public bool IsNameField (string name)
    {
      Guard.NotNull("name", name);

      // trim leading and trailing whitespace before converting to lowercase...
      string checkName = name.Trim().ToLowerInvariant();

      // Case and surrounding spaces are ignored, matching how the names were stored.
      return _nameFields.Contains(checkName);
    }
	}
}
