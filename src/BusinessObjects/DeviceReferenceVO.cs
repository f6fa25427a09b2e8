using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the device reference, handed between the data layer and its callers.
    /// </summary>
    public class DeviceReferenceVO
    {
        public ConnectionReferenceVO ConnectionRefVO { get; set; } = new ConnectionReferenceVO();
        public long DBVersion { get; set; }
        public Guid DeviceDBRef { get; set; }
        public Guid ID { get; set; }
    }
}
