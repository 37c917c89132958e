/*
 * Template content format; no member is zero, so default(TemplateFormat) has no name.
 */
namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    public enum TemplateFormat
    {
        HTML = 1,
        PlainText = 2
    }
}
