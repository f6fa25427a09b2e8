using System;
using System.Collections.Generic;
using System.Security.Principal;
using Common;

namespace DataObjects
{
    /// <summary>
    /// Role
    /// </summary>
    /// <remarks>
    /// A role: its name, its set of permissions and the users allowed to take it.
    /// Role is to Permission and PermissionSet what Roles is to Permissions and PermissionsSet.
    /// </remarks>
    public class Role : BaseDataObjects
    {
        #region Properties

        private Guid id = Guid.Empty;
        private long dbVersion;
        private State state = State.Active;
        private string name = String.Empty;
        private PermissionSet permissionSet = new PermissionSet();
        private IList<SecurityIdentifier> allowedUsers = new List<SecurityIdentifier>();

        public virtual Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        public virtual long DBVersion
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }

        public virtual State State
        {
            get { return state; }
            set { state = value; }
        }

        public virtual string Name
        {
            get { return name; }
            set { name = TruncateString(80, value, true, "Role - Name"); }
        }

        public virtual PermissionSet PermissionSet
        {
            get { return permissionSet; }
            set { permissionSet = value; }
        }

        public virtual IList<SecurityIdentifier> AllowedUsers
        {
            get { return allowedUsers; }
            set { allowedUsers = value; }
        }

        #endregion Properties

        public Role()
        {
        }
    }
}
