/*
 * Pulls the database name out of a SQL Server connection string, preferring the Initial Catalog
 * value over Database. It returns an empty string when neither is present or the input is null or
 * empty.
 */
using System.Text.RegularExpressions;

namespace BeldeVel.Core.NETStandard.Helpers;

public static class ConnectionStringHelpers
{
    public static string GetDatabaseNameFromSqlServerConnectionString(string connectionString)
    {
        if (!string.IsNullOrEmpty(connectionString))
        {
            // The key is matched case-sensitively and the value runs to the next semicolon or the
            // end: "Server=x;Database=Sales;" gives "Sales".
            var regex = new Regex(@"(?<=Initial Catalog=)([^;]*)(?=;|$)");
            var match = regex.Match(connectionString);

            if (match.Success)
            {
                return match.Value;
            }

            regex = new Regex(@"(?<=Database=)([^;]*)(?=;|$)");
            match = regex.Match(connectionString);

            if (match.Success)
            {
                return match.Value;
            }
        }

        return string.Empty;
    }
}
