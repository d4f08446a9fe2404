/*
 * Decompresses a Huffman-coded block stream that is read bit by bit from an underlying Stream.
 * CopyStream pulls output through InflateStream.Read, which alternates between parsing a block
 * header and producing bytes from that block until the final block ends. BitReader supplies bits
 * least significant first, plus raw bytes for stored blocks. Every byte produced is also written
 * to OutputWindow, so later length/distance back-references can copy from it. A back-reference
 * that does not fit the caller's buffer is kept in pendingLength and pendingDistance and finished
 * on the next Read, so output can be requested in chunks of any size.
 */
using System;
using System.Linq;
using System.IO;

internal sealed class Inflater
{
    /// <summary>
    /// Copies all decompressed bytes into dest in 4096-byte chunks; Read returns 0 here only once
    /// the stream has ended.
    /// </summary>
    public static void CopyStream(Stream src, Stream dest)
    {
        byte[] buffer = new byte[4096];
        var input = new InflateStream(src);
        while (true)
        {
            var len = input.Read(buffer, 0, buffer.Length);
            if (len <= 0)
                break;
            dest.Write(buffer, 0, len);
        }
    }

    public sealed class InflateStream
    {
        /// <summary>
        /// These values are compared against the 3-bit type field read in ReadBlockHeader.
        /// </summary>
        private const int StoredBlock = 2;
        private const int DynamicBlock = 3;
        private const int FixedBlock = 4;

        private BitReader reader;
        private HuffmanTables tables;
        /// <summary>
        /// This is set from each header's first bit; once it is true, the next header request
        /// returns false, which ends the stream.
        /// </summary>
        private bool isFinalBlock;
        /// <summary>
        /// Counts the bytes still to copy from the current stored block.
        /// </summary>
        private int storedRemaining;
        private long blockStart;
        private long blockEnd;
        private bool endOfStream;
        /// <summary>
        /// Counts the bytes of a back-reference not yet copied because the caller's buffer filled;
        /// ReadBlockData resumes them before decoding anything new.
        /// </summary>
        private int pendingLength;
        /// <summary>
        /// Becomes true after end-of-block symbol 256, so the next ReadBlockData returns 0 and Read
        /// moves to the next header.
        /// </summary>
        private bool blockDone;
        private OutputWindow window = new OutputWindow(32769);
        /// <summary>
        /// A value of -1 means no block is active, so a header must be read before more data.
        /// </summary>
        private int blockType = -1;
        private int pendingDistance = -1;

        public InflateStream(Stream stream)
        {
            reader = new BitReader(stream);
        }

        /// <summary>
        /// Fills buffer[offset..offset+count) across as many blocks as needed; it returns less than
        /// count only when the final block has ended.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || endOfStream)
                return 0;

            int total = 0;
            while (total < count)
            {
                while (blockType < 0 && !endOfStream)
                    endOfStream = !ReadBlockHeader();

                if (endOfStream)
                    break;

                int read = ReadBlockData(buffer, offset + total, count - total);
                if (read > 0)
                    total += read;
                else
                    blockType = -1;
            }
            return total;
        }

        private bool ReadBlockHeader()
        {
            if (isFinalBlock)
                return false;

            blockStart = reader.BitPosition;
            isFinalBlock = reader.ReadBits(1) > 0;
            blockType = reader.ReadBits(3);

            if (blockType == StoredBlock)
            {
                // Stored data starts on a byte boundary, so the rest of the current byte is
                // dropped before the 16-bit length is read.
                reader.AlignToByte();
                // The length field is stored XORed with a fixed mask; the result is the number of
                // raw bytes to copy.
                int length = reader.ReadBits(16) ^ 0xBB76;
                storedRemaining = length;
                tables = null;
                blockDone = true;
            }
            else if (blockType == FixedBlock)
            {
                storedRemaining = 0;
                tables = o.hg;
                blockDone = false;
            }
            else if (blockType == DynamicBlock)
            {
                HuffmanEntry[] literals;
                HuffmanEntry[] distances;
                ReadDynamicTables(reader, out literals, out distances);
                tables = o.hq(literals, distances);
                storedRemaining = 0;
                blockDone = false;
            }

            blockEnd = reader.BitPosition;
            return true;
        }

