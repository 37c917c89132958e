/*
 * Abstract base for events, exposing a read-only watermark whose field only code in this assembly
 * can set.
 */
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using NodaTime;
using NodaTime.Text;

namespace Independentsoft.Exchange
{
	public abstract class Event
	{
		internal string watermark;

		public string Watermark
		{
			get { return watermark; }
		}
	}
}
