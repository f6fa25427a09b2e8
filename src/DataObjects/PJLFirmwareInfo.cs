/*
 * A FirmwareInfo fixed to FirmwareType.PJL, which the four-argument constructor passes to the base
 * with the image values.
 */
using System;
using System.Data.SqlClient;

namespace DataObjects
{
	public class PJLFirmwareInfo : FirmwareInfo
	{
		public PJLFirmwareInfo() : base()
		{
		}

		public PJLFirmwareInfo(	      			
			string imageID, 
			string imageVersion, 
			DateTime imageDateCode, 
			string imageModels
			) : base(Common.FirmwareType.PJL, 
			imageID, imageVersion, imageDateCode, imageModels) 
		{
		}

		/// <summary>
		/// Copying is left wholly to the base constructor.
		/// </summary>
		public PJLFirmwareInfo(PJLFirmwareInfo o)
			: base(o)
		{
		}
	}
}
