/*
 * Abstract base for response items that adds to Item only a settable reference to another item's
 * id; it does no parsing or writing of its own.
 */
namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a response item.
	/// </summary>
	public abstract class ResponseItem : Item
	{
        internal ItemId referenceItemId;

        /// <summary>
        /// Gets or sets the reference item id.
        /// </summary>
        public ItemId ReferenceItemId
        {
            get { return referenceItemId; }
            set { referenceItemId = value; }
        }

		protected ResponseItem() : base()
		{
		}
	}
}
