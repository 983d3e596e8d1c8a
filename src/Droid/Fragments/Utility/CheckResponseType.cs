/*
 * Treats text as JSON when its first non-blank character is { or [.
 */
using System.Linq;

namespace RailApp.Droid.Fragments.Utility
{
    public class CheckResponseType
    {
        public static bool IsJson(string jsonData)
        {
            return jsonData.Trim().Length > 0 && "{[".Contains(jsonData.Trim().Substring(0, 1));
        }
    }
}
