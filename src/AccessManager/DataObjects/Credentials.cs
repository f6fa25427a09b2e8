/*
 * Holds one device's access secrets (admin, file system, PJL and bootloader passwords, SNMPv1 get
 * and set community names, and SNMPv3 user, protocols and passwords) together with a parallel set
 * of boolean flags that record which of them count as set. Cleartext values live in private fields
 * behind properties that apply a length limit. Each DB-prefixed property encrypts that same field
 * when read and decrypts into it when written. Instances are filled from another Credentials or
 * from a CredentialsVO and compared by ID only. Save retries through a reload of the row when the
 * database reports stale data.
 */
using System;
using System.Diagnostics;
using System.Text;
using BusinessObjects;
using Common;
using LocksmithCore;
using static Common.LocksmithLog;

namespace DataObjects
{
	/// <summary>
	/// Credentials is a DataObject for the device credntials object
	/// </summary>
	public class Credentials : BaseDataObjects
	{
		#region Constructors
		/// <summary>
		/// Leaves every field at its initializer: an empty Guid, State.None, empty strings and all
		/// flags false, so IsOneSet returns false until some flag is assigned.
		/// </summary>
		public  Credentials()
		{
		}
		#endregion

        #region DB Data Members

        /// <summary>
        /// Limit handed to TruncateStringForPassWord for both SNMPv1 community names and for the
        /// SNMPv3 authentication and privacy passwords.
        /// </summary>
        public const int MAX_DB_SNMP_STRING_PASSWORD = 256;
        /// <summary>
        /// Used only by the SnmpV3UserName setter.
        /// </summary>
        public const int MAX_DB_STRING_USER_NAME = 80;
        /// <summary>
        /// Used by the admin, file system, PJL and bootloader password setters.
        /// </summary>
        public const int MAX_DB_STRING_PASSWORD = 30;

        //
        // Data Members
        //

        private Guid id = Guid.Empty;
        /// <summary>
        /// Copied only when a caller asks for it. The stale-data retry copies with the flag false,
        /// so the freshly loaded row keeps its own version.
        /// </summary>
        private long dbVersion;
        /// <summary>
        /// Save's retry reads this value on the reloaded row: Archive or Delete makes the retry
        /// drop the pending change.
        /// </summary>
        private State state = State.None;
        /// <summary>
        /// These backing fields hold cleartext; encryption happens only when the matching
        /// DB-prefixed property is read.
        /// </summary>
        private string adminPassword = string.Empty;
        private string fileSystemPassword = string.Empty;
        private string snmpV1GetCommunityName = string.Empty;
        private string snmpV1SetCommunityName = string.Empty;
        private string pjlPassword = string.Empty;
        private string bootloaderPassword = string.Empty;
        private string snmpV3UserName = string.Empty;
        private LSSnmpV3AuthenticationProtocolType snmpV3AuthenticationProtocol = LSSnmpV3AuthenticationProtocolType.None;
        private string snmpV3AuthenticationPassword = string.Empty;
        /// <summary>
        /// Has no initializer, so it starts at the enum's default value, whereas ClearCredentials
        /// assigns None explicitly.
        /// </summary>
        private LSSnmpV3PrivacyProtocolType snmpV3PrivacyProtocol;
        private string snmpV3PrivacyPassword = string.Empty;

        #endregion

        #region Copy, Comparison, and Non DB Data Members

        /// <summary>
        /// Each flag is independent of its value field: assigning AdminPassword does not touch
        /// flagAdminPasswordSet, so callers set both. The copy methods carry the flags across,
        /// IsOneSet ORs all eleven, and ClearCredentials resets them.
        /// </summary>
        private bool flagAdminPasswordSet;
		private bool flagFileSystemPasswordSet;
		private bool flagSnmpV1GetCommunityNameSet;
		private bool flagSnmpV1SetCommunityNameSet;
		private bool flagPjlPasswordSet;
		private bool flagBootloaderPasswordSet;
		private bool flagSnmpV3UserNameSet;
		private bool flagSnmpV3AuthenticationProtocolSet;
		private bool flagSnmpV3AuthenticationPasswordSet;
		private bool flagSnmpV3PrivacyProtocolSet;
		private bool flagSnmpV3PrivacyPasswordSet;

        #endregion

        #region Overrides System.Object Members

