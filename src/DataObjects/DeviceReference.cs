using System;
using System.Collections.Concurrent;
using LocksmithCore;
using Common;
using BusinessObjects;

namespace DataObjects
{
	/// <summary>
	/// Summary description for DeviceReference.
	/// </summary>
	public class DeviceReference : BaseDataObjects
	{
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceReference"/> class.
        /// </summary>
        public DeviceReference()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceReference"/> class.
        /// </summary>
        /// <param name="o">Object containing device reference values to copy from.</param>
		public DeviceReference( DeviceReference o )
            : base(  )
		{
            // Copies ID, version and the nested connection values into this object's own
            // ConnectionReference.
            CopyFrom(o, true, true);
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceReference"/> class.
        /// </summary>
        /// <param name="device">The device containing connection information, specifically the DeviceDBRef and connection info.</param>
        public DeviceReference(Device device)
            : base()
        {
            // The device's ID goes into DeviceDBRef, not ID; this reference's own ID stays
            // Guid.Empty.
            this.DeviceDBRef = device.ID;

            // Without an active connection, connectionRef keeps the empty default from its field
            // initializer.
            if (device.IsActiveConnectionSet())
            {
                this.connectionRef.CopyFrom(device.ActiveConnectionRef, true, true);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceReference"/> class.
        /// </summary>
        /// <param name="dbID_in">The dbID of containing Device.</param>
        /// <param name="c">The Connection from Device.</param>
        public DeviceReference(Guid dbID_in, Connection c)
            : base()
        {
            this.DeviceDBRef = dbID_in;
            // Copies into the existing ConnectionRef instead of replacing it, so the temporary
            // ConnectionReference is not kept.
            this.ConnectionRef.CopyFrom(new ConnectionReference(c), true, true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceReference"/> class.
        /// </summary>
        /// <param name="o">The DeviceReferenceVO containing values to copy from.</param>
        public DeviceReference(DeviceReferenceVO o)
            : base()
        {
            this.CopyFromVO(o, true, true);
        }
        #endregion

        #region Copying
        /// <summary>
        /// Copies the values of the passed in object to this object.  Useful for recovering
        /// data from the DB after a stale data exception.
        /// </summary>
        /// <param name="o">Object containing device reference values to copy from.</param>
        /// <param name="copyVersionFlag">if set to <c>true</c> copy version flag.</param>
        /// <param name="copyIDFlag">if set to <c>true</c> copy unique identifier flag.</param>
        public virtual void CopyFrom( DeviceReference o, bool copyVersionFlag, bool copyIDFlag )
        {
			// Both flags are passed on to the nested ConnectionReference. Its values are copied
			// into this object's existing instance, so the two references never share one.
			if (copyIDFlag) this.id  = o.ID;
			if (copyVersionFlag) this.dbVersion = o.DBVersion;
            this.DeviceDBRef = o.DeviceDBRef;
            this.ConnectionRef.CopyFrom(o.ConnectionRef, copyVersionFlag, copyIDFlag);
        }

        /// <summary>
        /// Copies from view object (VO).
        /// </summary>
        /// <param name="o">The DeviceReferenceVO containing values to copy from.</param>
        /// <param name="copyVersionFlag">if set to <c>true</c> copies the VO version flag.</param>
        /// <param name="copyIDFlag">if set to <c>true</c> copies the VO unique identifier flag.</param>
        public virtual void CopyFromVO(DeviceReferenceVO o, bool copyVersionFlag, bool copyIDFlag)
        {
            if (copyIDFlag) this.id = o.ID;
            if (copyVersionFlag) this.dbVersion = o.DBVersion;
            this.DeviceDBRef = o.DeviceDBRef;
            this.ConnectionRef.CopyFromVO(o.ConnectionRefVO, copyVersionFlag, copyIDFlag);
        }
        #endregion

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns> 
        /// Provides a Guid value that is used to keep business objects unique.
        /// </returns>
        public override int GetHashCode()
        {
            // Hash and equality use DeviceDBRef, not ID. Two references to the same device are
            // equal even with different IDs or connections, and all references with an empty
            // DeviceDBRef are equal to each other.
            return this.DeviceDBRef.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="o">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns> 
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals( object o)
        {
            if (o == null || this.GetType() != o.GetType())
            {
                return false;
            }

            DeviceReference other = (DeviceReference) o;
            if (!this.DeviceDBRef.Equals(other.DeviceDBRef)) return false;
            return true;
        }


        /// <summary>The unique ID of the DeviceReference.</summary>
        private Guid id = Guid.Empty;
        /// <summary>
        /// DeviceReference unique ID.
        /// </summary>
        public virtual Guid ID
        {
            get { return id; }
            set { id = value; }
        }


        /// <summary>The version of the DeviceReference from the DB.</summary>
		private long dbVersion;
        /// <summary>
        /// DB Version of DeviceReference.
        /// </summary>
		public virtual long DBVersion
		{
			get { return dbVersion; }
			set { dbVersion = value; }
		}


        /// <summary>The device reference dbID property.</summary>
        private Guid deviceDBRef = Guid.Empty;
        /// <summary>
        /// The device DbID reference.
        /// </summary>
        public Guid DeviceDBRef
        {
            get { return deviceDBRef; }
            set { deviceDBRef = value; }
        }

        /// <summary>The device reference connection property.</summary>
        private ConnectionReference connectionRef = new ConnectionReference();

        /// <summary>
        /// The device connection reference.
        /// </summary>
        public virtual ConnectionReference ConnectionRef
        {
            get { return connectionRef; }
            set { connectionRef = value;}
        }

       /// <summary>
       /// Performs a save on this object.
       /// </summary>
        public override void Save()
        {
            Save(this, 0 );
        }

        /// <summary>
        /// Performs a save on the specified  o.
        /// </summary>
        /// <param name="o">The object containing the values of the object to save.</param>
        /// <param name="cnt">The count of recursive attempts by this method to retry a save.</param>
        /// <exception cref="System.Exception">If the call to base.Save fails.</exception>
		public virtual void Save( DeviceReference o, int cnt)
		{
			try
			{
				base.Save(o);
                // The recovery message identifies the object by IP address rather than by ID.
                if (cnt > 0) LocksmithLog.ServiceLogger.Debug("*** Successful recovered from Database Stale Data error - saving DeviceReference: " + o.ConnectionRef.ConnectionRefIPAddress);
			}
			catch (ExceptionDatabaseConnection)
			{
				throw;
			}
			catch (ExceptionDatabaseFull)
			{
				throw;
			}
			catch (ExceptionDatabaseStaleData e2 )
			{
				// The reread and the retry run on a new session, not the one that raised the stale
				// error.
				o.DB = new DBSession();
				// Calls with cnt 0 and 1 retry and cnt 2 rethrows, so there are at most three save
				// attempts.
				if (cnt < 2)
				{
					String msg = "Warning - Database Stale Data error saving DeviceReference object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e2.Message;
					LocksmithLog.ServiceLogger.Warn( msg );
					DeviceReference dbObject = (DeviceReference) Get(o.ID, typeof(DeviceReference) );
					// Keeps the stored row's version but takes o's ID and values. Unlike the
					// assessment log, the reread object is used whatever its state.
					dbObject.CopyFrom(o, false, true);
					this.Save(dbObject, ++cnt);
				}
				else
				{
					String msg = "Error saving DeviceReference object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e2.Message;
                    LocksmithLog.ServiceLogger.Error(msg);
                    System.Diagnostics.EventLog.WriteEntry(Common.LocksmithConstants.DEFAULT_MESSAGE_LOG_SOURCE, msg, System.Diagnostics.EventLogEntryType.Error);
                    throw;
				}
			}

		}

        /// <summary>
        /// Determines whether this instance is empty, based on lack of device information.
        /// </summary>
        /// <returns>
        /// True if the deviceDBRef and ConnectionRef are empty.
        /// </returns>
        public virtual bool IsEmpty()
        {
            // Empty only when both parts are unset; a device ID alone or connection data alone
            // makes it non-empty.
            if (this.deviceDBRef.Equals(Guid.Empty) && this.ConnectionRef.IsEmpty())
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Strings describing this instance's connection.
        /// </summary>
        /// <returns>A string containing connection information for this instance.</returns>
        public virtual string ConnectionInfoString()
        {
            // Returns string.Empty for an empty connection instead of delegating.
            if (!this.connectionRef.IsEmpty() )
            {
                return this.connectionRef.ConnectionInfoString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets or sets the device reference IP address.
        /// </summary>
        /// <value>The device reference IP address.</value>
        public virtual string DeviceRefIPAddress
        {
            // These Device* properties read and write the current connectionRef. Assigning a new
            // ConnectionRef changes what they operate on.
            get
            {
                return this.connectionRef.ConnectionRefIPAddress;
            }

            set
            {
                this.connectionRef.ConnectionRefIPAddress = value;
            }

        }

        /// <summary>
        /// Gets or sets the device reference MAC address.
        /// </summary>
        /// <value>The device reference MAC address.</value>
        public virtual string DeviceRefMacAddress
        {
            get
            {
                return this.connectionRef.ConnectionRefMacAddress;
            }
            set
            {
                this.connectionRef.ConnectionRefMacAddress = value;
            }
        }

        /// <summary>
        /// Gets or sets the device reference host name.
        /// </summary>
        /// <value>The device reference host name.</value>
        public virtual string DeviceRefHostName
        {
            get
            {
                return this.connectionRef.ConnectionRefHostName;
            }
            set
            {
                this.connectionRef.ConnectionRefHostName = value;
            }
        }


        /// <summary>
        /// Gets or sets the device reference port.
        /// </summary>
        /// <value>The device reference port.</value>
        public virtual int DeviceRefPort
        {
            get
            {
                return this.connectionRef.ConnectionRefPort;
            }
            set
            {
                this.connectionRef.ConnectionRefPort = value;
            }
        }

    } // class DeviceReference


} // namespace DataObjects
