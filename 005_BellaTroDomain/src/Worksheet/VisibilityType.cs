namespace BellaTro.Domain.Worksheet
{
    /// <summary>
    /// How a worksheet is shown in the workbook.
    /// </summary>
    public enum VisibilityType
    {
        Visible,
        Hidden,
        VeryHidden
    }
}
