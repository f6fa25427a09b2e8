using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using BusinessObjects;
using Common;
using LocksmithCore;
using static Common.LocksmithLog;

namespace DataObjects
{
	/// <summary>
	/// ConnectionReference is a DataObject for connection information
	/// it is NOT a Printer object, does eliminate ambiguity in the meaning of 10.0.0.1
	/// </summary>
	public class ConnectionReference : BaseDataObjects
	{
		//This data was copied from Connection class 
		private	System.Guid id = System.Guid.Empty;
		private long dbVersion;
		private string macAddress = string.Empty;
		private string ipAddress = string.Empty;
		private string hostName = string.Empty;
		private int port;
		
		public ConnectionReference()
		{
		}

		/// <summary>
		/// Port stays 0 here; the three strings still pass through the length-limiting setters.
		/// </summary>
		public ConnectionReference( string mac, string ip, string host )
		{
			ConnectionRefMacAddress	= mac;
			ConnectionRefIPAddress = ip;
			ConnectionRefHostName = host;
		}

		/// <summary>
		/// Creates a connection reference from a connection object
		/// Purpose: A Connection Class is not a data class.  It is merely
		/// a container for user selected network information.  Breaking 
		/// those connection elements out into a separate ConnectionReference
		/// class will allow you to save a copy of the connection information
		/// an in essence save the connection elements for permanent use later.
		/// </summary>
		/// <param name="c"></param>
		public ConnectionReference( Connection c )
		{
			ConnectionRefMacAddress	= c.MacAddress;
			ConnectionRefIPAddress  = c.IPAddress;
			ConnectionRefHostName   = c.HostName;
			ConnectionRefPort       = c.Port;
		}

		/// <summary>
		/// Copy constructor for ConnectionReference
		/// </summary>
		/// <param name="o">Object to copy</param>
		public ConnectionReference( ConnectionReference o )
		{
			// Copies the ID and the version as well as the address fields.
			CopyFrom ( o, true );
		}

		/// <summary>
		/// Copy the data from another ConnectionReference data object to this instance
		/// </summary>
		/// <param name="o"></param>
		/// <param name="copyVersionFlag"></param>
		/// <param name="copyID"></param>
		public virtual void CopyFrom( ConnectionReference o, bool copyVersionFlag, bool copyID )
		{
			// Addresses are assigned through the properties, so the length limits are applied
			// again to copied values.
			if (copyID )
			{
				ID						= o.ID;
			}

			if (copyVersionFlag )
			{
				DBVersion				= o.DBVersion;
			}

			ConnectionRefMacAddress		= o.ConnectionRefMacAddress;
			ConnectionRefIPAddress		= o.ConnectionRefIPAddress;
			ConnectionRefHostName		= o.ConnectionRefHostName; 
			ConnectionRefPort			= o.ConnectionRefPort;
		}

		public virtual void CopyFrom( ConnectionReference o, bool copyVersionFlag )
		{
			// This overload always copies the ID.
			CopyFrom( o, copyVersionFlag, true );
		}

		/// <summary>
		/// Copy the data from this ValueObject to this instance
		/// </summary>
		/// <param name="o"></param>
		/// <param name="copyVersionFlag"></param>
		public virtual void CopyFromVO( ConnectionReferenceVO o, bool copyVersionFlag )
		{
			CopyFromVO( o, copyVersionFlag, true );
		}

		public virtual void CopyFromVO( ConnectionReferenceVO o, bool copyVersionFlag, bool copyIDFlag )
		{
			if (copyIDFlag )
			{
				ID						= o.ID;
			}

			if (copyVersionFlag )
			{
				DBVersion				= o.DBVersion;
			}

			ConnectionRefMacAddress		= o.ConnectionRefMacAddress;
			ConnectionRefIPAddress		= o.ConnectionRefIPAddress;
			ConnectionRefHostName		= o.ConnectionRefHostName; 
			ConnectionRefPort			= o.ConnectionRefPort;
		}

		public ConnectionReference(ConnectionReferenceVO o)
		{
			id						= o.ID;
			CopyFromVO(o, true);
		}

		public override int GetHashCode()
		{
			// Identity is the ID alone, so two unsaved references that both still hold Guid.Empty
			// are equal whatever their addresses. Use EqualsAddresses to compare addresses.
			return this.ID.GetHashCode();
		}

		public override bool Equals(object o)
		{
			if ( o == null || GetType() != o.GetType() )
				return false;

			if (! this.ID.Equals(((ConnectionReference)o).ID))
				return false;
			
			return true;
		}

