/*
 * Enumerates query parameter names and option kinds. QueryParameters.expand is value 0, and
 * QueryOptions starts at Undefined.
 */
using Garrefen.Dto.Entity;

namespace Garrefen.Dto.QueryExtensions
{
    public enum QueryParameters { expand, None, Active }
    public enum QueryOptions { Undefined = 0, Background = 1, Thumbnail = 2, Sort = 3, Order = 4, Filter = 5 }
}
