using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the query filter device, handed between the data layer and its callers.
    /// Its group (GroupID, GroupName) is the one of QueryFilterVO.
    /// </summary>
    public class QueryFilterDeviceVO : QueryFilterVO
    {
    }
}
