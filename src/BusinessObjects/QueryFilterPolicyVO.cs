using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the query filter policy, handed between the data layer and its callers.
    /// </summary>
    public class QueryFilterPolicyVO : QueryFilterVO
    {
    }
}
