/*
 * Whether an entry belongs to a template, a user or a group.
 */
namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    public enum TemplateUserType
    {
        Template = 0,

        User = 1,

        Group = 2
    }
}
