/*
 * Holds User objects keyed by string id, built empty, row by row from a data reader, or from a
 * sequence. The untyped sequence form skips items that are not User. Import rewrites each user's
 * settings and template lists against the imported templates, then hands off to the base import.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Evtalor.Common;
using Evtalor.DataAccessShared;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class UserCollection : DataObjectCollectionBase<User, string>
    {
        #region Construction

        internal UserCollection()
        {
        }

        internal UserCollection(int capacity) : base(capacity)
        {
        }

        internal UserCollection(IDataReader reader)
        {
            while (reader.Read() == true)
            {
                User user = new User(reader);
                ProtectedAdd(user);
            }
        }

        public UserCollection(IEnumerable<User> collection)
        {
            ProtectedAddRange(collection);
        }

        public UserCollection(IEnumerable collection)
        {
            foreach (object item in collection)
            {
                User user = item as User;
                if (user != null)
                    ProtectedAdd(user);
            }
        }

        #endregion

        internal bool Import(DataChangeManager manager, TemplateCollection templates)
        {
            foreach (User user in this)
            {
                // Both values are replaced before base.Import runs, so the base import receives
                // the rewritten lists. Each setter marks a user changed only when its value
                // actually differs.
                user.Settings = DeploymentData.UpdateSettings(user.Settings, templates);
                user.Templates = DeploymentData.UpdateTemplateLists(user.Templates, templates);
            }

            return base.Import(manager);
        }
    }
}
