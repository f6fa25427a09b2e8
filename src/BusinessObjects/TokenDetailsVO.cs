using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the token details, handed between the data layer and its callers.
    /// </summary>
    public class TokenDetailsVO
    {
        public DateTime CreatedTime { get; set; }
        public long DBVersion { get; set; }
        public DateTime ExpiryTime { get; set; }
        public Guid ID { get; set; }
        public Common.State State { get; set; }
        public string Token { get; set; } = String.Empty;
        public Common.TokenType TokenType { get; set; }
        public Common.TokenUsageType TokenUsageType { get; set; }
    }
}
