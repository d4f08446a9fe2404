/// <summary>
/// Node of a binary decoding tree: a leaf holds a symbol, and an inner node branches on one bit.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode Left;
    internal HuffmanNode Right;
}
