namespace TelroDor
{
    /// <summary>
    /// Separators for the text rows: cells are split on tabs and each cell is trimmed of quotes.
    /// </summary>
    public static class DataTableExtension
    {
        public static readonly char[] DataSplitSeparators = new char[] { '\t' };
        public static readonly char[] DataTrimSeparators = new char[] { '\"' };
    }
}
