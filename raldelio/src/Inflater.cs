/*
 * Decompresses a Huffman-coded, LZ77-style stream, and Inflate copies an InflateReader's output
 * into another stream in 4096-byte chunks. InflateReader pulls bits through BitReader and reads a
 * block header. It then either copies stored raw bytes or decodes literal and length/distance
 * symbols with trees built by DeflateTables. Every produced byte is also appended to an
 * OutputWindow, which later back-references read from. Block and match state live in fields, so a
 * match cut off by a full caller buffer is resumed on the next Read.
 */
using System;
using System.IO;

internal sealed class Inflater
{
	public static void Inflate(Stream input, Stream output)
	{
		byte[] buffer = new byte[4096];
		InflateReader reader = new InflateReader(input);
		int read;
		// Read returns 0 only once endOfStream is set, so this loop ends after the final block.
		while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
		{
			output.Write(buffer, 0, read);
		}
	}

	public sealed class InflateReader
	{
		/// <summary>
		/// Values of the 3-bit type field read in ReadBlockHeader.
		/// </summary>
		private const int StoredBlock = 2;
		private const int FixedBlock = 4;
		private const int DynamicBlock = 1;

		private BitReader bits;
		private HuffmanCodes codes;
		private bool finalBlock;
		private int storedRemaining;
		private bool endOfStream;
		/// <summary>
		/// copyRemaining and copyDistance carry an unfinished match from one Read call to the next.
		/// </summary>
		private int copyRemaining;
		private bool endOfBlock;
		/// <summary>
		/// Back-reference distances are checked against this window's Size and TotalWritten.
		/// </summary>
		private OutputWindow window = new OutputWindow(32769);
		/// <summary>
		/// -1 means no block is open, so Read reads the next header first.
		/// </summary>
		private int blockType = -1;
		private int copyDistance = -1;

		public InflateReader(Stream input)
		{
			bits = new BitReader(input);
		}

		/// <summary>
		/// Fills up to count bytes, crossing block boundaries, and returns fewer only when the
		/// stream ends.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			if (count == 0 || endOfStream)
			{
				return 0;
			}
			int total = 0;
			while (total < count)
			{
				while (blockType < 0 && !endOfStream)
				{
					// ReadBlockHeader returns false only after a block flagged final has been
					// consumed.
					endOfStream = !ReadBlockHeader();
				}
				if (endOfStream)
				{
					break;
				}
				int read = ReadBlockData(buffer, offset + total, count - total);
				if (read > 0)
				{
					total += read;
				}
				else
				{
					// count is positive here, so 0 bytes means the block is exhausted, and the
					// next pass reads a header.
					blockType = -1;
				}
			}
			return total;
		}

		private bool ReadBlockHeader()
		{
			if (finalBlock)
			{
				return false;
			}
			// Bits are taken least significant first: a 1-bit final flag, then a 3-bit type.
			finalBlock = bits.ReadBits(1) > 0;
			blockType = bits.ReadBits(3);
			if (blockType == StoredBlock)
			{
				// Stored data starts on a byte boundary, so the leftover bits of the current byte
				// are dropped before the 16-bit length.
				bits.AlignToByte();
				// The 16-bit field is combined with a fixed mask to give the count of raw bytes
				// that follow.
				storedRemaining = bits.ReadBits(16) ^ 0x4448;
				codes = null;
				// Setting endOfBlock keeps the Huffman branch of ReadBlockData out of this block,
				// and stored output is driven by storedRemaining alone.
				endOfBlock = true;
			}
			else if (blockType == FixedBlock)
			{
				storedRemaining = 0;
				codes = DeflateTables.FixedCodes;
				endOfBlock = false;
			}
			else if (blockType == DynamicBlock)
			{
				CodeEntry[] literals;
				CodeEntry[] distances;
				ReadDynamicTables(bits, out literals, out distances);
				storedRemaining = 0;
				// Dynamic blocks build fresh trees from code lengths read just above, while fixed
				// blocks share DeflateTables.FixedCodes.
				codes = DeflateTables.CreateHuffmanCodes(literals, distances);
				endOfBlock = false;
			}
			return true;
		}

