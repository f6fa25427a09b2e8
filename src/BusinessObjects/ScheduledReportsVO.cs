/*
 * Describes a scheduled report: its formats, included sections, target group, output file and
 * recipients. Properties are independent; bools start false.
 */
using System;
using System.Collections.Generic;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the scheduled reports, handed between the data layer and its callers.
    /// </summary>
    public class ScheduledReportsVO
    {
        public DateTime CreatedDate { get; set; }
        public long DBVersion { get; set; }
        public bool DevicesAssessed { get; set; }
        public bool DevicesNotAssessed { get; set; }
        /// <summary>
        /// This is a concrete List&lt;string&gt; starting empty, unlike the IList properties of the
        /// other value objects.
        /// </summary>
        public List<string> EmailAddresses { get; set; } = new List<string>();
        public bool ExecutiveSummary { get; set; }
        public string FileLocation { get; set; } = String.Empty;
        public Guid GroupID { get; set; }
        public string GroupName { get; set; } = String.Empty;
        public Guid ID { get; set; }
        /// <summary>
        /// IsCSV and IsPDF are separate bools, so both can be set or neither.
        /// </summary>
        public bool IsCSV { get; set; }
        public bool IsPDF { get; set; }
        public string Name { get; set; } = String.Empty;
        public bool OverWriteFileName { get; set; }
        public bool PolicyItemsAssessed { get; set; }
        public bool Recommendation { get; set; }
        public bool Remediation { get; set; }
        public string ScheduledBy { get; set; } = String.Empty;
    }
}
