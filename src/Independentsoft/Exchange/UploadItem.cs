/*
 * Describes one item to upload: its data as a string, an optional parent folder and item id, a
 * create action and an associated flag. Constructors fill the data from a file path, from a stream
 * starting at its current position, or from a byte array, decoding the bytes as ASCII. Each
 * overload taking a FolderId runs the matching constructor first and then stores the folder. ToXml
 * writes an Item element whose CreateAction attribute is always present, with IsAssociated only
 * when true. The ParentFolderId, ItemId and Data children follow in that order, each only when
 * non-null.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Text;

namespace Independentsoft.Exchange
{
    public class UploadItem
    {
        private ItemId itemId;
        private FolderId parentFolderId;
        private string data;
        private CreateAction createAction;
        private bool isAssociated;

        /// <summary>
        /// Leaves data null, so ToXml omits the Data element until Data is set.
        /// </summary>
        public UploadItem()
        {
        }

        public UploadItem(string filePath)
        {
            FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            // The buffer is sized to the whole file; Read may return fewer bytes than asked, so
            // the loop keeps reading until the buffer is full or Read returns 0. A 10-byte file
            // read as 6 then 4 ends with total 10.
            byte[] buffer = new byte[stream.Length];
            int total = 0;
            int read;

            using (stream)
            {
                while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
                {
                    total += read;
                }
            }

            // Decoding only total bytes keeps any unread zero tail out of the string; under ASCII
            // each byte above 0x7F decodes to '?'.
            data = Encoding.ASCII.GetString(buffer, 0, total);
        }

        public UploadItem(string filePath, FolderId parentFolderId)
            : this(filePath) 
        {
            this.parentFolderId = parentFolderId;
        }

        public UploadItem(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Only the bytes from Position to Length are taken, so Length 100 at Position 40 gives
            // 60 bytes; Length and Position need a seekable stream, and the stream is left open
            // for the caller.
            byte[] buffer = new byte[stream.Length - stream.Position];
            int total = 0;
            int read;

            while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }

            data = Encoding.ASCII.GetString(buffer, 0, total);
        }

        public UploadItem(Stream stream, FolderId parentFolderId)
            : this(stream)
        {
            this.parentFolderId = parentFolderId;
        }

        public UploadItem(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            data = Encoding.ASCII.GetString(buffer, 0, buffer.Length);
        }

        public UploadItem(byte[] buffer, FolderId parentFolderId)
            : this(buffer)
        {
            this.parentFolderId = parentFolderId;
        }

        internal string ToXml()
        {
            // CreateAction is written even if never set, using the enum's default value.
            string attributes = " CreateAction=\"" + EnumUtil.ParseCreateAction(createAction) + "\"";

            if (isAssociated)
            {
                attributes += " IsAssociated=\"true\"";
            }

            string xml = "<t:Item" + attributes + ">";


            if (parentFolderId != null)
            {
                xml += parentFolderId.ToXml("t:ParentFolderId");
            }

            if (itemId != null)
            {
                xml += itemId.ToXml();
            }

            if (data != null)
            {
                xml = xml + "<t:Data>" + data + "</t:Data>";
            }

            xml += "</t:Item>";

            return xml;
        }

        /// <summary>
        /// Gets or set the ItemId element of the UploadItem complex type
        /// </summary>
        public ItemId ItemId
        {
            get
            {
                return itemId;
            }
            set
            {
                itemId = value;
            }
        }

        /// <summary>
        /// Gets or sets the ParentFolderId element of the UploadItem complex type
        /// </summary>
        public FolderId ParentFolderId
        {
            get
            {
                return parentFolderId;
            }
            set
            {
                parentFolderId = value;
            }
        }

        /// <summary>
        /// Gets or sets the Data element of the UploadItem complex type
        /// </summary>
        public string Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }

        /// <summary>
        /// Gets or sets the CreateAction attribute of the UploadItem complex type
        /// </summary>
        public CreateAction CreateAction
        {
            get
            {
                return createAction;
            }
            set
            {
                createAction = value;
            }
        }

        /// <summary>
        /// Gets or sets the IsAssociated attribute of the UploadItem complex type
        /// </summary>
        public bool IsAssociated
        {
            get
            {
                return isAssociated;
            }
            set
            {
                isAssociated = value;
            }
        }
    }
}
