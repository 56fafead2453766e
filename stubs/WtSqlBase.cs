// Stand-in for the SQL helpers of the Wasp.DataAccess library, which can't be had.
namespace Wasp.DataAccess
{
    public class WtSqlBase
    {
        /// <summary>
        /// Doubles single quotes, so the text may stand inside a SQL string literal.
        /// </summary>
        public static string FixQuotes(string sText)
        {
            return sText.Replace("'", "''");
        }
    }
}
