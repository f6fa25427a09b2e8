using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the reason value, handed between the data layer and its callers.
    /// </summary>
    public class ReasonValueVO
    {
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public Common.LabelValue LabelValue { get; set; }
        public Common.State State { get; set; }
    }
}