		/// <summary>
		/// Compares IP, MAC and port, with case-sensitive ordinal string comparison. Host name and
		/// ID are ignored, and an object of another type returns false.
		/// </summary>
		public bool EqualsAddresses(object o)
		{
			if ( o == null || GetType() != o.GetType() )
				return false;

			if (! this.ConnectionRefIPAddress.Equals(((ConnectionReference)o).ConnectionRefIPAddress))
				return false;
			
			if (! this.ConnectionRefMacAddress.Equals(((ConnectionReference)o).ConnectionRefMacAddress))
				return false;

			if (! this.ConnectionRefPort.Equals(((ConnectionReference)o).ConnectionRefPort))
				return false;
			
			return true;
		}


		/// <summary>
		/// Checks for matching address, but only based on the MAC address in the string.
		/// </summary>
		/// <param name="macAddress_in"></param>
		/// <returns></returns>
		public bool MatchesMacAddress( string macAddress_in )
		{
			// This is an exact ordinal match on the stored text, so the same MAC written with
			// other separators or case does not match. A null argument returns false.
			if( macAddress.Equals( macAddress_in ) )
			{
				return true;
			}
			return false;
		}

		public virtual bool IsEmpty()
		{
			// Host name and port are not considered, so a reference holding only a host name
			// counts as empty.
			if ( macAddress.Equals(string.Empty) && ipAddress.Equals(string.Empty) )
			{
				return true;
			}

			return false;
		}

		public virtual string ConnectionInfoString()
		{
			// A non-empty reference whose IP and MAC both fail validation still yields an empty
			// string. Each part has a space on both sides, so a valid IP alone gives " Ip:
			// <address> ".
			if ( ! IsEmpty() )
			{
				StringBuilder s = new StringBuilder();

				if( IsIpAddressValid(ConnectionRefIPAddress) )
				{
					s.Append( " Ip: " ).Append( ConnectionRefIPAddress.ToString() ).Append( " " );
				}

				if( IsMacAddressValid(ConnectionRefMacAddress) )
				{
					s.Append( " Mac: " ).Append( ConnectionRefMacAddress.ToString() ).Append( " " );
				}

				return s.ToString();
			}

			return string.Empty;
		}


		public override void Save()
		{
			Save( this, 0 );
		}

		/// <summary>
		/// cnt counts retries and starts at 0. Only a stale-data error is retried. Attempts run at
		/// cnt 0, 1 and 2, so there are at most three saves, and a failure on the third is logged
		/// and rethrown. Connection and database-full errors are rethrown at once.
		/// </summary>
		public virtual void Save( ConnectionReference o, int cnt )
		{
			string s = "";

			try
			{
				base.Save(o);

				if( cnt > 0 )
				{
					s = "*** Successful recovered from Database Stale Data error - saving ConnectionReference: " +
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
				o.DB = new DBSession();

				if( cnt < 2 )
				{
					s = "Warning - Database Stale Data error saving ConnectionReference object :" + o.ID.ToString() + ": to database (Retry# " + 
						cnt.ToString() +") Reason: " + e.Message;

					ServiceLogger.Warn(s);

					ConnectionReference c = (ConnectionReference)Get(o.ID, typeof(ConnectionReference));
					// Everything except the version is taken from o, so the retry carries the
					// version just read rather than the one rejected as stale. There is no state
					// check here; the reloaded row is always saved again.
					c.CopyFrom(o, false, true);
					Save( c, ++cnt );
				}
				else
				{
					s = "Error saving ConnectionReference object :" + o.ID.ToString() +
						": to database - Exception Database Stale Data.  Reason: " + e.Message;
					ServiceLogger.Error( s );
					EventLog.WriteEntry( "IXVEVO JetAdvantage Security Manager", s, EventLogEntryType.Error );
					throw;
				}
			}
		}
		
		public virtual System.Guid ID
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

		public virtual string ConnectionRefMacAddress
		{
			get
			{
				return macAddress;
			}
			set
			{
                // The limit is 20 characters for the MAC and 256 for the IP and host name.
                macAddress = TruncateString(20, value, true, "ConnectionRef - MacAddress");
            }
		}

		public virtual string ConnectionRefIPAddress
		{
			get
			{
				return ipAddress;
			}
			set
			{
                ipAddress = TruncateString(256, value, true, "ConnectionRef - IPAddress");
            }
		}

		public virtual string ConnectionRefHostName
		{
			get
			{
				return hostName;
			}
			set
			{
                hostName = TruncateString(256, value, false, "ConnectionRef - hostname");
            }
		}

		public virtual int ConnectionRefPort
		{
			get
			{
				return port;
			}
			set
			{
				// Not range-checked; any int is stored.
				port = value; 
			}
		}
    }
}
