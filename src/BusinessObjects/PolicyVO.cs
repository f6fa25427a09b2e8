using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the policy: its XML document and its meta data.
    /// </summary>
    public class PolicyVO
    {
        public PolicyMetaDataVO PolicyMetaDataVO { get; set; } = new PolicyMetaDataVO();
        public string PolicyXML { get; set; } = String.Empty;

        /// <summary>
        /// Copies the policy and its meta data from another policy VO; the version only when copyVersionFlag is set
        /// </summary>
        public virtual void CopyFrom(PolicyVO o, bool copyVersionFlag)
        {
            this.PolicyXML = o.PolicyXML;
            PolicyMetaDataVO from = o.PolicyMetaDataVO;
            PolicyMetaDataVO to = this.PolicyMetaDataVO;
            to.ID = from.ID;
            if (copyVersionFlag)
            {
                to.DBVersion = from.DBVersion;
            }
            to.Name = from.Name;
            to.Version = from.Version;
            to.PolicySetId = from.PolicySetId;
            to.PolicyState = from.PolicyState;
            to.State = from.State;
            to.LastUpdated = from.LastUpdated;
            to.LastUsed = from.LastUsed;
            to.DateLocked = from.DateLocked;
            to.LockedBy = from.LockedBy;
            to.LockedID = from.LockedID;
            to.ServerRefVO = from.ServerRefVO;
        }
    }
}
