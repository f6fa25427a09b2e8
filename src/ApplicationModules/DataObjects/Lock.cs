/*
 * Holds one lock record as three public fields: who, id and when, set directly or by the
 * three-argument constructor.
 */
namespace DataObjects
{
    using System;
    using System.Runtime.CompilerServices;

    public class LockInfo
    {
        public string who = string.Empty;
        public string id = string.Empty;
        /// <summary>
        /// Stays DateTime.MaxValue until set.
        /// </summary>
        public DateTime when = DateTime.MaxValue;

        public LockInfo()
        {
        }

        public LockInfo(string _who, string _id, DateTime _when)
        {
            this.who = _who;
            this.id = _id;
            this.when = _when;
        }
    }
}