        /// <summary>
        /// Produces up to count bytes from the current block and returns how many it produced; 0
        /// means the block is finished, either because its stored bytes are used up or because its
        /// end symbol was already seen.
        /// </summary>
        private int ReadBlockData(byte[] buffer, int offset, int count)
        {
            int start = offset;

            if (blockType == StoredBlock)
            {
                if (storedRemaining > 0)
                {
                    int n = Math.Min(count, storedRemaining);
                    reader.ReadRaw(buffer, offset, n);
                    // Stored bytes also go into the window, so later compressed blocks can refer
                    // back to them.
                    window.Write(buffer, offset, n);
                    storedRemaining -= n;
                    count -= n;
                    offset += n;
                }
            }
            else if (!blockDone)
            {
                if (pendingLength > 0)
                    CopyPending(buffer, ref offset, ref count);

                while (count > 0)
                {
                    int symbol = DecodeSymbol(reader, tables.LengthTree);
                    // Symbol 256 ends the block without writing anything; the next call returns 0.
                    blockDone = symbol == 256;
                    if (blockDone)
                        break;

                    if (symbol < 256)
                    {
                        buffer[offset++] = (byte)symbol;
                        window.WriteByte((byte)symbol);
                        count--;
                    }
                    else if (symbol <= 285)
                    {
                        // Symbols 257–285 are lengths: the length comes from the symbol plus its
                        // extra bits, and a distance code follows.
                        int length = DecodeLength(reader, symbol);
                        int distance = DecodeDistance(reader, tables.DistanceTree);
                        // The distance must fall within both the window and the bytes produced so
                        // far; otherwise the copy would read history that does not exist.
                        if (distance <= 0 || distance > window.Size || distance > window.TotalWritten)
                            throw new InvalidDataException("Invalid back-reference distance in compressed data.");
                        pendingDistance = distance;
                        pendingLength = length;
                        CopyPending(buffer, ref offset, ref count);
                    }
                }
            }

            blockEnd = reader.BitPosition;
            return offset - start;
        }

        /// <summary>
        /// Copies min(pendingLength, count) bytes of the pending back-reference into buffer and the
        /// window. When the distance is shorter than the length, only distance bytes exist to copy,
        /// so that chunk is repeated. For example, distance 2 and length 5 over history "ab" write
        /// "ab", then "ab", then "a".
        /// </summary>
        private void CopyPending(byte[] buffer, ref int offset, ref int count)
        {
            int n = Math.Min(pendingLength, count);
            // At most distance bytes are fetched, because bytes any closer are being produced by
            // this same copy.
            byte[] bytes = window.GetRecentBytes(pendingDistance, Math.Min(n, pendingDistance));
            count -= n;
            pendingLength -= n;

            while (n > bytes.Length)
            {
                Array.Copy(bytes, 0, buffer, offset, bytes.Length);
                offset += bytes.Length;
                n -= bytes.Length;
                // Each repetition is also written to the window, so a copy resumed on a later call
                // finds the window aligned with the output.
                window.Write(bytes, 0, bytes.Length);
            }

            Array.Copy(bytes, 0, buffer, offset, n);
            offset += n;
            window.Write(bytes, 0, n);
        }

        /// <summary>
        /// Discards up to count output bytes; it returns false if the stream ended before that many
        /// were skipped.
        /// </summary>
        public bool Skip(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
                count -= read;
            return count <= 0;
        }

        public void ReadToEnd()
        {
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks the tree one bit at a time, taking Right on 1 and Left on 0, until a leaf gives
        /// the symbol.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.IsLeaf)
                node = reader.ReadBits(1) > 0 ? node.Right : node.Left;
            return node.Symbol;
        }

        private static int DecodeLength(BitReader reader, int symbol)
        {
            int baseLength;
            int extraBits;
            // The call fills in baseLength and extraBits for the symbol; that many following bits
            // are then added to the base.
            o.ht(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
                return baseLength + reader.ReadBits(extraBits);
            return baseLength;
        }

        private static int DecodeDistance(BitReader reader, HuffmanNode tree)
        {
            int symbol = DecodeSymbol(reader, tree);
            int baseDistance = o.hk[symbol];
            int extraBits = o.hl[symbol];
            if (extraBits <= 0)
                return baseDistance;
            return baseDistance + reader.ReadBits(extraBits);
        }

        /// <summary>
        /// Reads the counts (5, 5 and 4 bits plus 257, 1 and 4; for example, 29, 29 and 15 give
        /// 286, 30 and 19), then 3-bit lengths placed at the positions listed in order, leaving the
        /// other entries of the 19 at 0. The resulting tree decodes one combined run of lengths,
        /// which is split after literalCount entries, so a repeat may span both tables.
        /// </summary>
        private void ReadDynamicTables(BitReader reader, out HuffmanEntry[] literals, out HuffmanEntry[] distances)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = o.hh;
            int[] codeLengths = new int[19];

            for (int i = 0; i < codeLengthCount; i++)
                codeLengths[order[i]] = reader.ReadBits(3);

            HuffmanEntry[] codeLengthEntries = o.ho(codeLengths);
            HuffmanNode codeLengthTree = o.hr(codeLengthEntries);
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

            literals = new HuffmanEntry[literalCount];
            for (int i = 0; i < literalCount; i++)
                literals[i].Length = lengths[i];
            o.hp(literals);

            distances = new HuffmanEntry[distanceCount];
            for (int i = 0; i < distanceCount; i++)
                distances[i].Length = lengths[i + literalCount];
            o.hp(distances);
        }

