// Stand-in for the Facebook SDK's Facebook.Unity.HttpMethod and Utilities (ToCommaSeparateList).
using System.Collections.Generic;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST
    }

    public static class Utilities
    {
        public static string ToCommaSeparateList(this IEnumerable<string> list)
        {
            if (list == null)
            {
                return string.Empty;
            }
            return string.Join(",", list);
        }
    }
}