        /// <summary>
        /// For passwords and community names only the flags are printed; the SNMPv3 user name and
        /// both protocol values appear as text, and no password text is added to the string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("\nCredentials: ");
            s.Append("\n  Admin: " + flagAdminPasswordSet.ToString());
            s.Append("\n  V1Get: " + flagSnmpV1GetCommunityNameSet.ToString());
            s.Append("\n  V1Set: " + flagSnmpV1SetCommunityNameSet.ToString());
            s.Append("\n  FileSystem: " + flagFileSystemPasswordSet.ToString());
            s.Append("\n  V3UserName: " + snmpV3UserName + " " + flagSnmpV3UserNameSet.ToString());
            s.Append("\n  V3AuthenticationProtocol: " + snmpV3AuthenticationProtocol + " " + flagSnmpV3AuthenticationProtocolSet.ToString());
            s.Append("\n  V3AuthenticationPassword: " + flagSnmpV3AuthenticationPasswordSet.ToString());
            s.Append("\n  V3PrivacyProtocol: " + snmpV3PrivacyProtocol + " " + flagSnmpV3PrivacyProtocolSet.ToString());
            s.Append("\n  V3PrivacyPassword: " + flagSnmpV3PrivacyPasswordSet.ToString());
            s.Append("\n  PJL: " + flagPjlPasswordSet.ToString());
            s.Append("\n  Bootloader: " + flagBootloaderPasswordSet.ToString());

            return s.ToString();
        }

        #endregion
        /// <summary>
        /// Takes everything from the value object, including ID and DB version.
        /// </summary>
        public Credentials(CredentialsVO o)
		{
			CopyFromVO( o, true );
		}

		/// <summary>
		/// Full copy including DB version; CopyFrom takes the ID in every case.
		/// </summary>
		public Credentials(Credentials o)
		{
			CopyFrom( o, true );
		}
		
		/// <summary>
		/// Copy the data from another Credentials data object to this instance
		/// </summary>
		/// <param name="o"></param>
		/// <param name="copyVersionFlag"></param>
		public virtual void CopyFrom( Credentials o, bool copyVersionFlag )
		{ 
			// The ID is copied unconditionally, unlike the version, so the copy refers to the same
			// row as the source.
			this.id								= o.ID;

			if (copyVersionFlag )
			{
				this.dbVersion					= o.DBVersion;
			}

			this.State							= o.State;

			// Values go through the property setters, so each string passes again through
			// TruncateStringForPassWord with its limit. A source value that arrived through a
			// DB-prefixed setter, which skips that call, meets the limit here.
			this.AdminPassword					= o.AdminPassword;
			this.FileSystemPassword				= o.FileSystemPassword;
			this.SnmpV1GetCommunityName			= o.SnmpV1GetCommunityName;
			this.SnmpV1SetCommunityName			= o.SnmpV1SetCommunityName;

			this.PjlPassword					= o.PjlPassword;
			this.BootloaderPassword				= o.BootloaderPassword;

			this.SnmpV3UserName					= o.SnmpV3UserName;
			this.SnmpV3AuthenticationProtocol	= o.SnmpV3AuthenticationProtocol;
			this.SnmpV3AuthenticationPassword	= o.SnmpV3AuthenticationPassword;
			this.SnmpV3PrivacyProtocol			= o.SnmpV3PrivacyProtocol;
			this.SnmpV3PrivacyPassword			= o.SnmpV3PrivacyPassword;

			// Flags are copied as they are, not recomputed from the values, so a copy with an
			// empty AdminPassword still reports FlagAdminPasswordSet true if the source did.
			this.FlagAdminPasswordSet			= o.FlagAdminPasswordSet;
			this.FlagFileSystemPasswordSet		= o.FlagFileSystemPasswordSet;

			this.FlagSnmpV1GetCommunityNameSet	= o.FlagSnmpV1GetCommunityNameSet;
			this.FlagSnmpV1SetCommunityNameSet	= o.FlagSnmpV1SetCommunityNameSet;

			this.FlagPjlPasswordSet				= o.FlagPjlPasswordSet;
			this.FlagBootloaderPasswordSet		= o.FlagBootloaderPasswordSet;
				
			this.FlagSnmpV3UserNameSet			= o.FlagSnmpV3UserNameSet;
			this.FlagSnmpV3AuthenticationProtocolSet	= o.FlagSnmpV3AuthenticationProtocolSet;
			this.FlagSnmpV3AuthenticationPasswordSet	= o.FlagSnmpV3AuthenticationPasswordSet;
			this.FlagSnmpV3PrivacyProtocolSet	= o.FlagSnmpV3PrivacyProtocolSet;
			this.FlagSnmpV3PrivacyPasswordSet	= o.FlagSnmpV3PrivacyPasswordSet;
		}

