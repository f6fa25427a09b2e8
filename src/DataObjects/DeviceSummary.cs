using System;
using NHibernate;
using NHibernate.Criterion;
using Common;

namespace DataObjects
{
	/// <summary>
	/// Summary view of a device. It does not derive from BaseDataObjects, so it has no Save.
	/// </summary>
	public class DeviceSummary
	{
		#region Database fields

		private System.Guid id = System.Guid.Empty;
		private System.String name = String.Empty;
		private System.String macAddress = String.Empty;
		private System.String ipAddress = String.Empty;
		private System.String hostName = String.Empty;
		/// <summary>
		/// Both flags start as true until they are set otherwise.
		/// </summary>
		private bool hasCredentialsSet = true;
		private bool hasLicenseSet = true;
		private bool hostNameResolutionFailed;
		private bool ipAddressChanged;
		#endregion

		public DeviceSummary ()
		{
		}

		/// <summary>
		/// Name and MacAddress are left empty.
		/// </summary>
		public DeviceSummary (Guid idIn, String ipAddressIn, String hostNameIn, bool hasCredentialsSetIn, bool hasLicenseSetIn)
		{
			this.id = idIn;
			this.ipAddress = ipAddressIn;
			this.hostName = hostNameIn;
			this.hasCredentialsSet = hasCredentialsSetIn;
			this.hasLicenseSet = hasLicenseSetIn;
		}

		public DeviceSummary (DeviceSummary o)
		{
			// The two UI flags, HostNameResolutionFailed and IpAddressChanged, are not copied and
			// start as false in the copy.
			this.id = o.ID;
			this.macAddress = o.MacAddress;
			this.ipAddress = o.IPAddress;
			this.name = o.Name;
			this.hostName = o.HostName;
			this.hasCredentialsSet = o.HasCredentialsSet;
			this.hasLicenseSet = o.HasLicenseSet;
		}

		public bool HasHostName ()
		{
			// Null and empty both mean no host name. A string of spaces still counts as a host
			// name.
			if ((hostName == null) || hostName.Equals (String.Empty) || (hostName.Length == 0)) {
				return false;
			} else {
				return true;
			}
		}

		/**
		 * Create a hashcode for the object.
		 */
		public override int GetHashCode ()
		{
			// Hash and equality depend on id alone.
			return id.GetHashCode ();
		}

		public override bool Equals (System.Object o)
		{
			if (o == null || this.GetType () != o.GetType ()) {
				return false;
			}

			if (!this.id.Equals (((DeviceSummary)o).ID)) {
				return false;
			}

			return true;
		}

		#region public properties

		/// <summary>
		/// USES PRIMARY KEY ON DEVICE - THIS FIELD NEVER CHANGES
		/// </summary>
		public virtual Guid ID {
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// Device human readable device name - this field is the user friendly name of the device, if one exists
		/// </summary>
		public virtual String Name {
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// IP address for the device
		/// </summary>
		public virtual String IPAddress {
			get { return ipAddress; }
			set { ipAddress = value; }
		}

		/// <summary>
		/// MAC address for the device
		/// </summary>
		public virtual String MacAddress {
			get { return macAddress; }
			set { macAddress = value; }
		}

		/// <summary>
		/// Host name - the network name for the device.  If it has one.
		/// </summary>
		public virtual String HostName {
			get { return hostName; }
			set { hostName = value; }
		}

		/// <summary>
		/// Device has snmp credentials set
		/// </summary>
		public virtual bool HasCredentialsSet {
			get { return hasCredentialsSet; }
			set { hasCredentialsSet = value; }
		}

		/// <summary>
		/// Device has a license set
		/// </summary>
		public virtual bool HasLicenseSet {
			get { return hasLicenseSet; }
			set { hasLicenseSet = value; }
		}

		/// <summary>
		/// Flag provided only for ui updates in overview table
		/// </summary>
		public virtual bool HostNameResolutionFailed {
			get { return hostNameResolutionFailed; }
			set { hostNameResolutionFailed = value; }
		}


		/// <summary>
		/// Flag provided only for ui updates in overview table
		/// </summary>
		public virtual bool IpAddressChanged {
			get { return ipAddressChanged; }
			set { ipAddressChanged = value; }
		}
		#endregion
	}
}
