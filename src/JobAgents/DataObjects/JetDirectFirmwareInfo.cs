using System;
using Common;


namespace DataObjects
{
    public class JetdirectFirmwareInfo : FirmwareInfo
    {
        public JetdirectFirmwareInfo()
        { }

        public JetdirectFirmwareInfo(string firmwareID, string version, DateTime dateCode, string supportedModels)
            : base(FirmwareType.JetDirect, firmwareID, version, dateCode, supportedModels)
        { }

        /// <summary>
        /// The library-side check runs first. So when both versions are off-cycle, the result is 1.
        /// </summary>
        public override int CompareVersions(string deviceVersion, DateTime deviceDateCode)
        {
            // Off cycle releases are always considered to be bigger than any version numbers.
            if (IsOffCycleRelease(Version))
            {
                return 1;
            }

            // Converse: Off cycle release on the device is always considered to be bigger than any 
            // version numbers in the firmware library.
            if (IsOffCycleRelease(deviceVersion))
            {
                return -1;
            }

            return base.CompareVersions(deviceVersion, deviceDateCode);
        }

        /// <summary>
        /// Off-cycle means a non-empty version that is one character long or whose second character
        /// is not '.'. Example: "V.45" is not off-cycle; "AB.1" is.
        /// </summary>
        private static bool IsOffCycleRelease(string jetDirectVersion)
        {
            if (string.IsNullOrEmpty(jetDirectVersion))
            {
                return false;
            }
            else if (jetDirectVersion.Length < 2)
            {
                return true;
            }
            else if (jetDirectVersion[1] != '.')
            {
                return true;
            }
            return false;
        }
    }
}
