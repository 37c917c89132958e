/*
 * One name and value pair of a message header; ToString joins the name and value with a colon.
 */
namespace Independentsoft.Exchange
{
	public class InternetMessageHeader
	{
		private string name;
		private string val;

		public InternetMessageHeader()
		{
		}
		
		public InternetMessageHeader(string name, string value)
		{
			this.name = name;
			this.val = value;
		}

		/// <summary>
		/// No space follows the colon. Name "Subject" with value "Hi" gives "Subject:Hi", a null
		/// value gives "Subject:", and a null name gives "" even if a value is set.
		/// </summary>
		public override string ToString()
		{
			string val = "";

			if(name != null)
			{
				val = val + name + ":";

				if(this.val != null)
				{
					val += this.val;
				}
			}

			return val;
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Value
		{
			get
			{
				return val;
			}
			set
			{
				val = value;
			}
		}
	}
}
