/*
 * Builds a query string with one parameter whose value is a comma-separated list of options, e.g.
 * parameter P with options A and B gives "?P=A,B". A null or empty options array gives an empty
 * string, so the result can always be appended to a URL.
 */
using System;
using System.Linq;
using QueryExtensions = Garrefen.Dto.QueryExtensions;

namespace Garrefen.Mobile.Helpers
{
    public class QueryParametersHelper
    {
        public static string PrepareQuery(QueryExtensions.QueryParameters queryParameter, params QueryExtensions.QueryOptions[] queryOptions)
        {
            var result = String.Empty;
            if (queryOptions != null && queryOptions.Any())
            {
                result = "?" + queryParameter.ToString() + "=";
                bool first = true;
                foreach (var option in queryOptions)
                {
                    // A comma goes before every option except the first.
                    if(!first)
                        result += ",";
                    result += option.ToString();
                    first = false;
                }
            }
            return result;
        }
    }
}
