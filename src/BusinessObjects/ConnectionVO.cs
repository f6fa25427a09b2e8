using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the connection, handed between the data layer and its callers.
    /// </summary>
    public class ConnectionVO
    {
        public long DBVersion { get; set; }
        public string HostName { get; set; } = String.Empty;
        public Guid ID { get; set; }
        public string IPAddress { get; set; } = String.Empty;
        public DateTime LastAssessed { get; set; }
        public string LastAssessedPolicyName { get; set; } = String.Empty;
        public string MacAddress { get; set; } = String.Empty;
        public Common.MaxAssessmentStatus MaxAssessmentStatus { get; set; }
        public int NumberRecommendations { get; set; }
        public int Port { get; set; }
        public Common.State State { get; set; }
    }
}
