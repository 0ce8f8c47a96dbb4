using Garrefen.Dto.Entity;

namespace Garrefen.Dto.QueryExtensions
{
    /// <summary>
    /// Member names are used as query text, so lower case must be kept.
    /// </summary>
    public enum QueryParameters { expand }
    public enum QueryOptions { Undefined = 0, Background = 1, Thumbnail = 2 }
}
