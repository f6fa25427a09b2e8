using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the sort filter, handed between the data layer and its callers.
    /// </summary>
    public class SortFilterVO
    {
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public Common.State State { get; set; }
        public string TableAndFieldName { get; set; } = String.Empty;
        public Common.LSSortOrder Type { get; set; }
    }
}