		/// <summary>
		/// Return a debug string.
		/// </summary>
		/// <returns></returns>
		public virtual string DebugString()
		{
			// Shows only three flags (admin and the two SNMPv1 community names); the other eight
			// flags appear only in ToString.
			return " --Credentials:  flag/admin: " + this.FlagAdminPasswordSet.ToString() + 
				" flag/snmpV1Get: " + this.FlagSnmpV1GetCommunityNameSet.ToString() +
				" flag/snmpV2Set: " + this.FlagSnmpV1SetCommunityNameSet.ToString();
		}		

		/// <summary>
		/// Copy the data from this Value object to this instance.
		/// </summary>
		/// <param name="o"></param>
		/// <param name="copyVersionFlag"></param>
		public virtual void CopyFromVO( CredentialsVO o, bool copyVersionFlag )
		{
			// Mirrors CopyFrom field for field but reads from the value object. The ID is always
			// taken and the version only when copyVersionFlag is true, and the values again pass
			// through the limiting setters.
			this.id								= o.ID;

			if (copyVersionFlag )
			{
				this.dbVersion					= o.DBVersion;
			}

			this.State							= o.State;

			this.AdminPassword					= o.AdminPassword;
			this.FileSystemPassword				= o.FileSystemPassword;
			this.SnmpV1GetCommunityName			= o.SnmpV1GetCommunityName;
			this.SnmpV1SetCommunityName			= o.SnmpV1SetCommunityName;

			this.PjlPassword					= o.PjlPassword;
			this.BootloaderPassword				= o.BootloaderPassword;

			this.SnmpV3UserName					= o.SnmpV3UserName;
			this.SnmpV3AuthenticationProtocol	= o.SnmpV3AuthenticationProtocol;
			this.SnmpV3AuthenticationPassword	= o.SnmpV3AuthenticationPassword;
			this.SnmpV3PrivacyProtocol			= o.SnmpV3PrivacyProtocol;
			this.SnmpV3PrivacyPassword			= o.SnmpV3PrivacyPassword;

			this.FlagAdminPasswordSet			= o.FlagAdminPasswordSet;
			this.FlagFileSystemPasswordSet		= o.FlagFileSystemPasswordSet;

			this.FlagSnmpV1GetCommunityNameSet	= o.FlagSnmpV1GetCommunityNameSet;
			this.FlagSnmpV1SetCommunityNameSet	= o.FlagSnmpV1SetCommunityNameSet;

			this.FlagPjlPasswordSet				= o.FlagPjlPasswordSet;
			this.FlagBootloaderPasswordSet		= o.FlagBootloaderPasswordSet;
				
			this.FlagSnmpV3UserNameSet			= o.FlagSnmpV3UserNameSet;
			this.FlagSnmpV3AuthenticationProtocolSet	= o.FlagSnmpV3AuthenticationProtocolSet;
			this.FlagSnmpV3AuthenticationPasswordSet	= o.FlagSnmpV3AuthenticationPasswordSet;
			this.FlagSnmpV3PrivacyProtocolSet	= o.FlagSnmpV3PrivacyProtocolSet;
			this.FlagSnmpV3PrivacyPasswordSet	= o.FlagSnmpV3PrivacyPasswordSet;
		}

