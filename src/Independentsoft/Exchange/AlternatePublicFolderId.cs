namespace Independentsoft.Exchange
{
    /// <summary>
    /// Specifies the folder identifier format.
    /// </summary>
    public class AlternatePublicFolderId : SourceId
    {
        private string folderId;
        /// <summary>
        /// EntryId is used unless the constructor or the Format setter supplies another format.
        /// </summary>
        private IdFormat format = IdFormat.EntryId;


        /// <summary>
        /// Initializes a new instance of the AlternatePublicFolderId class.
        /// </summary>
        public AlternatePublicFolderId()
        {

        }


        /// <summary>
        /// Initializes a new instance of the AlternatePublicFolderId class.
        /// </summary>
        /// <param name="format">A source identifier format.</param>
        /// <param name="folderId">A folder identifier to convert.</param>
        public AlternatePublicFolderId(IdFormat format, string folderId)
        {
            this.format = format;
            this.folderId = folderId;
        }


        internal override string ToXml()
        {
            string attributes = "";

            // Format is always emitted. FolderId is omitted when null, which produces an element
            // with only a Format attribute. The value is escaped because it goes inside a
            // double-quoted attribute.
            attributes += " Format=\"" + EnumUtil.ParseIdFormat(format) + "\"";

            if (folderId != null)
            {
                attributes += " FolderId=\"" + Util.EncodeEscapeCharacters(folderId) + "\"";
            }

            return "<t:AlternatePublicFolderId" + attributes + "/>";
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
        /// Gets or sets a folder identifier to convert.
        /// </summary>
        public string FolderId
        {
            get { return folderId; }
            set { folderId = value; }
        }
    }
}
