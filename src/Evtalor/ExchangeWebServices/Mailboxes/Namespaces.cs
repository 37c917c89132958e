// The namespaces below are named in using directives (EWSServerExtensions.cs, IEWSObjectExtensions.cs)
// but no type of the first commit lives in them; declaring them lets those directives resolve.
namespace Evtalor.ExchangeWebServices.Mailboxes
{
}

namespace Evtalor.ExchangeWebServices.Permissions
{
}

// Named in using directives of MsalUtilities.cs and System/ExceptionExtensions.cs; nothing there
// uses a type from them.
namespace Evtalor.RuntimeSupport.Tests
{
}

namespace Evtalor.Cryptography.Embedded
{
}
