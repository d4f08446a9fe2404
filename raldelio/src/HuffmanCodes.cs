/// <summary>
/// Decoding trees for one compressed block.
/// </summary>
internal sealed class HuffmanCodes
{
	internal HuffmanNode LiteralTree;
	internal HuffmanNode DistanceTree;
}
