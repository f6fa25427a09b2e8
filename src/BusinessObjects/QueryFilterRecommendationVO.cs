using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the query filter recommendation, handed between the data layer and its callers.
    /// </summary>
    public class QueryFilterRecommendationVO : QueryFilterVO
    {
    }
}
