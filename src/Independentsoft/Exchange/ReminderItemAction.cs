using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a reminder action object.
    /// </summary>
    public class ReminderItemAction
    {
        private ReminderActionType type;
        private ItemId itemId;
        /// <summary>
        /// DateTime.MinValue marks "no new time", so the element is sent only when a later time is
        /// set.
        /// </summary>
        private DateTime newReminderTime = DateTime.MinValue;

        /// <summary>
        /// Initializes a new instance of the ReminderItemAction class.
        /// </summary>
        public ReminderItemAction()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the ReminderItemAction class with the specified item id.
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="type"></param>
        public ReminderItemAction(ItemId itemId, ReminderActionType type)
        {
            this.itemId = itemId;
            this.type = type;
        }

        /// <summary>
        /// Initializes a new instance of the ReminderItemAction class with the specified item id and new reminder time.
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="type"></param>
        /// <param name="newReminderTime"></param>
        public ReminderItemAction(ItemId itemId, ReminderActionType type, DateTime newReminderTime)
        {
            this.itemId = itemId;
            this.type = type;
            this.newReminderTime = newReminderTime;
        }

        /// <summary>
        /// Builds one ReminderItemAction element: the action type, then the item id, then an
        /// optional new time.
        /// </summary>
        internal string ToXml()
        {
            string xml = "<t:ReminderItemAction>";
            xml += "<t:ActionType>" + EnumUtil.ParseReminderActionType(type) + "</t:ActionType>";
            // itemId must be set before this call; ToXml is called on it directly.
            xml += itemId.ToXml();

            // Only times later than DateTime.MinValue are sent, so a default time leaves
            // NewReminderTime out.
            if (newReminderTime.CompareTo(DateTime.MinValue) > 0)
            {
                // Written in the schema date-time format, independent of the current culture.
                xml += "<t:NewReminderTime>" + newReminderTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:NewReminderTime>";
            }

            xml += "</t:ReminderItemAction>";

            return xml;
        }

        /// <summary>
        /// Gets or sets the reminder action type.
        /// </summary>
        public ReminderActionType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Gets or sets the Exchange service identifier for a reminder item or a list object that the reminder arises from.
        /// </summary>
        public ItemId ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }

        /// <summary>
        /// Gets or sets the time that the reminder remains in effect before the reminder expires.
        /// </summary>
        public DateTime NewReminderTime
        {
            get { return newReminderTime; }
            set { newReminderTime = value; }
        }
    }
}
