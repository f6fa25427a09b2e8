/*
 * A FirmwareInfo whose type is fixed: the four-argument constructor passes FirmwareType.NetMfp and
 * its arguments to the base.
 */
using System;
using System.Data.SqlClient;

namespace DataObjects
{
	public class NetMfpFirmwareInfo : FirmwareInfo
	{
		public NetMfpFirmwareInfo() : base()
		{
		}

		public NetMfpFirmwareInfo(	      			
			string firmwareID, 
			string version, 
			DateTime dateCode, 
			string supportedModels
			) : base(Common.FirmwareType.NetMfp, 
			firmwareID, version, dateCode, supportedModels) 
		{
		}
	}	
}