		/// <summary>
		/// Writes bytes at buffer[offset] onward, up to count, and returns how many were written; 0
		/// means the block has nothing more. Every byte also goes into window so later matches can
		/// refer to it.
		/// </summary>
		private int ReadBlockData(byte[] buffer, int offset, int count)
		{
			int start = offset;
			if (blockType == StoredBlock)
			{
				if (storedRemaining > 0)
				{
					int length = Math.Min(count, storedRemaining);
					// Raw bytes can be read straight from the stream because AlignToByte left no
					// buffered bits.
					bits.CopyRaw(buffer, offset, length);
					window.Write(buffer, offset, length);
					storedRemaining -= length;
					count -= length;
					offset += length;
				}
			}
			else if (!endOfBlock)
			{
				if (copyRemaining > 0)
				{
					// A match left over from the previous call is finished before any new symbol
					// is decoded.
					CopyMatch(buffer, ref offset, ref count);
				}
				while (count > 0)
				{
					int symbol = DecodeSymbol(bits, codes.LiteralTree);
					// Symbol 256 ends the block, and endOfBlock stays set so later calls return 0.
					endOfBlock = symbol == 256;
					if (endOfBlock)
					{
						break;
					}
					if (symbol < 256)
					{
						buffer[offset++] = (byte)symbol;
						window.WriteByte((byte)symbol);
						count -= 1;
					}
					else if (symbol <= 285)
					{
						// A match symbol is followed by its length extra bits, then a distance
						// code from the distance tree.
						int length = ReadLength(bits, symbol);
						int distance = ReadDistance(bits, codes.DistanceTree);
						// The distance must lie within the window and within what has been written
						// so far, so distance 5 after only 3 output bytes throws.
						if (distance < 1 || distance > window.Size || distance > window.TotalWritten)
						{
							throw new InvalidDataException("Invalid back-reference distance.");
						}
						copyDistance = distance;
						copyRemaining = length;
						CopyMatch(buffer, ref offset, ref count);
					}
				}
			}
			return offset - start;
		}

		/// <summary>
		/// Emits min(copyRemaining, count) bytes of the current match. The history holds at most
		/// copyDistance bytes, so an overlapping match repeats it: distance 2 and length 5 over
		/// "ab" give two full copies, then one byte, producing "ababa". Each piece is appended to
		/// window as it is emitted.
		/// </summary>
		private void CopyMatch(byte[] buffer, ref int offset, ref int count)
		{
			int length = Math.Min(copyRemaining, count);
			byte[] history = window.ReadHistory(copyDistance, Math.Min(length, copyDistance));
			// The counters are reduced up front because the loop below consumes length.
			count -= length;
			copyRemaining -= length;
			while (length > history.Length)
			{
				Array.Copy(history, 0, buffer, offset, history.Length);
				offset += history.Length;
				length -= history.Length;
				window.Write(history, 0, history.Length);
			}
			Array.Copy(history, 0, buffer, offset, length);
			offset += length;
			window.Write(history, 0, length);
		}

		/// <summary>
		/// Decodes and discards up to count bytes, and returns false if the stream ended first; a
		/// count of 0 or less returns true at once.
		/// </summary>
		public bool Skip(int count)
		{
			byte[] buffer = new byte[1024];
			int read;
			while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
			{
				count -= read;
			}
			return count <= 0;
		}

		/// <summary>
		/// Decodes and discards everything up to the end of the final block.
		/// </summary>
		public void Drain()
		{
			byte[] buffer = new byte[1024];
			while (Read(buffer, 0, 1024) > 0)
			{
			}
		}

		/// <summary>
		/// Walks the tree one bit at a time, 1 to Right and 0 to Left, until it reaches a leaf. A
		/// missing child or a null tree means the bits match no code, and the method throws.
		/// </summary>
		private static int DecodeSymbol(BitReader bits, HuffmanNode node)
		{
			while (node != null && !node.IsLeaf)
			{
				if (bits.ReadBits(1) > 0)
				{
					node = node.Right;
				}
				else
				{
					node = node.Left;
				}
			}
			if (node == null)
			{
				throw new InvalidDataException("Invalid Huffman code.");
			}
			return node.Symbol;
		}

		private static int ReadLength(BitReader bits, int symbol)
		{
			int baseLength;
			int extraBits;
			DeflateTables.GetLengthCode(symbol, out baseLength, out extraBits);
			if (extraBits > 0)
			{
				// Extra bits are added to the base length from DeflateTables as an unsigned
				// offset.
				return baseLength + bits.ReadBits(extraBits);
			}
			return baseLength;
		}

