using System;
using System.Collections.Generic;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the reason, handed between the data layer and its callers.
    /// </summary>
    public class ReasonVO
    {
        public Common.ReasonStatus AssessmentStatus { get; set; }
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public Common.ItemId PolicyItemId { get; set; }
        public Common.ReasonId ReasonId { get; set; }
        public IDictionary<Common.ReasonValueName, ReasonValueVO> ReasonValuesVO { get; set; } = new Dictionary<Common.ReasonValueName, ReasonValueVO>();
        public Common.State State { get; set; }
    }
}
