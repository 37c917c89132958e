/*
 * Names something that uses a template (a user, a group, another template, or a type given
 * directly), holding an immutable type and the source's Name as read at construction. Equals is
 * not overridden, so list lookups such as TopLevelTemplate's Contains compare instances by
 * reference.
 */
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class TemplateUser
    {
        internal TemplateUser(TemplateUserType type, string displayName)
        {
            Type = type;
            DisplayName = displayName;
        }

        internal TemplateUser(User user)
        {
            Type = TemplateUserType.User;
            DisplayName = user.Name;
        }

        internal TemplateUser(UserGroup group)
        {
            Type = TemplateUserType.Group;
            DisplayName = group.Name;
        }

        internal TemplateUser(Template template)
        {
            Type = TemplateUserType.Template;
            DisplayName = template.Name;
        }

        public TemplateUserType Type { get; }
        public string DisplayName { get; }
    }
}
