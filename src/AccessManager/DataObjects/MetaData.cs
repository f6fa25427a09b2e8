using System;
using BusinessObjects;
using Common;
using LocksmithCore;
using static Common.LocksmithLog;

namespace DataObjects
{
	/// <summary>
	/// MetaData is the base DataObject for all object to inherit from.  Provides basic functionality
	/// for all inheriting objects
	/// </summary>
	public class MetaData  : BaseDataObjects
	{
		#region Constructors
		public MetaData()
		{
		}
		#endregion

		#region Data Members
		private string id;
		#endregion

		#region Public Methods
		public override int GetHashCode()
		{
			// ID is a string and may be null. Null hashes like the empty string, which is allowed
			// because Equals still tells them apart.
			return (this.ID ?? string.Empty).GetHashCode();
		}

		public override bool Equals(object o)
		{
			if ( o == null || GetType() != o.GetType() )
				return false;

			// The static comparison is case-sensitive ordinal. Two null IDs are equal, while null
			// and empty are not.
			if (! string.Equals(this.ID, ((MetaData)o).ID))
				return false;
			
			return true;
		}
		#endregion

		#region Public Properties
		public virtual string ID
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
		#endregion

	}
}
