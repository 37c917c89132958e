/*
 * Read-only record of a task suggested by the server, parsed from a TaskSuggestion element: the
 * suggested text, its Position and the e-mail users named as assignees. Only the reader
 * constructor fills it in; the public constructor keeps the defaults.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class TaskSuggestion
    {
		/// <summary>
		/// Defaults: no text, Position.Other and an empty assignee list. These remain whenever the
		/// matching elements are absent.
		/// </summary>
		private string task = null;
		private Position position = Position.Other;
		private IList<EmailUser> assignees = new List<EmailUser>();
		
		public TaskSuggestion()
        {
        }

		internal TaskSuggestion(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
				if(reader.IsStartElement() && reader.LocalName == "Position" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string tmp = reader.ReadString();

					// Empty Position text keeps Position.Other.
					if(tmp != null && tmp.Length > 0)
					{
						position = EnumUtil.ParsePosition(tmp);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "TaskString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					task = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "Assignees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// Collects every EmailUser until the Assignees end tag, or stops at once on an
					// empty Assignees element. Control then reaches the outer exit test, which
					// only matches TaskSuggestion, and the outer Read moves past Assignees.
					while(true)
					{
						if(reader.IsStartElement() && reader.LocalName == "EmailUser" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
						{
							EmailUser emailUser = new EmailUser(reader);
							assignees.Add(emailUser);
						}
						
						if(reader.LocalName == "Assignees" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}

				if(reader.LocalName == "TaskSuggestion" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

		public Position Position
		{
			get 
			{ 
				return position; 
			}
		}

		public string Task
		{
			get 
			{ 
				return task; 
			}
		}

		/// <summary>
		/// Returns the live list, so changes a caller makes show up in this object.
		/// </summary>
		public IList<EmailUser> Assignees
		{
			get 
			{ 
				return assignees; 
			}
		}

		/// <summary>
		/// Falls back to the base object text when no suggestion text was parsed.
		/// </summary>
		public override string ToString()
		{
			if(task != null)
			{
				return task;
			}
			else
			{
				return base.ToString();
			}
		}
	}
}