		/// <summary>
		/// Clear the device credentials.
		/// </summary>
		public void ClearCredentials()
		{
				// Writes backing fields directly, bypassing the setters. ID, DB version and State
				// are left untouched, so a cleared object still saves to the same row.
				this.flagAdminPasswordSet = false;
				this.flagFileSystemPasswordSet = false;

				this.flagSnmpV1GetCommunityNameSet = false;
				this.flagSnmpV1SetCommunityNameSet = false;

				this.flagPjlPasswordSet = false;
				this.flagBootloaderPasswordSet = false;
				
				this.flagSnmpV3UserNameSet = false;
				this.flagSnmpV3AuthenticationProtocolSet = false;
				this.flagSnmpV3AuthenticationPasswordSet = false;
				this.flagSnmpV3PrivacyProtocolSet = false;
				this.flagSnmpV3PrivacyPasswordSet = false;

				this.adminPassword = string.Empty;
				this.fileSystemPassword = string.Empty;
				this.snmpV1GetCommunityName = string.Empty;
				this.snmpV1SetCommunityName = string.Empty;

				this.pjlPassword = string.Empty;
				this.bootloaderPassword = string.Empty;
				
				this.snmpV3UserName = string.Empty;
				// Both protocol enums return to None. For the privacy protocol this is the only
				// place an explicit None is assigned.
				this.snmpV3AuthenticationProtocol = LSSnmpV3AuthenticationProtocolType.None;
				this.snmpV3AuthenticationPassword = string.Empty;
				this.snmpV3PrivacyProtocol = LSSnmpV3PrivacyProtocolType.None;
				this.snmpV3PrivacyPassword = string.Empty;
		}

		/// <summary>
		/// Return if one of the private password members has been set.
		/// </summary>
		/// <returns></returns>
		public bool IsOneSet()
		{
			// True as soon as any of the eleven flags is true. The value strings are not
			// consulted, so a non-empty password whose flag is false does not count.
			return 
				this.flagAdminPasswordSet || 
				this.flagFileSystemPasswordSet ||
				this.flagSnmpV1GetCommunityNameSet ||
				this.flagSnmpV1SetCommunityNameSet ||
				this.flagPjlPasswordSet ||
				this.flagBootloaderPasswordSet ||
				this.flagSnmpV3UserNameSet ||
				this.flagSnmpV3AuthenticationProtocolSet ||
				this.flagSnmpV3AuthenticationPasswordSet ||
				this.flagSnmpV3PrivacyProtocolSet ||
				this.flagSnmpV3PrivacyPasswordSet;
		}

	

		/// <summary>
		/// Hash and equality use only the Guid ID. Two instances with the same ID but different
		/// passwords compare equal, and two newly constructed ones both hold Guid.Empty and also
		/// compare equal.
		/// </summary>
		public override int GetHashCode()
		{
			return this.ID.GetHashCode();
		}

		/// <summary>
		/// The GetType check means an instance of a subclass never equals a plain Credentials with
		/// the same ID.
		/// </summary>
		public override bool Equals(object o)
		{
			if ( o == null || GetType() != o.GetType() )
				return false;

			if (! this.ID.Equals(((Credentials)o).ID))
				return false;
			
			return true;
		}

		/// <summary>
		/// Starts the stale-data retry counter at 0.
		/// </summary>
		public override void Save()
		{
			Save( this, 0 );
		}

		/// <summary>
		/// Trace: a stale-data failure with cnt 0 logs "Retry# 0", reloads and calls Save with cnt
		/// 1. A second failure logs "Retry# 1" and calls with cnt 2. A third failure arrives with
		/// cnt 2, so it logs an error, writes an event log entry and rethrows. That is at most
		/// three calls to base.Save.
		/// </summary>
		public virtual void Save( Credentials o, int cnt )
		{
			string s = "";

			// Only ExceptionDatabaseStaleData leads to a retry. Connection and database-full
			// exceptions are rethrown unchanged, and other exception types are not caught here at
			// all.
			try
			{
				base.Save(o);

				// A nonzero cnt means this call came from a stale-data retry, so success is logged
				// as a recovery.
				if( cnt > 0 )
				{
					s = "*** Successful recovered from Database Stale Data error - saving Crendentials: " +
						o.ID.ToString();
					ServiceLogger.Debug( s );
				}

			}
			catch( ExceptionDatabaseConnection  )
			{
				// let upper level handle this
				throw;
			}
			catch( ExceptionDatabaseFull  )
			{
				// let upper level handle this
				throw;
			}
			catch( ExceptionDatabaseStaleData e )
			{
				// Gives the failed object a new DBSession before any reload, so the retry does not
				// run on the session that raised the error.
				o.DB = new DBSession();

				if( cnt < 2 )
				{
					s = "Warning - Database Stale Data error saving Credentials object :" + o.ID.ToString() + ": to database (Retry# " + 
						cnt.ToString() +") Reason: " + e.Message;

					ServiceLogger.Warn(s);

					// Reloads the current row by ID. If the reloaded row is in Archive or Delete,
					// nothing is saved and the method returns without an error. Otherwise the
					// values of o are copied onto it with copyVersionFlag false, so the next save
					// uses the reloaded DB version.
					Credentials c = (Credentials)Get(o.ID, typeof(Credentials));

					//
					// if the DB still cares about the row - not in Archive/Delete state
					//      copy state change and save.  Otherwise, discard the object i.e., do nothing
					//
					if( c.State != State.Archive && c.State != State.Delete )
					{
						c.CopyFrom(o, false);
						// The pre-increment passes cnt + 1 to the recursive call, while the
						// warning above already printed the old value.
						Save( c, ++cnt );
					}
				}
				else
				{
					s = "Error saving Credentials object :" + o.ID.ToString() +
						": to database - Exception Database Stale Data.  Reason: " + e.Message;
					ServiceLogger.Error( s );
					// The same message is written to the Windows event log as an error before the
					// exception leaves this method.
					EventLog.WriteEntry( "IXVEVO JetAdvantage Security Manager", s, EventLogEntryType.Error );
					// A bare throw keeps the original stack trace of the stale-data exception.
					throw;
				}
			}
		}


