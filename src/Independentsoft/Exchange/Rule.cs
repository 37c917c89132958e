/*
 * Models one mailbox rule and converts it between the server's XML and this object. Parse walks a
 * Rule element in the types namespace, reading scalar children directly. It hands Conditions,
 * Exceptions and Actions to their own classes, which read their subtrees from the same reader.
 * ToXml writes the rule back with t:-prefixed elements in a fixed order: id, name, priority,
 * enabled flag, the two error flags, then conditions, exceptions and actions.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a rule that defines the actions that will be performed on a message or folder based on specific criteria.
	/// </summary>
	public class Rule
	{
		private string id;
		private string displayName;
		/// <summary>
		/// Defaults of priority 1 and enabled true stand when the matching elements are missing,
		/// and ToXml writes them for a newly built rule.
		/// </summary>
		private int priority = 1;
		private bool isEnabled = true;
		private bool isNotSupported;
		private bool isInError;
		private RuleConditions conditions;
		private RuleExceptions exceptions;
		private RuleActions actions;

		/// <summary>
		/// Initializes a new instance of the Rule class.
		/// </summary>
		public Rule()
		{
		}

		internal Rule(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{  
			// Each pass checks the current node, then moves one node forward; the loop stops only
			// on the Rule end tag or an empty Rule element in the types namespace.
			while(true)
			{
				if (reader.IsStartElement() && reader.LocalName == "RuleId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					id = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
					displayName = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "Priority" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string attribute = reader.ReadString();

                    if (attribute != null && attribute.Length > 0)
                    {
                        // Parsed with the invariant culture, e.g. "2" gives 2; non-numeric text
                        // throws FormatException.
                        priority = int.Parse(attribute, CultureInfo.InvariantCulture);
                    }
				}
				else if (reader.IsStartElement() && reader.LocalName == "IsEnabled" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string enabled = reader.ReadString();
					
					if(enabled != null && enabled.Length > 0)
					{
						// bool.Parse accepts true or false in any case and throws FormatException
						// for other text.
						isEnabled = bool.Parse(enabled);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "IsNotSupported" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string notSupported = reader.ReadString();
					
					if(notSupported != null && notSupported.Length > 0)
					{
						isNotSupported = bool.Parse(notSupported);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "IsInError" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string error = reader.ReadString();
					
					if(error != null && error.Length > 0)
					{
						isInError = bool.Parse(error);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "Conditions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// The sub-parser starts on this element and leaves the reader where it
					// finished; the end check and Read below then continue from that node.
					conditions = new RuleConditions(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "Exceptions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					exceptions = new RuleExceptions(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "Actions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					actions = new RuleActions(reader);
				}

				if(reader.LocalName == "Rule" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					if(reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
						break;
				}
				
				reader.Read();
			}
		}

		internal string ToXml()
		{
			string retval =  "<t:Rule>";

			if(id != null)
			{
				retval = retval + "<t:RuleId>" + Util.EncodeEscapeCharacters(id) + "</t:RuleId>";
			}

			if(displayName != null)
			{
				retval = retval + "<t:DisplayName>" + Util.EncodeEscapeCharacters(displayName) + "</t:DisplayName>";
			}

			// Priority is written for every value except Int32.MinValue, so setting that value is
			// the only way to leave the element out.
			if(priority > Int32.MinValue)
			{
				retval = retval + "<t:Priority>" + priority.ToString() + "</t:Priority>";
			}

			// IsEnabled is always written, while the two error flags below appear only when true.
			if(isEnabled)
			{
				retval = retval + "<t:IsEnabled>true</t:IsEnabled>";
			}
			else
			{
				retval = retval + "<t:IsEnabled>false</t:IsEnabled>";
			}

			if(isNotSupported)
			{
				retval = retval + "<t:IsNotSupported>true</t:IsNotSupported>";
			}

			if(isInError)
			{
				retval = retval + "<t:IsInError>true</t:IsInError>";
			}

			// Null parts are skipped; each present part writes its own element through its ToXml.
			if(conditions != null)
			{
				retval = retval + conditions.ToXml();
			}

			if(exceptions != null)
			{
				retval = retval + exceptions.ToXml();
			}

			if(actions != null)
			{
				retval = retval + actions.ToXml();
			}

			// Example: a new rule with only DisplayName "Move" gives
			// <t:Rule><t:DisplayName>Move</t:DisplayName><t:Priority>1</t:Priority><t:IsEnabled>true</t:IsEnabled></t:Rule>.
			retval = retval + "</t:Rule>";

			return retval;
		}

		/// <summary>
		/// Gets the identifier of the rule.
		/// </summary>
		public string Id
		{
			get{return id;}
			// A non-null value is written as RuleId by ToXml; a newly built rule has none.
			set{id = value;}
		}

		/// <summary>
		/// Gets or sets the display name. It must not be null or empty and must be unique for each rule.
		/// </summary>
		public string DisplayName
		{
			get{return displayName;}
			set{displayName = value;}
		}

		/// <summary>
		/// Gets or sets the priority (relative to other rules). Higher priorities are run before lower priorities.
		/// </summary>
		public int Priority
		{
			get{return priority;}
			set{priority = value;}
		}

		/// <summary>
		///  Gets or sets value that indicated whether the rule is enabled.
		/// </summary>
		public bool IsEnabled
		{
			get{return isEnabled;}
			set{isEnabled = value;}
		}

		/// <summary>
		/// Gets value that indicates whether the Exchange server supports the type of actions described in the rule. 
		/// If actions are not supported, the server does not process the rule. 
		/// </summary>
		public bool IsNotSupported
		{
			get{return isNotSupported;}
			// Filled by Parse from the server's value; ToXml writes it back only when true.
			set{isNotSupported = value;}
		}

		/// <summary>
		/// Gets value that indicates whether the rule is out of date and needs to be rebuilt. 
		/// </summary>
		public bool IsInError
		{
			get{return isInError;}
			set{isInError = value;}
		}

		/// <summary>
		/// Gets or sets the conditions that determine whether the rule should be run on a message.
		/// </summary>
		public RuleConditions Conditions
		{
			get{return conditions;}
			set{conditions = value;}
		}

		/// <summary>
		/// Gets or sets the exceptions that determine whether the rule should be run on a message, similar to the Conditions element. 
		/// If the exception conditions are met, the rule will not be run on the given message. 
		/// </summary>
		public RuleExceptions Exceptions
		{
			get{return exceptions;}
			set{exceptions = value;}
		}

		/// <summary>
		/// Gets or sets the actions to be taken if all of the conditions are met.
		/// </summary>
		public RuleActions Actions
		{
			get{return actions;}
			set{actions = value;}
		}
	}
}
