/*
 * Covers ServerConfig and the objects stored with it. Init fills defaults and a local Server. The
 * comparison against a VO decides whether listener or licensing settings changed, and the out flag
 * says whether the listener must restart. Saves go through SaveWithReturn, including a stale copy
 * whose server has a child. Other tests check the parent/child Server tree, with its role and
 * connection status, stale merges across both levels, refusal of a direct stale save, and Role and
 * Roles objects with their permission sets.
 */
using System;
using BusinessObjects;
using Common;
using DataObjects;
using LocksmithCore;
using Xunit;

namespace DataObjects.Tests
{
    [Collection("database")]
    public class ServerTests
    {
        [Fact]
        public void TheServerConfigurationIsInitializedComparedAndSaved()
        {
            ServerConfig config = new ServerConfig();
            // Init leaves the HDAP port at 3329 and creates a named Server that counts as a
            // Locksmith server.
            config.Init();
            Assert.Equal(3329, config.HdapConnectPortNumber);
            Assert.True(config.IsLocksmithServer());
            Assert.True(config.Server.IsLocksmithServer());
            Assert.False(config.IsReportOnly());
            Assert.False(string.IsNullOrEmpty(config.Server.Name));
            Assert.Contains("Server Configuration", config.BuildDebugInfoString());
            Assert.False(string.IsNullOrEmpty(config.DebugInfoString()));

            // The VO made from the config matches it, so no change is reported until the VO is
            // edited.
            ServerConfigVO changed = VOHelper.CreateServerConfigVO(config);
            bool restartListener;
            Assert.False(config.HasPortListenerConfigChanged(changed, out restartListener));
            Assert.False(config.HasLicensingConfigChanged(changed));
            changed.UseHdapListener = true;
            changed.LicenseServerPortNumber = config.LicenseServerPortNumber + 1;
            // Switching UseHdapListener on counts as a listener change without asking for a
            // restart, and a new license port counts as a licensing change.
            Assert.True(config.HasPortListenerConfigChanged(changed, out restartListener));
            Assert.False(restartListener);
            Assert.True(config.HasLicensingConfigChanged(changed));

            config.UseHdapListener = true;
            // Once the config itself uses HDAP, StartSSLListner returns true.
            Assert.True(config.StartSSLListner());
            changed.HdapAuthenticationMode = HdapAuthenticationMode.SslPassCode;
            // With the listener on in both, a different authentication mode returns false but sets
            // restartListener, and so does a different port below. The return value and the flag
            // report different kinds of change.
            Assert.False(config.HasPortListenerConfigChanged(changed, out restartListener));
            Assert.True(restartListener);
            changed.HdapAuthenticationMode = config.HdapAuthenticationMode;
            changed.HdapConnectPortNumber = 3330;
            Assert.False(config.HasPortListenerConfigChanged(changed, out restartListener));
            Assert.True(restartListener);

            // The license port edited in the VO is copied back into the config.
            config.CopyChangeFromUI(changed, false);
            Assert.Equal(changed.LicenseServerPortNumber, config.LicenseServerPortNumber);
            Guid policy = Guid.NewGuid();
            config.SetActivePolicy(policy);
            Assert.Equal(policy, config.ActiveHdapPolicyID);

            // SaveWithReturn hands back the stored object, whose ID is used to read it again.
            ServerConfig saved = (ServerConfig)config.SaveWithReturn();
            ServerConfig loaded = (ServerConfig)BaseDataObjects.Get(saved.ID, typeof(ServerConfig));
            Assert.Equal(policy, loaded.ActiveHdapPolicyID);
            Assert.Equal(config.Server.Name, loaded.Server.Name);
            // A config saved without a role set reads back as SERVER.
            Assert.Equal(ServerRole.SERVER, loaded.ServerRole);

            // a stale copy whose server has a child is merged into the fresh row and handed back stored
            loaded.Server.Children.Add(new Server { Name = "child-" + Guid.NewGuid() });
            // Saving first makes the child row exist before the two copies below are read.
            loaded.SaveWithReturn();
            ServerConfig stale = (ServerConfig)BaseDataObjects.Get(saved.ID, typeof(ServerConfig));
            ServerConfig fresh = (ServerConfig)BaseDataObjects.Get(saved.ID, typeof(ServerConfig));
            fresh.SmtpServer = "smtp.example.invalid";
            fresh.SaveWithReturn();
            stale.SmtpPort = 2525;
            // The stale save merges into the fresh row and returns an object that already holds
            // 2525. The child is still there once, not twice.
            ServerConfig retried = (ServerConfig)stale.SaveWithReturn();
            Assert.Equal(2525, retried.SmtpPort);
            ServerConfig reread = (ServerConfig)BaseDataObjects.Get(saved.ID, typeof(ServerConfig));
            Assert.Equal(2525, reread.SmtpPort);
            Assert.Single(reread.Server.Children);
        }