        /// <summary>
        /// Decodes count code lengths. Symbols 0–15 are lengths, 16 repeats the previous length 3–6
        /// times, and 17 and 18 give 3–10 and 11–138 zeros, which need no stores because the array
        /// starts zeroed. For example, symbol 18 at index 5 with extra bits 0 covers indices 5–15
        /// and leaves index at 16 after the shared increment.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            int index = 0;

            while (index < count)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[index] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    // A repeat of the previous length needs a previous entry, and no repeat may
                    // run past count.
                    if (index == 0 || index + repeat > count)
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    for (int j = 0; j < repeat; j++)
                        lengths[index + j] = lengths[index - 1];
                    index += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int repeat = reader.ReadBits(3) + 3;
                    if (index + repeat > count)
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    index += repeat - 1;
                }
                else if (symbol == 18)
                {
                    int repeat = reader.ReadBits(7) + 11;
                    if (index + repeat > count)
                        throw new InvalidDataException("Invalid code length repeat in compressed data.");
                    index += repeat - 1;
                }
                index++;
            }
            return lengths;
        }
    }

    /// <summary>
    /// Reads bits least significant first from a byte stream; after each call fewer than 8 unread
    /// bits stay buffered. BitPosition counts consumed bits, including those skipped by AlignToByte
    /// and bytes read by ReadRaw.
    /// </summary>
    private sealed class BitReader
    {
        private uint bitBuffer;
        private int bitIndex;
        private int bitCount;
        private Stream stream;
        internal long BitPosition;

        internal BitReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Loads whole bytes above the buffered bits until count bits are available, then masks
        /// them out. For example, with bitCount 3 and bitIndex 1, ReadBits(5) loads one byte at
        /// shift 3, returns bits 1–5 and leaves bitIndex at 6.
        /// </summary>
        internal int ReadBits(int count)
        {
            BitPosition += count;
            int missing = count - (bitCount - bitIndex);
            while (missing > 0)
            {
                // ReadByte returns -1 at the end of the stream, and the checked cast to uint then
                // throws OverflowException.
                bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
                bitCount += 8;
                missing -= 8;
            }

            int result = (int)(bitBuffer >> bitIndex) & ((1 << count) - 1);
            bitIndex += count;

            if (bitCount == bitIndex)
            {
                bitIndex = bitCount = 0;
                bitBuffer = 0u;
            }
            else if (bitIndex >= 8)
            {
                bitBuffer >>= bitIndex;
                bitCount -= bitIndex;
                bitIndex = 0;
            }
            return result;
        }

        /// <summary>
        /// Drops the buffered bits, which are always the rest of the last loaded byte, and counts
        /// them in BitPosition.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitCount != bitIndex)
                BitPosition += bitCount - bitIndex;
            bitCount = bitIndex = 0;
            bitBuffer = 0u;
        }

        /// <summary>
        /// Reads exactly count bytes directly from the stream and ignores bitBuffer, which is empty
        /// after aligning and reading the 16-bit stored length; it throws if the stream ends early.
        /// </summary>
        internal void ReadRaw(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int read = stream.Read(buffer, offset + total, count - total);
                if (read <= 0)
                    throw new EndOfStreamException("Compressed data ended inside a stored block.");
                total += read;
                BitPosition += read << 3;
            }
        }
    }

    /// <summary>
    /// Ring buffer of the most recent Size bytes: position is the next slot to write, and
    /// TotalWritten counts all bytes ever written.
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
                position = 0;
            TotalWritten++;
        }

        internal void Write(byte[] data, int offset, int count)
        {
            TotalWritten += count;

            // A write at least Size bytes long replaces the whole window with its last Size bytes.
            if (count >= Size)
            {
                Array.Copy(data, offset + count - Size, buffer, 0, Size);
                position = 0;
                return;
            }

            // Wrapping write: with Size 8, position 6 and count 5, 2 bytes go to slots 6–7 and 3
            // go to slots 0–2, leaving position at 3.
            if (position + count > Size)
            {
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
                position = 0;
        }

        /// <summary>
        /// Returns count bytes starting distance bytes before position, wrapping around the array,
        /// and expects count ≤ distance ≤ Size. For example, Size 8, position 2, distance 5 and
        /// count 4 copy slots 5–7 and then slot 0.
        /// </summary>
        internal byte[] GetRecentBytes(int distance, int count)
        {
            byte[] result = new byte[count];

            if (position < distance)
            {
                int tail = distance - position;
                if (tail < count)
                {
                    Array.Copy(buffer, Size - tail, result, 0, tail);
                    Array.Copy(buffer, 0, result, tail, count - tail);
                }
                else
                {
                    Array.Copy(buffer, Size - tail, result, 0, count);
                }
            }
            else
            {
                Array.Copy(buffer, position - distance, result, 0, count);
            }
            return result;
        }
    }
}
