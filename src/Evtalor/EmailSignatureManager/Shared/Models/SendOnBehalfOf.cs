/*
 * Represents a user or group entry that has send-on-behalf-of signatures, built from a directory
 * object, checked again against the directory and stored as XML. Instances come from
 * FromDirectoryObject, which copies attribute-tagged properties by reflection through
 * AutoPopulate, or from Deserialise, which reads the element written by Serialise. Validate calls
 * LoadFromActiveDirectory and then PopulateFromDirectoryObject, sets IsValid and folds any name
 * change into IsChanged. The Signatures setter and changed names raise IsChanged, and
 * MarkUnchanged clears it; the constructors start each instance unchanged, with IsValid Unknown.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
  using System;
  using System.Diagnostics;
  using System.Reflection;
  using System.Xml;

  using RuntimeSupport;
  using RuntimeSupport.ActiveDirectory;
  using RuntimeSupport.ActiveDirectory.Attributes;
  using RuntimeSupport.Enumerations;
  using RuntimeSupport.Operations;

  using SmartAssembly.Attributes;

  using Shared.Enumerations;
  using Shared.Operations;

  [DebuggerDisplay("SendOnBehalfOf: {DisplayOrCommonName} ({ObjectType}, {Id}), IsChanged = {IsChanged}")]
  [DoNotObfuscateType, DoNotPruneType]
  public class SendOnBehalfOf : ADObjectBase
  {
    #region Fields

    private const string ELEMENT_NAME_ROOT = "SendOnBehalfOf";
    private const string ELEMENT_NAME_OBJECT_TYPE = "ObjectType";
    private const string ELEMENT_NAME_ID = "Id";
    private const string ELEMENT_NAME_DISPLAY_NAME = "DisplayName";
    private const string ELEMENT_NAME_COMMON_NAME = "CommonName";
    private const string ELEMENT_NAME_DISTINGUISHED_NAME = "DistinguishedName";
    private const string ELEMENT_NAME_SIGNATURES = "Signatures";

    /// <summary>
    /// Cache of this type's instance properties, filled on first use, shared by all instances and
    /// read only by IsPropertyPresentAndWriteable.
    /// </summary>
    private static PropertyInfo[] sThisTypeProperties;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string mSignatures;

    #endregion // #region Fields

    #region Constructors

    private SendOnBehalfOf(ADUser user) :
      base(user.Identifier, null)
    {
      this.ObjectType = SendOnBehalfObjectType.User;

      this.AutoPopulate(user);

      // Cleared after AutoPopulate, so a freshly built entry starts unchanged whatever values were
      // copied into it.
      this.IsChanged = false;
      this.IsValid = TripleState.Unknown;
    }

    private SendOnBehalfOf(ADGroup group)
      : base(group.Identifier, null)
    {
      this.ObjectType = SendOnBehalfObjectType.Group;

      this.AutoPopulate(group);

      this.IsChanged = false;
      this.IsValid = TripleState.Unknown;
    }

    /// <summary>
    /// Used by Deserialise, which fills the names and signatures itself after construction.
    /// </summary>
    SendOnBehalfOf(SendOnBehalfObjectType objectType, Guid identifier)
      : base(identifier, null)
    {      
      this.ObjectType = objectType;

      this.IsChanged = false;
      this.IsValid = TripleState.Unknown;
    }

    #endregion // #region Constructors

    #region Fetching Methods

    /// <summary>
    /// Dispatches on the runtime type; an object that is neither an ADUser nor an ADGroup,
    /// including null, yields null.
    /// </summary>
    public static SendOnBehalfOf FromDirectoryObject(ADDomainObjectBase obj)
    {
      if (obj is Evtalor.RuntimeSupport.ActiveDirectory.ADUser)
        return new SendOnBehalfOf((Evtalor.RuntimeSupport.ActiveDirectory.ADUser)obj);
      else if (obj is Evtalor.RuntimeSupport.ActiveDirectory.ADGroup)
        return new SendOnBehalfOf((Evtalor.RuntimeSupport.ActiveDirectory.ADGroup)obj);

      return null;
    }

    public static SendOnBehalfOf FromDirectoryObject(ADUser user)
    {
      return new SendOnBehalfOf(user);
    }

    public static SendOnBehalfOf FromDirectoryObject(ADGroup group)
    {
      return new SendOnBehalfOf(group);
    }

    /// <summary>
    /// Copies the directory fields again and raises IsChanged only if DisplayName, CommonName or
    /// DistinguishedName differs, ignoring case. For example, a DisplayName going from 'sales' to
    /// 'Sales' leaves IsChanged as it was. It never clears the flag.
    /// </summary>
    public void PopulateFromDirectoryObject(ADObjectBase obj)
    {
      string oldDn = this.DisplayName;
      string oldCn = this.CommonName;
      string oldDisplayName = this.DistinguishedName;

      this.AutoPopulate(obj);

      // Non-short-circuit & evaluates all three comparisons, and the flag is set when at least one
      // pair differs.
      if (!(String.Equals(oldDn, this.DisplayName, StringComparison.OrdinalIgnoreCase) &
        String.Equals(oldCn, this.CommonName, StringComparison.OrdinalIgnoreCase) &
        String.Equals(oldDisplayName, this.DistinguishedName, StringComparison.OrdinalIgnoreCase)))
      {
        this.IsChanged = true;
      }
    }

    /// <summary>
    /// Copies each source property that carries exactly one ActiveDirectoryFieldAttribute, provided
    /// this type has a writable property tagged with the same CanonicalName, and returns how many
    /// were copied. A property whose read or write throws is logged and skipped, so one bad field
    /// does not stop the rest.
    /// </summary>
    private Int32 AutoPopulate(ADObjectBase source)
    {
      Int32 i = 0;
      Type sourceType = source.GetType();
      PropertyInfo[] sourceProperties = sourceType.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

      if (sourceProperties != null && sourceProperties.Length > 0)
      {
        foreach (PropertyInfo sourceProperty in sourceProperties)
        {
          Object[] attributes = sourceProperty.GetCustomAttributes(typeof(ActiveDirectoryFieldAttribute), false);

          if (attributes != null && attributes.Length == 1)
          {
            ActiveDirectoryFieldAttribute attribute =
              (ActiveDirectoryFieldAttribute)attributes[0];

            try
            {
              if (IsPropertyPresentAndWriteable(attribute))
              {
                Object value = sourceProperty.GetValue(source, null);

                sourceProperty.SetValue(this, value, null);
                i += 1;
              }
            }
            catch (Exception ex)
            {
              ApplicationLog.WriteLine(ReportLogLevel.Error, true, "Failed to auto-populate attribute '{0}'",
                attribute.DisplayName);
              ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.Ignorable);
            }
          }
        }
      }

      // DomainName is computed again after copying, so it follows whatever DistinguishedName the
      // source supplied.
      this.DomainName = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(this.DistinguishedName);

      return i;
    }

    /// <summary>
    /// Returns CanWrite of the first property of this type whose single
    /// ActiveDirectoryFieldAttribute has the given CanonicalName, or false when no property
    /// matches.
    /// </summary>
    private static Boolean IsPropertyPresentAndWriteable(ActiveDirectoryFieldAttribute attribute)
    {
      Boolean foundProperty = false;

      // The reflection result is computed once and reused by every later call.
      if (sThisTypeProperties == null)
      {
        sThisTypeProperties = typeof(SendOnBehalfOf).GetProperties(
          BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
      }
      if (sThisTypeProperties != null)
      {
        foreach (PropertyInfo thisProperty in sThisTypeProperties)
        {
          Object[] thisAttributes = thisProperty.GetCustomAttributes(typeof(ActiveDirectoryFieldAttribute), false);

          if (thisAttributes != null && thisAttributes.Length == 1)
          {
            ActiveDirectoryFieldAttribute thisAttribute =
              (ActiveDirectoryFieldAttribute)thisAttributes[0];

            if (attribute.CanonicalName == thisAttribute.CanonicalName)
            {
              foundProperty = thisProperty.CanWrite;
              break;
            }
          }
        }
      }

      return foundProperty;
    }

    /// <summary>
    /// Carries over only Signatures; going through the setter raises IsChanged when the value
    /// differs.
    /// </summary>
    public void UpdateFromExisting(SendOnBehalfOf basis)
    {
      this.Signatures = basis.Signatures;
    }

    /// <summary>
    /// Tries a lookup by Identifier in the domain taken from DistinguishedName, then falls back to
    /// a lookup by DistinguishedName alone. Either lookup that throws is logged as ignorable, not
    /// rethrown. The method returns null when both lookups fail or when ObjectType is neither User
    /// nor Group.
    /// </summary>
    public ADObjectBase LoadFromActiveDirectory()
    {
      ADObjectBase o = null;
      SignSharedOperation operation = new SignSharedOperation("SendOnBehalfOf.LoadFromActiveDirectory");

      using (AuditedBlock block = new AuditedBlock(operation))
      {
        if (this.ObjectType == SendOnBehalfObjectType.User)
        {
          block.WriteLine("Loading the domain object for user '{0}'...", this.DisplayName);

          if (o == null)
          {
            try
            {
              String s = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(this.DistinguishedName);

              o = ADUser.GetUserFromObjectId(this.Identifier, null, s);
            }
            catch (Exception ex)
            {
              ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Ignorable);
            }
          }
          // Reached with o still null only when the lookup by id returned null or threw.
          if (o == null)
          {
            try
            {
              o = ADUser.GetUserFromDistinguishedName(this.DistinguishedName);
            }
            catch (Exception ex)
            {
              ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Ignorable);
            }
          }
        }
        else if (this.ObjectType == SendOnBehalfObjectType.Group)
        {
          block.WriteLine("Loading the domain object for user group '{0}'...", this.DisplayName);

          if (o == null)
          {
            try
            {
              String s = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(this.DistinguishedName);

              o = ADGroup.GetGroupFromObjectId(this.Identifier, null, s);
            }
            catch (Exception ex)
            {
              ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Ignorable);
            }
          }
          if (o == null)
          {
            try
            {
              o = ADGroup.GetGroupFromDistinguishedName(this.DistinguishedName);
            }
            catch (Exception ex)
            {
              ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Ignorable);
            }
          }
        }
        else
        {
          block.WriteLine("ERROR: Unknown object type for '{0}'", this.DisplayName);
        }
      }

      return o;
    }

    /// <summary>
    /// Returns Invalid when no directory object is found or loading throws,
    /// UpdatedFromActiveDirectory when a name changed, and Valid otherwise; IsValid is set to
    /// match.
    /// </summary>
    public ValidateObjectResult Validate()
    {
      ValidateObjectResult r = ValidateObjectResult.Valid;
      SignSharedOperation operation = new SignSharedOperation("SendOnBehalfOf.Validate");

      using (AuditedBlock block = new AuditedBlock(operation))
      {
        block.WriteLine("Validating send-on-behalf of '{0}' ({1})...", this.Name, this.DistinguishedName);

        // The earlier IsChanged is saved and cleared, so after PopulateFromDirectoryObject the
        // flag shows only whether the directory changed a name, and that picks the result.
        Boolean isChanged = this.IsChanged;

        this.IsChanged = false;
        this.IsValid = TripleState.Unknown;

        try
        {
          ADObjectBase o = this.LoadFromActiveDirectory();

          if (o != null)
          {
            this.PopulateFromDirectoryObject(o);
            this.IsValid = TripleState.True;

            r = this.IsChanged ? ValidateObjectResult.UpdatedFromActiveDirectory : ValidateObjectResult.Valid;
          }
          else
          {
            this.IsValid = TripleState.False;

            r = ValidateObjectResult.Invalid;
          }
        }
        catch (Exception ex)
        {
          ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Ignorable);

          this.IsValid = TripleState.False;

          r = ValidateObjectResult.Invalid;
        }
        finally
        {
          // Restores the saved flag by OR, so a pending change such as an edited Signatures
          // survives validation even when the result is Valid.
          this.IsChanged |= isChanged;
        }

        block.SetReturnValue(r.ToEnglishName());
      }

      return r;
    }

    #endregion // #region Fetching Methods

    /// <summary>
    /// Writes one SendOnBehalfOf element holding the type, id and names; the Signatures child is
    /// added only when writeSignatures is true, so the output may lack it.
    /// </summary>
    internal void Serialise(XmlWriter writer, Boolean writeSignatures)
    {
      writer.WriteStartElement(ELEMENT_NAME_ROOT);
      writer.WriteElementString(ELEMENT_NAME_OBJECT_TYPE, this.ObjectType);
      writer.WriteElementString(ELEMENT_NAME_ID, this.Id);
      writer.WriteElementString(ELEMENT_NAME_DISPLAY_NAME, this.DisplayName);
      writer.WriteElementString(ELEMENT_NAME_COMMON_NAME, this.CommonName);
      writer.WriteElementString(ELEMENT_NAME_DISTINGUISHED_NAME, this.DistinguishedName);

      if (writeSignatures)
      {
        writer.WriteElementString(ELEMENT_NAME_SIGNATURES, this.mSignatures, cleanseString: true);
      }

      writer.WriteEndElement();
    }

    /// <summary>
    /// Reads an entry written by Serialise; null for a node that is not an entry or has no usable identifier.
    /// </summary>
    internal static SendOnBehalfOf Deserialise(XmlNode node)
    {
      if (node == null || node.NodeType != XmlNodeType.Element || node.Name != ELEMENT_NAME_ROOT)
      {
        return null;
      }

      // A missing child element reads as null instead of throwing.
      String Text(String name) => node[name]?.InnerText;

      String id = Text(ELEMENT_NAME_ID);
      if (String.IsNullOrWhiteSpace(id))
      {
        return null;
      }

      // default(SendOnBehalfObjectType) is passed as the fallback for this value.
      SendOnBehalfObjectType objectType = Text(ELEMENT_NAME_OBJECT_TYPE).DeserialiseCaseInsensitive(default(SendOnBehalfObjectType));
      SendOnBehalfOf item = new SendOnBehalfOf(objectType, Utilities.ConvertIdToGuid(id))
      {
        DisplayName = Text(ELEMENT_NAME_DISPLAY_NAME),
        CommonName = Text(ELEMENT_NAME_COMMON_NAME),
        DistinguishedName = Text(ELEMENT_NAME_DISTINGUISHED_NAME),
      };
      // Assigned to the field and not through the Signatures setter, so reading does not raise
      // IsChanged; MarkUnchanged then clears the flag whatever the initializer set.
      item.mSignatures = Text(ELEMENT_NAME_SIGNATURES);
      item.MarkUnchanged();

      return item;
    }

    internal virtual void MarkUnchanged()
    {
      this.IsChanged = false;
    }

    #region Properties

    /// <summary>
    /// Gets the type of directory object of this send-on-behalf-of object.
    /// </summary>
    public SendOnBehalfObjectType ObjectType { get; private set; }

    /// <summary>
    /// Text form of Identifier from Utilities.ConvertGuidToId; null when Identifier is Guid.Empty.
    /// </summary>
    public String Id
    {
      get
      {
        String text = null;

        if (this.Identifier != Guid.Empty)
        {
          text = Utilities.ConvertGuidToId(this.Identifier);
        }

        return text;
      }
    }

    /// <summary>
    /// Gets the display text for this collection item.
    /// </summary>
    public String DisplayText
    {
      get
      {
        return this.DisplayOrCommonName;
      }
    }

    /// <summary>Gets or sets the signatures for this send-on-behalf-of object.</summary>
    public String Signatures
    {
      [DebuggerStepThrough]
      get
      {
        return this.mSignatures;
      }
      internal set
      {
        // Ordinal comparison: assigning an equal string leaves IsChanged untouched, while any
        // difference, including null against empty, raises it.
        if (value != this.mSignatures)
        {
          this.mSignatures = value;

          this.IsChanged = true;
        }
      }
    }

    /// <summary>
    /// Lowered only by the constructors, MarkUnchanged and the temporary reset inside Validate.
    /// </summary>
    public Boolean IsChanged { get; private set; }

    /// <summary>Determines whether this definition is valid, i.e. its destination user still exists on Active Directory.</summary>
    public TripleState IsValid { get; private set; }
    
    #endregion // #region Properties
  }
}
