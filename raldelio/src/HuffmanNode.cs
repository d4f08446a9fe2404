/// <summary>
/// Leaves carry Symbol; inner nodes use Left for bit 0 and Right for bit 1.
/// </summary>
internal sealed class HuffmanNode
{
	internal bool IsLeaf;
	internal ushort Symbol;
	internal HuffmanNode Left;
	internal HuffmanNode Right;
}
