/// <summary>
/// Pairs a code value with its bit length; ReadDynamicTables fills in Length.
/// </summary>
internal struct HuffmanEntry
{
    public int Code;
    public int Length;
}
