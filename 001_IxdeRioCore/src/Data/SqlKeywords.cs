/*
 * Uppercase SQL keyword constants for building statement text; ORDERBY includes the space between
 * its two words.
 */
namespace IxdeRio.Core.Data
{
    public class SqlKeywords
    {
        public const string SELECT = "SELECT";
        public const string FROM = "FROM";
        public const string WHERE = "WHERE";
        public const string ORDERBY = "ORDER BY";
        public const string ASC = "ASC";
        public const string DESC = "DESC";
        public const string JOIN = "JOIN";
        public const string INNER = "INNER";
        public const string LEFT = "LEFT";
        public const string RIGHT = "RIGHT";
    }
}