		/// <summary>
		/// Empty until assigned or copied. Equals and GetHashCode depend on it, so changing it
		/// while the object sits in a hash-based collection makes the object unfindable there.
		/// </summary>
		public virtual Guid ID
		{
			get
			{
				return this.id;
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
				return this.dbVersion;
			}
			set
			{
				this.dbVersion = value; 
			}
		}

		public virtual State State
		{
			get
			{
				return this.state;
			}
			set
			{
				this.state = value; 
			}
		}

		/// <summary>
		/// The flag properties only store booleans; none of them changes the matching value or its
		/// backing field.
		/// </summary>
		public virtual bool FlagAdminPasswordSet
		{
			get
			{
				return this.flagAdminPasswordSet;
			}
			set
			{
				this.flagAdminPasswordSet = value; 
			}
		}

		public virtual bool FlagFileSystemPasswordSet
		{
			get
			{
				return this.flagFileSystemPasswordSet;
			}
			set
			{
				this.flagFileSystemPasswordSet = value; 
			}
		}

		public virtual bool FlagSnmpV1GetCommunityNameSet
		{
			get
			{
				return this.flagSnmpV1GetCommunityNameSet;
			}
			set
			{
				this.flagSnmpV1GetCommunityNameSet = value; 
			}
		}

		public virtual bool FlagSnmpV1SetCommunityNameSet
		{
			get
			{
				return this.flagSnmpV1SetCommunityNameSet;
			}
			set
			{
				this.flagSnmpV1SetCommunityNameSet = value; 
			}
		}

		public virtual bool FlagPjlPasswordSet
		{
			get
			{
				return this.flagPjlPasswordSet;
			}
			set
			{
				this.flagPjlPasswordSet = value; 
			}
		}

		public virtual bool FlagBootloaderPasswordSet
		{
			get
			{
				return this.flagBootloaderPasswordSet;
			}
			set
			{
				this.flagBootloaderPasswordSet = value; 
			}
		}

		public virtual bool FlagSnmpV3UserNameSet
		{
			get
			{
				return this.flagSnmpV3UserNameSet;
			}
			set
			{
				this.flagSnmpV3UserNameSet = value; 
			}
		}

		public virtual bool FlagSnmpV3AuthenticationProtocolSet
		{
			get
			{
				return this.flagSnmpV3AuthenticationProtocolSet;
			}
			set
			{
				this.flagSnmpV3AuthenticationProtocolSet = value; 
			}
		}

		public virtual bool FlagSnmpV3AuthenticationPasswordSet
		{
			get
			{
				return this.flagSnmpV3AuthenticationPasswordSet;
			}
			set
			{
				this.flagSnmpV3AuthenticationPasswordSet = value; 
			}
		}

		public virtual bool FlagSnmpV3PrivacyProtocolSet
		{
			get
			{
				return this.flagSnmpV3PrivacyProtocolSet;
			}
			set
			{
				this.flagSnmpV3PrivacyProtocolSet = value; 
			}
		}

		public virtual bool FlagSnmpV3PrivacyPasswordSet
		{
			get
			{
				return this.flagSnmpV3PrivacyPasswordSet;
			}
			set
			{
				this.flagSnmpV3PrivacyPasswordSet = value; 
			}
		}

