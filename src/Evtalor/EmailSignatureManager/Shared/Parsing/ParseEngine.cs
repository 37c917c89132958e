/*
 * Which template parser to use, with Classic as the zero default.
 */
namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    public enum ParseEngine
    {
        Classic = 0,
        Scriban = 1,
        ConvertToScriban = 2
    }
}