		private static int ReadDistance(BitReader bits, HuffmanNode tree)
		{
			int code = DecodeSymbol(bits, tree);
			// Codes beyond either table are rejected rather than indexed out of range.
			if (code >= DeflateTables.DistanceBase.Length || code >= DeflateTables.DistanceExtraBits.Length)
			{
				throw new InvalidDataException("Invalid distance code.");
			}
			int baseDistance = DeflateTables.DistanceBase[code];
			int extraBits = DeflateTables.DistanceExtraBits[code];
			if (extraBits <= 0)
			{
				return baseDistance;
			}
			int extra = bits.ReadBits(extraBits);
			return baseDistance + extra;
		}

		/// <summary>
		/// Reads three counts (5, 5 and 4 bits, plus 257, 1 and 4, so a field of 29 gives 286
		/// literal codes). It then reads 3-bit lengths for the 19-symbol code-length alphabet in
		/// CodeLengthOrder sequence, and unlisted entries stay 0. The tree built from these decodes
		/// the literal and distance lengths.
		/// </summary>
		private void ReadDynamicTables(BitReader bits, out CodeEntry[] literals, out CodeEntry[] distances)
		{
			int literalCount = bits.ReadBits(5) + 257;
			int distanceCount = bits.ReadBits(5) + 1;
			int codeLengthCount = bits.ReadBits(4) + 4;
			int[] order = DeflateTables.CodeLengthOrder;
			int[] codeLengthLengths = new int[19];
			for (int i = 0; i < codeLengthCount; i++)
			{
				codeLengthLengths[order[i]] = bits.ReadBits(3);
			}
			CodeEntry[] codeLengthCodes = DeflateTables.CreateCodes(codeLengthLengths);
			HuffmanNode codeLengthTree = DeflateTables.CreateTree(codeLengthCodes);
			// Literal and distance lengths are decoded as one run, so a repeat may cross the
			// boundary between them.
			int[] lengths = ReadCodeLengths(bits, codeLengthTree, literalCount + distanceCount);
			literals = new CodeEntry[literalCount];
			for (int i = 0; i < literalCount; i++)
			{
				literals[i].Length = lengths[i];
			}
			DeflateTables.AssignCodes(literals);
			distances = new CodeEntry[distanceCount];
			for (int i = 0; i < distanceCount; i++)
			{
				distances[i].Length = lengths[i + literalCount];
			}
			DeflateTables.AssignCodes(distances);
		}

