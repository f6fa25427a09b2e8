using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the query filter task, handed between the data layer and its callers.
    /// </summary>
    public class QueryFilterTaskVO : QueryFilterVO
    {
    }
}
