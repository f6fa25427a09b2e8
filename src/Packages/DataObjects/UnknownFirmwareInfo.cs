/*
 * A placeholder firmware record with type Unknown, "Unknown" strings and the minimum date, whose
 * CompareVersions returns -1 for any input.
 */
using Common;
using System;

namespace DataObjects
{
    public class UnknownFirmwareInfo : FirmwareInfo
    {
        private const string UNKNOWN = "Unknown";

        public UnknownFirmwareInfo()
            : base(FirmwareType.Unknown, UNKNOWN, UNKNOWN, DateTime.MinValue, UNKNOWN)
        {
        }
        
        public override int CompareVersions(string testVersion, DateTime testDateCode)
        {
            return -1;
        }
    }
}