		/// <summary>
		/// The getter returns cleartext. The setter applies MAX_DB_STRING_PASSWORD (30) through
		/// TruncateStringForPassWord.
		/// </summary>
		public virtual string AdminPassword
		{
			get
			{
                return this.adminPassword;
			}
			set
			{
				this.adminPassword = TruncateStringForPassWord(MAX_DB_STRING_PASSWORD, value, true, "Credentials - AdminPassword");
			}
		}

		/// <summary>
		/// Reading encrypts the current cleartext with the static pass phrase and salt from
		/// DataKeys. Writing decrypts into the same field AdminPassword uses, without the length
		/// limit, so after setting DBAdminPassword, AdminPassword returns the decrypted text.
		/// </summary>
		public virtual string DBAdminPassword
		{
			get
			{
                return Encrypt(this.adminPassword, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "Credentials - DBAdminPassword", true);
            }
			set
			{
                this.adminPassword = Decrypt( value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue,"Credentials - DBAdminPassword", true);
			}
		}

		/// <summary>
		/// Same 30 limit as the admin password.
		/// </summary>
		public virtual string FileSystemPassword
		{
			get
			{
				return this.fileSystemPassword;
			}
			set
			{
				this.fileSystemPassword = TruncateStringForPassWord(MAX_DB_STRING_PASSWORD, value, true, "Credentials - FileSystemPassword");
			}
		}

		/// <summary>
		/// The encrypted form of the file system password, following the same read-encrypts,
		/// write-decrypts pattern.
		/// </summary>
		public virtual string DBFileSystemPassword
		{
			get
			{
                return Encrypt(this.fileSystemPassword, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue,"Credentials - DBSnmpV1GetCommunityName", true );
            }
			set
			{
                this.fileSystemPassword = Decrypt( value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "Credentials - DBSnmpV1GetCommunityName", true );
			}
		}

		/// <summary>
		/// Community names use the 256 limit rather than 30.
		/// </summary>
		public virtual string SnmpV1GetCommunityName
		{
			get
			{
				return this.snmpV1GetCommunityName;
			}
			set
			{
				this.snmpV1GetCommunityName = TruncateStringForPassWord(MAX_DB_SNMP_STRING_PASSWORD, value, true, "Credentials - SnmpV1GetCommunityName");
			}
		}

		/// <summary>
		/// The encrypted view of the SNMPv1 get community name; the setter fills the same field
		/// with decrypted text.
		/// </summary>
		public virtual string DBSnmpV1GetCommunityName
		{
			get
			{
                return Encrypt(this.snmpV1GetCommunityName, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue,"Credentials - DBSnmpV1GetCommunityName", true );
            }
			set
			{
                this.snmpV1GetCommunityName = Decrypt( value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue,"Credentials - DBSnmpV1GetCommunityName", true );
			}
		}

		public virtual string SnmpV1SetCommunityName
		{
			get
			{
				return this.snmpV1SetCommunityName;
			}
			set
			{
                snmpV1SetCommunityName = TruncateStringForPassWord(MAX_DB_SNMP_STRING_PASSWORD, value, true, "Credentials - SnmpV1SetCommunityName");
            }
		}

		/// <summary>
		/// The encrypted view of the SNMPv1 set community name.
		/// </summary>
		public virtual string DBSnmpV1SetCommunityName
		{
			get
			{
                return Encrypt(this.snmpV1SetCommunityName, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue,"Credentials - DBSnmpV1SetCommunityName", true );
			}
			set
			{
                this.snmpV1SetCommunityName = Decrypt( value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue,"Credentials - DBSnmpV1SetCommunityName", true );
			}
		}

		/// <summary>
		/// The user name takes the 80 limit.
		/// </summary>
		public virtual string SnmpV3UserName
		{
			get
			{
				return this.snmpV3UserName;
			}
			set
			{
                snmpV3UserName = TruncateStringForPassWord(MAX_DB_STRING_USER_NAME, value, true, "Credentials - SnmpV3UserName");
            }
		}

