namespace Independentsoft.Exchange
{
    /// <summary>
    /// Specifies the item identifier an old item identifier refers to.
    /// </summary>
    public class AlternatePublicFolderItemId : SourceId
    {
        private string folderId;
        private string itemId;
        /// <summary>
        /// EntryId is used unless the constructor or the Format setter supplies another format.
        /// </summary>
        private IdFormat format = IdFormat.EntryId;


        /// <summary>
        /// Initializes a new instance of the AlternatePublicFolderItemId class.
        /// </summary>
        public AlternatePublicFolderItemId()
        {

        }


        /// <summary>
        /// Initializes a new instance of the AlternatePublicFolderItemId class.
        /// </summary>
        /// <param name="format">Specifies the identifier format.</param>
        /// <param name="folderId">A folder identifier of a public folder that contains the item in the old identifier format.</param>
        /// <param name="itemId">An identifier of an item in the old identifier format.</param>
        public AlternatePublicFolderItemId(IdFormat format, string folderId, string itemId)
        {
            this.format = format;
            this.folderId = folderId;
            this.itemId = itemId;
        }


        internal override string ToXml()
        {
            string attributes = "";

            // Format is always emitted. FolderId and ItemId are each left out independently when
            // null, so either attribute may appear without the other. Values are escaped because
            // they are placed inside double-quoted attributes.
            attributes += " Format=\"" + EnumUtil.ParseIdFormat(format) + "\"";

            if (folderId != null)
            {
                attributes += " FolderId=\"" + Util.EncodeEscapeCharacters(folderId) + "\"";
            }

            if (itemId != null)
            {
                attributes += " ItemId=\"" + Util.EncodeEscapeCharacters(itemId) + "\"";
            }

            // Attribute order is fixed: Format, then FolderId, then ItemId.
            return "<t:AlternatePublicFolderItemId" + attributes + "/>";
        }


        /// <summary>
        /// Gets or sets a source identifier format.
        /// </summary>
        public IdFormat Format
        {
            get { return format; }
            set { format = value; }
        }


        /// <summary>
        /// Represents a folder identifier of a public folder that contains the item in the old identifier format.
        /// </summary>
        public string FolderId
        {
            get { return folderId; }
            set { folderId = value; }
        }


        /// <summary>
        ///  Represents an identifier of an item in the old identifier format.
        /// </summary>
        public string ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }
    }
}
