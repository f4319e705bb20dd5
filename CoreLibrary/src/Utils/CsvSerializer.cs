/*
 * Holds the semicolon used as the CSV field separator.
 */
namespace CoreLibrary.Utils {
    public static class CsvSerializer {
        public const string SEPARATOR = ";";
    }
}
