using System.Linq;

namespace Calranex.Utility
{
    using System;

    /// <summary>
    /// Base class extension methods are handled by the extension name space
    /// </summary>
    public static class BaseClassExtensions
    {

        public static string WrapWithQuotesIfContainsComman(this string pString)
        {
            if (string.IsNullOrEmpty(pString))
            {
                return "";
            }
            if (pString.Contains(","))
            {
                return "\"" + pString.Trim() + "\"";
            }
            return pString.Trim();
        }

        public static string QuerySafe(this string pString)
        {
            if (string.IsNullOrEmpty(pString))
            {
                return "";
            }
            string tempString = pString.Trim();
            // Every apostrophe is doubled, so "O''Brien" keeps both of its own: "O''''Brien".
            tempString = tempString.Replace("'", "''");
            // An escaped percent sign is collapsed first, so "50\%" and "50%" both end as "50\%".
            tempString = tempString.Replace("\\%", "%");
            tempString = tempString.Replace("%", "\\%");
            return tempString;
        }

    }
}
