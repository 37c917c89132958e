/*
 * Names an attachment on the server: its id plus, when the server gives them, the id and change
 * key of the item it belongs to. Read from an AttachmentId element.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
    public class AttachmentId
    {
        private string id;
        private string rootItemId;
        private string rootItemChangeKey;

        public AttachmentId()
        {
        }

        public AttachmentId(string id)
        {
            this.id = id;
        }

        internal AttachmentId(XmlTextReader reader)
        {
            id = reader.GetAttribute("Id");
            rootItemId = reader.GetAttribute("RootItemId");
            rootItemChangeKey = reader.GetAttribute("RootItemChangeKey");
        }

        public override string ToString()
        {
            return id;
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string RootItemId
        {
            get { return rootItemId; }
        }

        public string RootItemChangeKey
        {
            get { return rootItemChangeKey; }
        }
    }
}
