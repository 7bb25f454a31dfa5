namespace BellaTro.Domain.Worksheet
{
    /// <summary>
    /// The kind of a chart; Invalid for kinds the analysis does not tell apart.
    /// </summary>
    public enum ChartType
    {
        Area,
        Bar,
        Column,
        Line,
        Pie,
        Invalid
    }
}
