using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the query filter device change, handed between the data layer and its callers.
    /// </summary>
    public class QueryFilterDeviceChangeVO : QueryFilterVO
    {
    }
}