		/// <summary>
		/// Even the SNMPv3 user name is stored encrypted through this property, although ToString
		/// prints its cleartext.
		/// </summary>
		public virtual string DBSnmpV3UserName
		{
			get
			{
                return Encrypt(this.snmpV3UserName, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue,"Credentials - DBSnmpV3UserName", true );
			}
			set
			{
                this.snmpV3UserName = Decrypt( value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "Credentials - DBSnmpV3UserName", true );
			}
		}

		/// <summary>
		/// The enum is stored without checks; FlagSnmpV3AuthenticationProtocolSet must be set
		/// separately.
		/// </summary>
		public virtual LSSnmpV3AuthenticationProtocolType SnmpV3AuthenticationProtocol
		{
			get
			{
				return this.snmpV3AuthenticationProtocol;
			}
			set
			{
				this.snmpV3AuthenticationProtocol = value; 
			}
		}

		public virtual string SnmpV3AuthenticationPassword
		{
			get
			{
				return this.snmpV3AuthenticationPassword;
			}
			set
			{
                snmpV3AuthenticationPassword = TruncateStringForPassWord(MAX_DB_SNMP_STRING_PASSWORD, value, true, "Credentials - SnmpV3AuthenticationPassword");
            }
		}

		/// <summary>
		/// The encrypted view of the SNMPv3 authentication password.
		/// </summary>
		public virtual string DBSnmpV3AuthenticationPassword
		{
			get
			{
                return Encrypt(this.snmpV3AuthenticationPassword,DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "Credentials - DBSnmpV3AuthenticationPassword", true );
			}
			set
			{
                this.snmpV3AuthenticationPassword = Decrypt( value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "Credentials - DBSnmpV3AuthenticationPassword", true );
			}
		}

		/// <summary>
		/// The PJL password uses the 30 limit.
		/// </summary>
		public virtual string PjlPassword
		{
			get
			{
				return this.pjlPassword;
			}
			set
			{
				this.pjlPassword = TruncateStringForPassWord(MAX_DB_STRING_PASSWORD, value, true, "Credentials - PjlPassword");
			}
		}

		/// <summary>
		/// The encrypted view of the PJL password.
		/// </summary>
		public virtual string DBPjlPassword
		{
			get
			{
                return Encrypt(this.pjlPassword, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "Credentials - DBPjlPassword", true );
			}
			set
			{
                this.pjlPassword =  Decrypt( value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "Credentials - DBPjlPassword", true );
			}
		}

		public virtual string BootloaderPassword
		{
			get
			{
				return this.bootloaderPassword;
			}
			set
			{
                bootloaderPassword = TruncateStringForPassWord(MAX_DB_STRING_PASSWORD, value, true, "Credentials - BootloaderPassword");
            }
		}

		/// <summary>
		/// The encrypted view of the bootloader password.
		/// </summary>
		public virtual string DBBootloaderPassword
		{
			get
			{
                return Encrypt(this.bootloaderPassword, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue,"Credentials - DBBootloaderPassword", true );
			}
			set
			{
                this.bootloaderPassword = Decrypt( value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "Credentials - DBBootloaderPassword", true );
			}
		}	

		/// <summary>
		/// Stored without checks; FlagSnmpV3PrivacyProtocolSet is set separately.
		/// </summary>
		public virtual LSSnmpV3PrivacyProtocolType SnmpV3PrivacyProtocol
		{
			get
			{
				return this.snmpV3PrivacyProtocol;
			}
			set
			{
				this.snmpV3PrivacyProtocol = value; 
			}
		}

		/// <summary>
		/// The privacy password uses the 256 limit.
		/// </summary>
		public virtual string SnmpV3PrivacyPassword
		{
			get
			{
				return this.snmpV3PrivacyPassword;
			}
			set
			{
                snmpV3PrivacyPassword = TruncateStringForPassWord(MAX_DB_SNMP_STRING_PASSWORD, value, true, "Credentials - snmpV3PrivacyPassword");
            }
		}

		/// <summary>
		/// The encrypted view of the SNMPv3 privacy password; the setter decrypts into the same
		/// field as SnmpV3PrivacyPassword.
		/// </summary>
		public virtual string DBSnmpV3PrivacyPassword
		{
			get
			{
                return Encrypt(this.snmpV3PrivacyPassword, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "Credentials - DBSnmpV3PrivacyPassword", true );
			}
			set
			{
                this.snmpV3PrivacyPassword = Decrypt(value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "Credentials - DBSnmpV3PrivacyPassword", true);
            }
		}
	}
}
