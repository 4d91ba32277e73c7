using OfficeOpenXml;

namespace MenuOnlineFendanix.Utilities
{
    /// <summary>
    /// One worksheet row of a range, read by position from the range's first column.
    /// </summary>
    public class CustomExcelRow
    {
        private readonly ExcelRange range;
        private readonly int row;

        public CustomExcelRow(ExcelRange range, int row)
        {
            this.range = range;
            this.row = row;
        }

        /// <summary>
        /// Index 0 is the range's first column; a column past the range's last one reads as null.
        /// </summary>
        public string? GetTextValue(int index)
        {
            var column = range.Start.Column + index;
            if (column > range.End.Column)
                return null;

            return range.Worksheet.Cells[row, column].Text;
        }
    }
}