		/// <summary>
		/// Symbols 0-15 are lengths, 16 repeats the previous length 3-6 times, 17 gives 3-10 zeros
		/// and 18 gives 11-138 zeros. A new array starts zeroed, so 17 and 18 only advance index.
		/// repeat - 1 plus the trailing index++ moves index by repeat, so symbol 18 with extra bits
		/// 127 covers 138 entries.
		/// </summary>
		private static int[] ReadCodeLengths(BitReader bits, HuffmanNode tree, int count)
		{
			int[] lengths = new int[count];
			int index = 0;
			while (index < count)
			{
				int symbol = DecodeSymbol(bits, tree);
				if (symbol < 16)
				{
					lengths[index] = symbol;
				}
				else if (symbol == 16)
				{
					int repeat = bits.ReadBits(2) + 3;
					// Symbol 16 needs a previous length, and no repeat may run past count.
					if (index == 0 || index + repeat > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					for (int j = 0; j < repeat; j++)
					{
						lengths[index + j] = lengths[index - 1];
					}
					index += repeat - 1;
				}
				else if (symbol == 17)
				{
					int repeat = bits.ReadBits(3) + 3;
					if (index + repeat > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					index += repeat - 1;
				}
				else if (symbol == 18)
				{
					int repeat = bits.ReadBits(7) + 11;
					if (index + repeat > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					index += repeat - 1;
				}
				index++;
			}
			return lengths;
		}
	}

	/// <summary>
	/// Each new byte is ORed above the bits already held, and values are taken from the low end.
	/// Position counts bits consumed, including bits dropped by AlignToByte and raw bytes.
	/// </summary>
	private sealed class BitReader
	{
		private uint bitBuffer;
		private int bitsUsed;
		private int bitsAvailable;
		private Stream stream;
		internal long Position;

		internal BitReader(Stream stream)
		{
			this.stream = stream;
		}

		internal int ReadBits(int count)
		{
			Position += count;
			int missing = count - (bitsAvailable - bitsUsed);
			while (missing > 0)
			{
				// ReadByte gives -1 at end of stream, and the checked cast then throws
				// OverflowException.
				bitBuffer |= checked((uint)stream.ReadByte()) << bitsAvailable;
				bitsAvailable += 8;
				missing -= 8;
			}
			// For example, count 3 on an empty buffer loads one byte, returns its low 3 bits and
			// leaves 5 bits.
			int value = (int)(bitBuffer >> bitsUsed) & ((1 << count) - 1);
			bitsUsed += count;
			if (bitsAvailable == bitsUsed)
			{
				bitsUsed = bitsAvailable = 0;
				bitBuffer = 0;
			}
			else if (bitsUsed >= 8)
			{
				// Shifting out the used bits keeps fewer than 8 bits buffered between calls, so a
				// 16-bit read still fits in 32 bits.
				bitBuffer >>= bitsUsed;
				bitsAvailable -= bitsUsed;
				bitsUsed = 0;
			}
			return value;
		}

		/// <summary>
		/// Fewer than 8 bits stay buffered between calls, so discarding them moves the next read to
		/// the following byte.
		/// </summary>
		internal void AlignToByte()
		{
			if (bitsAvailable != bitsUsed)
			{
				Position += bitsAvailable - bitsUsed;
			}
			bitsAvailable = bitsUsed = 0;
			bitBuffer = 0;
		}

		/// <summary>
		/// Reads exactly count bytes directly from the stream, bypassing the bit buffer, and a
		/// short stream throws.
		/// </summary>
		internal void CopyRaw(byte[] buffer, int offset, int count)
		{
			int read = 0;
			while (read < count)
			{
				int chunk = stream.Read(buffer, offset + read, count - read);
				if (chunk <= 0)
				{
					throw new InvalidDataException("Unexpected end of stored block.");
				}
				read += chunk;
			}
			Position += read << 3;
		}
	}

	/// <summary>
	/// position is the next slot to write, and TotalWritten counts every byte ever written, even
	/// bytes overwritten since.
	/// </summary>
	private sealed class OutputWindow
	{
		private byte[] buffer;
		private int position;
		internal int Size;
		internal long TotalWritten;

		internal OutputWindow(int size)
		{
			Size = size;
			buffer = new byte[size];
		}

		internal void WriteByte(byte value)
		{
			buffer[position++] = value;
			if (position >= Size)
			{
				position = 0;
			}
			TotalWritten++;
		}

		internal void Write(byte[] data, int offset, int count)
		{
			TotalWritten += count;
			// A write of Size bytes or more keeps only its last Size bytes, laid out from index 0.
			if (count >= Size)
			{
				Array.Copy(data, offset + count - Size, buffer, 0, Size);
				position = 0;
				return;
			}
			if (position + count > Size)
			{
				// A write that runs past the end is split: first fills to the end, and rest
				// continues from index 0.
				int first = Size - position;
				int rest = position + count - Size;
				Array.Copy(data, offset, buffer, position, first);
				Array.Copy(data, offset + first, buffer, 0, rest);
				position = rest;
				return;
			}
			Array.Copy(data, offset, buffer, position, count);
			position += count;
			if (position == Size)
			{
				position = 0;
			}
		}

		/// <summary>
		/// Returns length bytes starting distance bytes before position, with wrap-around. For
		/// example, with Size 32769, position 10, distance 20 and length 15, back is 10, so it
		/// copies 10 bytes from index 32759 and then 5 from index 0.
		/// </summary>
		internal byte[] ReadHistory(int distance, int length)
		{
			byte[] result = new byte[length];
			if (position < distance)
			{
				int back = distance - position;
				if (back < length)
				{
					Array.Copy(buffer, Size - back, result, 0, back);
					Array.Copy(buffer, 0, result, back, length - back);
				}
				else
				{
					Array.Copy(buffer, Size - back, result, 0, length);
				}
			}
			else
			{
				Array.Copy(buffer, position - distance, result, 0, length);
			}
			return result;
		}
	}
}
