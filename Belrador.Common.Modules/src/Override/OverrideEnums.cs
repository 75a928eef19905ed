namespace Belrador.Common.Modules.Override
{
    /// <summary>
    /// The column of the override screen an entry is shown in.
    /// </summary>
    public enum LayoutLocation
    {
        Column1,
        Column2,
        Column3
    }

    /// <summary>
    /// How many columns the override screen shows.
    /// </summary>
    public enum OverrideLayout
    {
        SingleColumn,
        DoubleColumn,
        TripleColumn
    }
}
