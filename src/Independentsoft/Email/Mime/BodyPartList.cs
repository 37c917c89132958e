/*
 * A generic List of body parts whose extra Add overload wraps an attachment in a new BodyPart.
 */
using System.Collections.Generic;

namespace Independentsoft.Email.Mime
{
	/// <summary>
	/// Provides a body part collection that helps organize body parts within MIME.
	/// </summary>
	public class BodyPartList : List<BodyPart>
	{
		public void Add(Attachment attachment)
		{
			base.Add(new BodyPart(attachment));
		}
	}
}
