/*
 * The Web protocol of an Autodiscover account: the internal and external Outlook Web App access it
 * offers.
 */
namespace Independentsoft.Exchange.Autodiscover
{
    public class WebProtocol
    {
        private InternalAccess internalAccess;
        private ExternalAccess externalAccess;

        public WebProtocol()
        {
        }

        public InternalAccess InternalAccess
        {
            get { return internalAccess; }
            set { internalAccess = value; }
        }

        public ExternalAccess ExternalAccess
        {
            get { return externalAccess; }
            set { externalAccess = value; }
        }
    }
}
