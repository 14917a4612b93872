/*
 * Builds and strips PKCS#1 v1.5-style blocks for the key held by the session. Pad sizes the block
 * from the key's bit length and writes type byte 1, 0xFF filler and right-aligned data, then hands
 * the block to nup. TransformFinal runs nup first, accepts type 1 or 2, and returns whatever
 * follows the first zero byte after the type byte.
 */
using System;

    internal sealed class Pkcs1Padding : CodeOnlyBase
    {
        public Pkcs1Padding(Session engine)
        {
            if (engine == null)
            {
                throw new ArgumentNullException(StringTable.Lookup(1231907462));
            }

            this.nuo = engine;
            this.nun = !nuo.pbf().hjr();
        }

        public override byte[] Pad(byte[] 
input, int offset, int length)
        {

            Block key = nuo.pbd();
            int bits = key.hje();

            // Byte length of the key rounded up, minus one; for example, 1024 bits gives 127 and
            // 1025 bits gives 128.
            byte[] block = new byte[(bits / 8) + (bits % 8 > 0 ? 1 : 0) - 1];

// 
// * Block type bytes
// 
            block[0] = 1;

// 
// * Set pad octets
// 
            for (int i = 1; i < (block.Length - length) - 1; i++)
            {
                // Filler stops one byte short of the data, so that byte keeps its default zero and
                // serves as the separator.
                block[i] = (byte)0xFF;
            }

// 
// * Copy the actual data
// 
            Buffer.BlockCopy(input, offset, block, block.Length - length, length);
            return ProcessBlock(block);

        }

        public override byte[] TransformFinal(byte[] input)
        {
            return TransformFinal(input, 0, input.Length);
        }

        public override byte[] TransformFinal(byte[] input, int offset, int length)
        {
            byte[] block = nup(input, offset, length);

// 
// * Block type bytes
// 
            if (block[0] != 1 && block[0] != 2)
            {
                throw new NotSupportedException(StringTable.Lookup(1231907469));
            }

// 
// * Find where the padding and data bytestring has a separation
// 
            int start = 1;

            for (; start < block.Length && block[start] != 0; start++) { }

            // Steps past the zero separator so that only the data is copied.
            start++;

// 
// * Extract the plaintext from buffer
// 
            byte[] mainbuff = new byte[block.Length - start];

            Buffer.BlockCopy(block, start, mainbuff, 0, mainbuff.Length);
            return mainbuff;
        }

        private byte[] ProcessBlock(byte[] input)
        {
            return nup(input, 0, input.Length);
        }
        
    }
