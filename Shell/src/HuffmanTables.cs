/// <summary>
/// Holds the length/literal and distance trees that compressed blocks are decoded with.
/// </summary>
internal sealed class HuffmanTables
{
    internal HuffmanNode LengthTree;
    internal HuffmanNode DistanceTree;
}