        [Fact]
        public void ServersHoldChildrenRoleAndConnectionStatus()
        {
            Server parent = new Server();
            parent.Name = "parent-" + Guid.NewGuid();
            Assert.True(parent.IsLocksmithServer());
            // A new server starts as NotPreviouslyConnected.
            Assert.Equal(ServerConnectionStatus.NotPreviouslyConnected, parent.ServerConnectionStatus);
            Server child = new Server();
            child.Name = "child-" + Guid.NewGuid();
            child.Role = ServerRole.REMOTE;
            child.RetryCount = 3;
            // The reset sets RetryCount from 3 to 0 and marks the server TryingConnection.
            child.ResetStatusIndicatingTryingNewConnection();
            Assert.Equal(0, child.RetryCount);
            Assert.Equal(ServerConnectionStatus.TryingConnection, child.ServerConnectionStatus);
            parent.Children.Add(child);
            parent.Save();

            Server loaded = (Server)BaseDataObjects.Get(parent.ID, typeof(Server));
            Server loadedChild = Assert.Single(loaded.Children);
            // A REMOTE child is not a Locksmith server, unlike its parent with the default role.
            Assert.False(loadedChild.IsLocksmithServer());
            Assert.Equal(ServerConnectionStatus.TryingConnection, loadedChild.ServerConnectionStatus);
            // The server VO carries the children under ChildrenVO.
            Assert.Equal(child.Name, VOHelper.CreateServerVO(loaded).ChildrenVO[0].Name);

            Server stale = (Server)BaseDataObjects.Get(child.ID, typeof(Server));
            loadedChild.URL = "https://child.example.invalid";
            loadedChild.Save();
            stale.RetryCount = 5;
            // The stale child is behind loadedChild's save, yet its RetryCount survives the merge.
            stale.Save();
            Server merged = (Server)BaseDataObjects.Get(child.ID, typeof(Server));
            Assert.Equal(5, merged.RetryCount);

            // a stale parent is merged with its child into the fresh rows
            Server staleParent = (Server)BaseDataObjects.Get(parent.ID, typeof(Server));
            loaded = (Server)BaseDataObjects.Get(parent.ID, typeof(Server));
            loaded.URL = "https://parent.example.invalid";
            loaded.Save();
            staleParent.RetryCount = 7;
            // Changes to the parent and to its child in the same stale copy both survive.
            staleParent.Children[0].RetryCount = 8;
            staleParent.Save();
            merged = (Server)BaseDataObjects.Get(parent.ID, typeof(Server));
            Assert.Equal(7, merged.RetryCount);
            Assert.Equal(8, Assert.Single(merged.Children).RetryCount);

            // a stale copy saved as it is is refused; one of a server deleted meanwhile leaves it deleted
            stale = (Server)BaseDataObjects.Get(child.ID, typeof(Server));
            Server other = (Server)BaseDataObjects.Get(child.ID, typeof(Server));
            merged.Children[0].RetryCount = 4;
            merged.Save();
            stale.URL = "https://stale.example.invalid";
            // Saving a stale copy directly through a new DBSession throws
            // ExceptionDatabaseStaleData, whereas Save on the object itself merges.
            Assert.Throws<ExceptionDatabaseStaleData>(() => new DBSession().Save(stale));
            Server deleted = (Server)BaseDataObjects.Get(child.ID, typeof(Server));
            Assert.Equal(4, deleted.RetryCount);
            deleted.State = State.Deleted;
            deleted.Save();
            other.Hostname = "stale.example.invalid";
            // other was read before the delete, and its merged save leaves the row Deleted.
            other.Save();
            Assert.Equal(State.Deleted, ((Server)BaseDataObjects.Get(child.ID, typeof(Server))).State);
        }

        [Fact]
        public void RolesHoldTheirPermissions()
        {
            Role role = new Role();
            role.Name = "role-" + Guid.NewGuid();
            // The two flags read back as AllowVisibility and AllowChange, in that order.
            role.PermissionSet.Permissions.Add(new Permission(default(PermissionType), true, false));
            role.Save();
            Role loadedRole = (Role)BaseDataObjects.Get(role.ID, typeof(Role));
            Permission permission = Assert.Single(loadedRole.PermissionSet.Permissions);
            Assert.True(permission.AllowVisibility);
            Assert.False(permission.AllowChange);

            Roles roles = new Roles();
            roles.Name = "roles-" + Guid.NewGuid();
            roles.PermissionsSet.Permissions.Add(new Permissions(default(PermissionsType)));
            roles.Save();
            Roles stale = (Roles)BaseDataObjects.Get(roles.ID, typeof(Roles));
            Roles loaded = (Roles)BaseDataObjects.Get(roles.ID, typeof(Roles));
            Assert.Single(loaded.PermissionsSet.Permissions);
            // loaded is saved unchanged, which leaves stale behind before it renames.
            loaded.Save();
            stale.Name = roles.Name + "-renamed";
            stale.Save();
            Assert.Equal(roles.Name + "-renamed", ((Roles)BaseDataObjects.Get(roles.ID, typeof(Roles))).Name);
            // The VO made from the Roles carries its single permission.
            Assert.Single(VOHelper.CreateUserRolesVO(loaded).RolePermissionSetVO.PermissionVO);
        }
    }
}
