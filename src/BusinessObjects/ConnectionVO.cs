using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the connection, handed between the data layer and its callers.
    /// </summary>
    public class ConnectionVO
    {
        public long DBVersion { get; set; }
        public string HostName { get; set; }
        public Guid ID { get; set; }
        public string IPAddress { get; set; }
        public DateTime LastAssessed { get; set; }
        public string LastAssessedPolicyName { get; set; }
        public string MacAddress { get; set; }
        public Common.MaxAssessmentStatus MaxAssessmentStatus { get; set; }
        public int NumberRecommendations { get; set; }
        public int Port { get; set; }
        public Common.State State { get; set; }
    }
}
