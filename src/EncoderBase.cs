/*
 * Frames a message parameter as a byte packet made of a 9-byte header, the body and random
 * padding. The header's first 4 bytes are left as the buffer gives them; the packet size goes at
 * offset 4 and the padding-length byte follows it. EncodeStream has two paths. When ChunkLength is
 * -1 or a codec is given, it writes the body first and fills in the header afterwards. Otherwise
 * the size is known up front, so the bytes are written in order.
 */
using System.IO;

internal abstract partial class EncoderBase : CoderBase
{
    internal abstract void WriteChunk(MessageVisitor visitor);
    protected EncoderBase() { }

    /// <summary>
    /// A fixed body size of 1 byte; returning -1 instead sends EncodeStream down the measured path.
    /// </summary>
    protected override int ChunkLength { get => 1; }

    internal byte[] EncodeStream(byte paramId, BidirectionalCodec codec)
    {
        int chunkLength = ChunkLength;

        // if fixed buffer size is not defined or a codec is provided
        if (chunkLength == -1 || codec != null)
        {
            BufferStream outputMemory = new BufferStream(64);

            // Skips the 9 header bytes so the body lands after them; the header is written once
            // the body length is known.
            outputMemory.Seek(9, SeekOrigin.Begin);

            // should output the param data
            if (codec != null)
            {
                // The codec works on the whole raw body, so the body goes to a separate buffer and
                // only the encoded bytes enter the packet; all lengths below then describe the
                // encoded data.
                BufferStream outputDataMemory = new BufferStream(chunkLength != -1 ? chunkLength : 64);
                WriteBody(outputDataMemory);

                // compute and write encoded data
                byte[] encodedOutputData = codec.Encode(outputDataMemory.ToArray());
                outputMemory.Write(encodedOutputData, 0, encodedOutputData.Length);
            }
            else
            {
                WriteBody(outputMemory);
            }

            // length of the param data
            chunkLength = (int)outputMemory.Length - 9;

            // The 4 and 1 add the size field and the padding-length byte, e.g. 20 data bytes give
            // 25.
            int paramLength = chunkLength + 4 + 1;
            byte paddingLength = GetParamPadding(paramId, paramLength);

            // write padding data
            byte[] paddingData = new byte[paddingLength];
            HashFactory.GetRandomBytes(paddingData);
            outputMemory.Write(paddingData, 0, paddingLength);

            uint packetSize = GetParamPacketSize(chunkLength, paddingLength);

            // write packet length
            outputMemory.Seek(4, SeekOrigin.Begin);
            outputMemory.Write(packetSize);

            // write padding length
            outputMemory.WriteByte(paddingLength);

            return outputMemory.ToArray();
        }
        else
        {
            int paramLength = chunkLength + 4 + 1;
            byte paddingLength = GetParamPadding(paramId, paramLength);
            // Both sizes are computed before WriteBody, so the body must write exactly ChunkLength
            // bytes for the header to match.
            uint packetSize = GetParamPacketSize(chunkLength, paddingLength);

            // Capacity equals the packet's full length: 4 + 4 + 1 + body + padding.
            BufferStream outputMemory = new BufferStream(paramLength + paddingLength + 4);

            outputMemory.Seek(4, SeekOrigin.Begin);

            // write packet length
            outputMemory.Write(packetSize);

            // write padding length
            outputMemory.WriteByte(paddingLength);

            WriteBody(outputMemory);

            // write random padding data
            byte[] paddingData = new byte[paddingLength];
            HashFactory.GetRandomBytes(paddingData);
            outputMemory.Write(paddingData, 0, paddingLength);

            return outputMemory.ToArray();
        }
    }

    private static uint GetParamPacketSize(int paramValueLength, byte paddingLength)
    {
        // Counts data, padding and the padding-length byte, e.g. 1 + 10 + 1 = 12.
        return (uint)(paramValueLength + paddingLength + 1);
    }

    private static byte GetParamPadding(byte paramId, long paramLength)
    {
        // For a power-of-two paramId this is the gap to the next multiple of paramId; a gap below
        // paramId gets one more block. Example: paramId 8, paramLength 6 gives 2, then 10, and 6 +
        // 10 = 16.
        byte padding = (byte)(-paramLength & paramId - 1);
        if (padding < paramId)
        {
            padding += paramId;
        }

        return padding;
    }

}
