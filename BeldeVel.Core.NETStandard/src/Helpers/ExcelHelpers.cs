/*
 * Converts a 1-based column number to spreadsheet letters as bijective base 26: 1 is "A", 26 is
 * "Z" and 28 is "AB" (the first step takes 'B' from remainder 1, the next takes 'A'); zero or a
 * negative number gives an empty string.
 */
namespace BeldeVel.Core.NETStandard.Helpers;

public static class ExcelHelpers
{
    public static string GetExcelColumnName(int columnNumber) {
        //https://stackoverflow.com/a/27861784
        int dividend = columnNumber;
        string columnName =String.Empty;
        while (dividend > 0) {
            int modulo = (dividend - 1) % 26;
            char columnChar = Convert.ToChar(65 + modulo);
            columnName =  columnChar + columnName;
            dividend = (dividend - modulo) / 26;
        }
        return columnName;
    }
};
