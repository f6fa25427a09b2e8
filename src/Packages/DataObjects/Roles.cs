/*
 * Roles is a stored role record holding an ID, version, state, name, role type and permission set,
 * and it saves itself through BaseDataObjects. It can be built empty, copied from another Roles or
 * filled from a RolesVO. Both copy paths send Name through the truncating setter and copy
 * permissions into the existing set rather than sharing it. Save() starts a bounded retry: on a
 * stale-data error it reloads the stored row, lays this object's values over it and saves again,
 * at most twice, then logs and rethrows.
 */
using System;

using Common;
using BusinessObjects;
using System.Diagnostics;
using EapXmlRepository;
using LocksmithCore;

namespace DataObjects
{
    /// <summary>	
	///  Roles
	/// </summary>
	/// <remarks>
    /// This object is mapped to the database using Nhibernate.
    /// The mapping file is
    /// XmlMappingFiles/EAPNhibernateMapping/DataObjects.Roles.hbm.xml
	/// </remarks>
    public class Roles : BaseDataObjects
    {
        /// <summary>
        /// Identity of the role; Equals and GetHashCode use only this value, so two unsaved roles
        /// both holding Guid.Empty compare equal.
        /// </summary>
        private System.Guid id;
        private long dbVersion;
        private State state = State.New;
        /// <summary>
        /// Created up front so CopyFrom and CopyFromVO can copy into it on a freshly constructed
        /// Roles without a null check.
        /// </summary>
        private PermissionsSet rolePermissionSet = new PermissionsSet();
        private string name = string.Empty;
        private UserRoleType userRoleType;

        #region Properties

        //Public Properties
        public virtual System.Guid ID
        {
            get
            {
                return id;
            }
            set
            {
                this.id = value;
            }
        }

        public virtual long DBVersion
        {
            get
            {
                return dbVersion;
            }
            set
            {
                dbVersion = value;
            }
        }

        public virtual State State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        public virtual PermissionsSet PermissionsSet
        {
			get 
			{
				return rolePermissionSet;
			}
			set 
			{
				this.rolePermissionSet = value; 
			}
		}

        public virtual string Name
		{
			get
			{
				return this.name;
			}
			set
			{
                // Every assignment goes through TruncateString with a limit of 80, including those
                // made by CopyFrom and CopyFromVO, so the stored name may be shorter than the
                // value passed in.
                name = TruncateString(80, value, true, "UserRole - Name");
            }
		}
        
        /// <summary>
        /// This property returns the type of the role.. 
        /// </summary>
        public virtual UserRoleType UserRoleType
		{
			get
			{
				return this.userRoleType;
			}
			set
			{
				this.userRoleType = value;
			}
		}			

        #endregion Properties        

        public Roles()
        {

        }

        /// <summary>
        /// Copy Constructor for Roles
        /// </summary>
        /// <param name="o"></param>
        public Roles(Roles o)
        {
            CopyFrom(o, true);
        }

        public virtual void CopyFrom(Roles o, bool copyVersionFlag)
        {
            this.id = o.ID;
            // When false the target keeps its own DBVersion; the stale-data retry relies on this
            // so the freshly loaded version survives the copy.
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }

            this.State = o.State;
            // Copies into the existing PermissionsSet instead of taking o's reference, and passes
            // the same version flag down.
            this.PermissionsSet.CopyFrom(o.PermissionsSet, copyVersionFlag);
            this.Name = o.Name;
            this.userRoleType = o.UserRoleType;

        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="oVO"></param>
        public Roles(RolesVO oVO)
        {
            CopyFromVO(oVO);
        }

        public virtual void CopyFromVO(RolesVO o)
        {
            this.id = o.ID;
            // Unlike CopyFrom, the version is always taken from the value object.
            this.dbVersion = o.DBVersion;

            this.State = o.State;
            this.PermissionsSet.CopyFromVO(o.RolePermissionSetVO);

            this.Name = o.Name;
            this.userRoleType = o.UserRoleType;
        }

        public override int GetHashCode()
        {
            // Hashes only the ID to match Equals; changing ID while the object sits in a hash set
            // or dictionary leaves it filed under the old hash.
            int result = this.ID.GetHashCode();
            return result;
        }

        public override bool Equals(object o)
        {
            // Requires the exact same runtime type, so a subclass instance never equals a Roles
            // even when the IDs match.
            if ((o == null) || (this.GetType() != o.GetType()))
            {
                return false;
            }

            Roles role = (Roles)o;

            if (!this.ID.Equals(role.ID))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// This method saves its data using NHibernate.
        /// </summary>
        override public void Save()
        {
            this.Save(this, 0);
        }

        public void Save(bool okToFederate)
        {
            if (this.ID.Equals(Guid.Empty))
            {
                this.Save(this, 0);
            }
            else
            {
                this.Save(this, 0);
            }
        }

        /// <summary>
        /// cnt counts retries already made, and callers start at 0. Example: attempt at cnt 0 hits
        /// stale data, retry at 1 hits it again, retry at 2 hits it again and cnt &lt; 2 is false,
        /// so the third failure is logged and rethrown.
        /// </summary>
        public virtual void Save(Roles o, int cnt)
        {
            try
            {
                base.Save(o);
                // Only retries reach this branch, so the debug line marks a save that succeeded
                // after at least one stale-data error.
                if (cnt > 0)
                {
                    string message = "*** Successful recovered from Database Stale Data error - saving Role: " + o.ID.ToString();
                    LocksmithLog.ServiceLogger.Debug(message);
                }
            }
            catch (ExceptionDatabaseConnection)
            {
                // because this is a System.Exception, we don't want to catch it.
                throw;
            }
            catch (ExceptionDatabaseFull)
            {
                // because this is a System.Exception, we don't want to catch it.
                throw;
            }
            catch (ExceptionDatabaseStaleData e)
            {
                // Gives o a new session before any reload or retry, so later work does not reuse
                // the session that raised the error.
                o.DB = new DBSession();
                if (cnt < 2)
                {
                    string message = "Warning - Database Stale Data error saving Role object :" + o.ID.ToString() + ": to database (Retry# " + cnt + ") Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Warn(message);
                    // Reloads the stored copy to get its current DBVersion; the retry saves this
                    // reloaded object, not o.
                    Roles db = (Roles)BaseDataObjects.Get(o.ID, typeof(Roles));
                    //if object was already deleted, don't save
                    if (db.State == Common.State.Deleted || db.State == Common.State.Delete)
                    {
                        // Leave as is
                    }
                    else
                    {
                        // Lays o's values over the reloaded row but keeps its version, so the next
                        // save targets the current row version.
                        db.CopyFrom(o, false);
                        this.Save(db, ++cnt);
                    }
                }
                else
                {
                    string message = "Error saving Role object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Error(message);
                    System.Diagnostics.EventLog.WriteEntry("Device Guard Console", message, System.Diagnostics.EventLogEntryType.Error);
                    // The bare throw keeps the original stack trace once the error has gone to the
                    // service log and the Windows event log.
                    throw;
                }
            }
        }    
    }  
              

}
