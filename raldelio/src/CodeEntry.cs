/// <summary>
/// A symbol and its code length; zero length means unused.
/// </summary>
internal struct CodeEntry
{
	public int Symbol;
	public int Length;
}
