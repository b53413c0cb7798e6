/*
 * Compresses a byte or character buffer into a deflate stream framed by two lead bytes and a
 * trailing big-endian Adler-32 checksum of the input. It first tries the framework DeflateStream
 * and, if that throws, falls back to a hand-written encoder that writes one final block using only
 * the fixed Huffman codes. The fallback keeps a window of recent output (CircData) and a linked
 * list of candidate match positions (CircNext). DflWriteDataByte extends a pending match one byte
 * at a time, and DflWriteRun emits it as a length/distance pair or as literals. All output goes
 * through DflPutBits and DflPutByte into a growing buffer held in a DeflateState created for each
 * call.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace CalvoTia.Pdf {
    // Deflate Compression Class
    internal class Deflater: DrawingOperations
    {
        /// <summary>
        /// Longest match a single length code can express; it equals the last entry of RunLenVal,
        /// so DflWriteDataByte flushes a run once it reaches this length.
        /// </summary>
        internal const int MAX_RUN_LEN = 258;
        /// <summary>
        /// Capacity of the text staging buffer, used only when output goes to a StreamWriter;
        /// DflPutByte flushes it once this many bytes are pending.
        /// </summary>
        internal const int DFL_MAX_WIDTH = 1000;
        /// <summary>
        /// Negative error codes, so that on failure the byte overload of SsDeflate can hand one
        /// back through pOutLen in place of a length.
        /// </summary>
        public const int DFLERR_OUT_OF_MEM = -1;
        public const int DFLERR_ERR_FILE_WRITE = -2;

        /// <summary>
        /// Set by DflError; on the fallback path, if DflConvert fails, this value is returned as
        /// pOutLen.
        /// </summary>
        internal int ErrorCode;
        internal string MsgDesc = "";


        internal bool debug = false;


        //==============================================
        internal Deflater(PdfDocument Pdn) : base(Pdn) {
        }


        //---------------------------------------------------
        internal char[] SsDeflate( char[] InBuf, int InLen, out int pOutLen, bool HiComp ) {
            // Each char is cut to its low 8 bits, so this overload gives the expected result only
            // for text whose characters all fit in one byte.
            byte[] BufIn = new byte[InLen+1];
            for( int i=0; i<InLen; i++ )
                BufIn[i] = (byte) InBuf[i];
            // The byte overload may return a buffer longer than pOutLen, so only pOutLen bytes are
            // copied back into chars.
            byte[] BufOut = SsDeflate( BufIn, InLen, out pOutLen, HiComp );

            char[] OutBuf = new char[pOutLen];
            for( int i=0; i<pOutLen; i++ )
                OutBuf[i] = (char) BufOut[i];
            return OutBuf;
        }
        //---------------------------------------------------
        internal byte[] SsDeflate( byte[] InBuf, int InLen, out int pOutLen, bool HiComp ) {
            // Even on the framework path this state object is used, but only to carry the Adler
            // checksum into DflAddChecksum.
            DeflateState dfl = new DeflateState();
            byte[] OutBuf = null;

            // Use the .NET deflater first
            bool UseDotNetDeflate = true;

            if( UseDotNetDeflate ) {
                try {
                    // Compress the input data
                    MemoryStream outStream = new MemoryStream();
                    // The final true keeps outStream open after deflateStream is closed; Close
                    // flushes the last compressed bytes, so outStream.Length below is complete.
                    DeflateStream deflateStream = new DeflateStream( outStream, System.IO.Compression.CompressionMode.Compress, true );
                    deflateStream.Write( InBuf, 0, InLen );
                    deflateStream.Flush();
                    deflateStream.Close();

                    // Allocate an output buffer
                    pOutLen = (int) outStream.Length + 2 + 4;
                    // Layout is 2 lead bytes, the raw deflate data, then 4 checksum bytes; for
                    // example, 100 compressed bytes give pOutLen 106, with data in 2..101 and the
                    // checksum in 102..105.
                    OutBuf = new byte[pOutLen];

                    // Place Deflate id chars at the beginning of the buffer
                    OutBuf[0] = (byte) 'X';
                    OutBuf[1] = 0x85;

                    // Read output data into output buffer      
                    outStream.Position = 0;
                    // The count excludes the 6 framing bytes, so the data lands between the two
                    // lead bytes and the checksum slot.
                    outStream.Read( OutBuf, 2, pOutLen-(2+4) );

                    outStream.Close();

                    // The checksum covers the uncompressed input and is stored most significant
                    // byte first in the last four bytes.
                    dfl.Checksum = CalcAdlerChecksum( InBuf, InLen );
                    DflAddChecksum( dfl, dfl.Checksum, OutBuf, pOutLen-4 );

                    return OutBuf;
                }
                catch( System.Exception ) {
                    // Any exception from the framework path is swallowed, and the fallback encoder
                    // below runs; pOutLen is reset at the start of that path.
                    ;
                }
            }

            // If the .NET deflater failed, take the alternate, custom approach
            if( HiComp ) {
                // The window bounds trade speed for ratio: the window grows to CircBufHi bytes and
                // is then cut back to its last CircBufLo bytes, so a larger Hi lets matches reach
                // further back at the cost of longer candidate scans.
                dfl.CircBufHi = 3000;
                dfl.CircBufLo = 1500;
            }
            else {
                dfl.CircBufHi = 300;
                dfl.CircBufLo = 150;
            }

            pOutLen = 0;

            dfl.oFile = null;
            // A first guess of a quarter of the input; DflPutByte grows it as needed, so an input
            // under 4 bytes gives 0 here and 100 on the first write.
            dfl.BufLen = InLen/4;
            dfl.buf = new byte[dfl.BufLen];
            dfl.BufIndex = 0;

            DflInitVars( dfl );
            // The extra 1000 slots give headroom, because the window can pass CircBufHi by up to
            // one run (at most MAX_RUN_LEN bytes) before DflScrollCircBuf trims it.
            dfl.CircData = new byte[dfl.CircBufHi+1000];
            dfl.CircNext = new ushort[dfl.CircBufHi+1000];

            // The two lead bytes go in before any bit output, so DflConvert starts its bit packing
            // on a byte boundary.
            byte CurChar = 120;
            if( !DflPutByte( dfl, CurChar ) )
                return null;
            CurChar = 156;
            if( !DflPutByte( dfl, CurChar ) )
                return null;
            // On failure OutBuf stays null and the caller gets the error code as the length.
            if( !DflConvert( dfl, InBuf, InLen ) ) {
                pOutLen = ErrorCode;
            }
            else {
                // A zero is stored just past the data and is not counted in pOutLen; the returned
                // array can be longer than pOutLen, so callers must use pOutLen as the length.
                if( dfl.BufIndex >= dfl.buf.Length )
                    dfl.buf = ReAlloc( dfl.buf, dfl.BufIndex+10 );
                dfl.buf[dfl.BufIndex] = 0;
                OutBuf = dfl.buf;
                pOutLen = dfl.BufIndex;
                if( dfl.oFile != null )
                    dfl.oFile.Close();
            }

            return OutBuf;
        }

        // ================================================================
        private bool DflConvert( DeflateState dfl, byte[] InBuf, int InLen ) {
            // Drives the fallback encoder: it writes the block header, feeds every input byte to
            // the match state machine while updating the checksum, then flushes the pending run,
            // ends the block, pads to a byte and appends the checksum.
            int i;
            int start;
            ClsDflHuffTbl HuffLit = new ClsDflHuffTbl();
            ClsDflHuffTbl HuffDist = new ClsDflHuffTbl();

            // One is the Adler-32 starting value; DflUpdateChecksum then folds in each input byte.
            dfl.Checksum = 1;

            // Create fixed huffman table
            DflCreateFixedHuffTable( dfl, HuffLit, HuffDist );

            start = dfl.FilePos;

            dfl.CurChar = 0;
            dfl.DataBitPos = 0;
            // Bits go out least significant first, so these two calls write a final-block flag of
            // 1 and then block type 1, which selects the fixed Huffman codes built above.
            if( !DflPutBits( dfl, 1, 1 ) )
                return false;
            if( !DflPutBits( dfl, 2, 1 ) )
                return false;

            // DflWriteDataByte may advance i past bytes it consumed by lookahead; the inner loop
            // then adds first..i to the checksum, so each input byte is counted exactly once.
            for( i=0; i<InLen; i++ ) {
                int first = i;
                // Process data
                if( !DflWriteDataByte( dfl, InBuf[i], HuffLit, HuffDist, InBuf, InLen, ref i ) )
                    return false;
                for( int n=first; n<=i; n++ )
                    if( !DflUpdateChecksum( dfl, InBuf[n] ) )
                        return false;
            }

            // Any runs left ?
            if( dfl.RunLen > 0 )
                if( !DflWriteRun( dfl, HuffLit, HuffDist ) )
                    return false;

            // Write End of Block code
            if( !DflWriteHuffCode( dfl, 256, HuffLit ) )
                return false;

            // Pad out data
            if( dfl.DataBitPos > 0 ) {
                // The unused high bits of the partial byte are already zero, because DflPutBits
                // only ORs bits into CurChar and resets it after each full byte.
                if( !DflPutByte( dfl, dfl.CurChar ) )
                    return false;
            }

            // Output the checksum
            if( !DflPutDWord( dfl, dfl.Checksum ) )
                return false;
            // Both table calls return true without changing anything; the arrays are left to the
            // garbage collector.
            DflFreeHuffTbl( dfl, HuffLit );
            DflFreeHuffTbl( dfl, HuffDist );
			return true;
        }



        // ================================================================
        private bool DflWriteDataByte( DeflateState dfl, byte data,
            ClsDflHuffTbl pHuffLit, ClsDflHuffTbl pHuffDist, byte[] InBuf, int InLen, ref int idx ) {

            // Match state machine for one input byte. Depending on whether the window is empty, no
            // run is pending, the run is at its limit or a run can continue, it emits a literal,
            // starts a run, flushes, or extends the run. It may advance idx when lookahead bytes
            // are absorbed into the run.
            int i;
            ushort j, end;
            byte[] CircData = dfl.CircData;
            ushort[] CircNext = dfl.CircNext;

            // Empty buffer - fill it in
            if( dfl.CircBufLen == 0 ) {
                // The first byte has nothing to match against, so it goes out as a literal and
                // seeds the window.
                DflWriteHuffCode( dfl, data, pHuffLit );
                CircData[0] = data;
                CircNext[0] = 0xffff;
                dfl.FirstRun = 0xffff;
                dfl.RunLen = 0;
                dfl.CircBufLen = 1;
            }
            
            // Search for run start
            else if( dfl.RunLen == 0 ) {
                // A new run starts here. Every window position holding data is linked into an
                // ascending list headed by FirstRun, with 0xffff marking the end. The byte itself
                // isn't emitted yet; it becomes the first byte of the pending run.
                int CircBufLen = dfl.CircBufLen;
                dfl.FirstRun = 0xffff;
                end = 0xffff;

                // Clear links to start
                for( i=0; i<CircBufLen; i++ )
                    CircNext[i] = 0xffff;

                // Scan buffer from start to finish, looking for data
                for( j=0; j<CircBufLen; j++ ) {
                    // For example, with window "abcab" and data 'b', positions 1 and 4 are linked,
                    // so FirstRun is 1 and CircNext[1] is 4.
                    if( CircData[j] == data ) {
                        if( end != 0xffff )
                            CircNext[end] = j;
                        if( dfl.FirstRun == 0xffff )
                            dfl.FirstRun = j;
                        end = j;
                    }
                }
                if( dfl.FirstRun != 0xffff )
                    dfl.RunLen = 1;

                // No Run Found ?
                if( dfl.FirstRun == 0xffff ) {
                    // Write out the byte as a huffman code
                    DflWriteHuffCode( dfl, data, pHuffLit );
                    // The literal is appended to the window so that later bytes can match it; the
                    // window can be trimmed here safely because no run is pending.
                    CircData[dfl.CircBufLen] = data;
                    CircNext[dfl.CircBufLen] = 0xffff;
                    dfl.CircBufLen++;
                    dfl.FirstRun = 0xffff;
                    dfl.RunLen = 0;
                    if( dfl.CircBufLen > dfl.CircBufHi )
                        if( !DflScrollCircBuf( dfl ) )
                            return false;
                }
            }

            // Hit Maximum run length, end Run
            else if( dfl.RunLen == MAX_RUN_LEN ) {
                // End the run
                if( !DflWriteRun( dfl, pHuffLit, pHuffDist ) )
                    return false;

                // Write Last Char
                if( !DflWriteDataByte( dfl, data, pHuffLit, pHuffDist, InBuf, InLen, ref idx ) )
                    return false;
            }

            // Extend the current run
            else {
                // Here the run continues: each candidate in the list survives only if the window
                // byte right after its current match equals data, and, with lookahead on, the next
                // MaxExtra input bytes also match. Survivors are relinked into a new list and all
                // other links are cleared.
                int k;
                ushort RunStart = dfl.RunLen;
                ushort RunBreak = 0xffff;
                ushort RunConnectorStart = dfl.FirstRun;
                ushort LastNode;
                int MaxExtra;   // Maximum extra characters to be examined on end run 'bounces'

                end = 0xffff;       // Setup initial "skip" condition
                // InitExtra counts successive extensions. Lookahead turns on after 3 of them and
                // is capped at 11, so a run that keeps matching starts absorbing several bytes per
                // step.
                MaxExtra = dfl.InitExtra;
                if( MaxExtra > 11 ) MaxExtra = 11;      // Max length is actually 258; see RunLenVal - here using 11 to improve performance and not get too greedy...
                if( MaxExtra < 3 ) MaxExtra = 0;        // When no extra found, reduce to convential search for a while
                if( MaxExtra > 0 ) {
                    // Check for end of buffer
                    if( idx+1 + MaxExtra >= InLen )
                        MaxExtra = InLen - (idx+1);

                    // Limit number of extra to 10% of buffer length
                    if( MaxExtra > dfl.CircBufLen / 10 )
                        MaxExtra = dfl.CircBufLen / 10;

                    // Check if RunLen is bumping against Hard limit=MAX_RUN_LEN
                    if(RunStart + MaxExtra+1 > MAX_RUN_LEN )
                        MaxExtra = MAX_RUN_LEN - RunStart - 1;
                    // Clamps MaxExtra at zero, so the lookahead loop below simply doesn't run.
                    if( MaxExtra < 0 )
                        MaxExtra = 0;
                }

                // Now follow path until run is broken
                while( RunConnectorStart != 0xffff ) {
                    // Check look forward
                    if( RunConnectorStart+RunStart < dfl.CircBufLen && CircData[RunConnectorStart+RunStart] == data ) {
                        int Start1 = RunConnectorStart + RunStart + 1;
                        int Start2 = idx + 1;
                        // With MaxExtra 0 the loop exits at once with k 0, which counts as
                        // success, so this becomes a plain one-byte extension.
                        for( k=0; k<MaxExtra; k++ ) {
                            if( Start1+k >= dfl.CircBufLen || CircData[Start1+k] != InBuf[Start2+k] )
                                break;
                        }

                        // Found Run with Extra chars ?
                        if( k == MaxExtra ) {
                            // Survivors keep ascending order, so the run continues from the
                            // earliest position still matching.
                            if( end == 0xffff )
                                RunBreak = RunConnectorStart;
                            else
                                CircNext[end] = RunConnectorStart;
                            end = RunConnectorStart;
                        }
                    }
                    LastNode = RunConnectorStart;
                    RunConnectorStart = CircNext[RunConnectorStart];
                    // Each visited link is cleared, so only the survivors stay linked after the
                    // walk.
                    CircNext[LastNode] = 0xffff;
                }

                // Extend run ?
                if( RunBreak != 0xffff ) {
                    // The current byte and all lookahead bytes join the run, and idx skips the
                    // lookahead bytes so DflConvert doesn't feed them again.
                    dfl.RunLen++;
                    dfl.RunLen += (ushort) MaxExtra;
                    idx += MaxExtra;
                    dfl.InitExtra++;
                    dfl.FirstRun = RunBreak;
                }
                // No extend - start new run at current idx
                else {
                    // Lookahead is turned off again after a miss, so the next run starts with
                    // single-byte steps.
                    dfl.InitExtra = 0;
                    // Write out current run - we've hit the end...
                    if( !DflWriteRun( dfl, pHuffLit, pHuffDist ) )
                        return false;

                    // Process this character again at beginning of run
                    if( !DflWriteDataByte( dfl, data, pHuffLit, pHuffDist, InBuf, InLen, ref idx ) )
                        return false;
                }
            }

            return true;
        }

        // ================================================================
        // Assumes start is valid, and end is after start, so
        // it just finds how long the run is
        private bool DflWriteRun( DeflateState dfl, ClsDflHuffTbl pHuffLit, ClsDflHuffTbl pHuffDist ) {
            // Emits the pending run from window position FirstRun. Runs shorter than 3 go out as
            // literals; longer ones go out as a length code with extra bits and a distance code
            // with extra bits. The run's bytes are then appended to the window so it matches what
            // a decoder would have produced.
            ushort ln, i, LenBits, val, DistVal, DistBits, j;
            byte oldbyte;
            byte[] CircData = dfl.CircData;
            ushort[] CircNext = dfl.CircNext;
            int[] RunLenVal = dfl.RunLenVal;
            int[] DistVal2 = dfl.DistVal;

            // Offset in circ buf where run starts
            ushort start = dfl.FirstRun;        // Set First Index in beginning run in Cir buffer

            ln = dfl.RunLen;        // Set Length of Run
            // Runs of 1 or 2 bytes are below the shortest length in RunLenVal, so they go out as
            // literals copied from the window; these equal the input bytes because every candidate
            // matched them.
            if( ln < 3 ) {
                for( i=0; i<dfl.RunLen; i++ ) {
                    oldbyte = CircData[start+i];
                    DflWriteHuffCode( dfl, oldbyte, pHuffLit );
                }
            }
            else {
                // Scan for run length
                for( i=1; i<29; i++ ) {
                    // Finds the last entry whose base is not above ln. For example, ln 20 stops at
                    // entry 13 (base 23), so i is 12: code 269 with 2 extra bits of value 1. For
                    // ln 258 the loop runs to 29 and i becomes 28.
                    if( (ushort) RunLenVal[i] > ln )
                        break;
                }
                i--;

                // Write repeat length
                j = (ushort) (i + 257);
                DflWriteHuffCode( dfl, j, pHuffLit );
                LenBits = (ushort) dfl.RunLenBits[i];
                val = (ushort) (ln - (ushort) dfl.RunLenVal[i]);
                if( LenBits > 0 ) {
                    if( !DflPutBits( dfl, LenBits, val ) )
                        return false;
                }

                // Scan for offset range
                ushort BackDist = (ushort) (dfl.CircBufLen - start);
                for( i=1; i<30; i++ ) {
                    if( (ushort) DistVal2[i] > BackDist )
                        break;
                }
                i--;

                // Write Offset
                j=i;
                DflWriteHuffCode( dfl, j, pHuffDist );
                DistBits = (ushort)dfl.DistBits[i];
                DistVal = (ushort)( BackDist - (ushort)dfl.DistVal[i] );
                if( DistBits > 0 ) {
                    if( !DflPutBits( dfl, DistBits, DistVal ) )
                        return false;
                }
            }

            // Copy new chars from old buf to new buf
            ushort dest = dfl.CircBufLen;
            for( j=0; j<dfl.RunLen; j++ ) {
                CircData[dest] = CircData[start+j];
                dest++;
            }
            dfl.CircBufLen = dest;
            dfl.RunLen = 0;

            // Trimming only happens while no run is pending, and the candidate list is rebuilt
            // whenever a new run starts, so stale CircNext links left after the shift are never
            // followed.
            if( dfl.CircBufLen > dfl.CircBufHi )
                if( !DflScrollCircBuf( dfl ) )
                    return false;

            return true;
        }

        // ================================================================
        private bool DflScrollCircBuf( DeflateState dfl ) {
            // Keeps only the newest CircBufLo bytes by moving them to the front. For example, Hi
            // 300, Lo 150 and length 305 copy positions 155..304 to 0..149 and set the length to
            // 150.
            int i, j;

            int Remainder = dfl.CircBufLen - dfl.CircBufLo;

            if( dfl.CircBufLen <= dfl.CircBufHi )
                return true;

            for( i=0,j=Remainder; i<dfl.CircBufLo; i++, j++ ) {
                dfl.CircData[i] = dfl.CircData[j];
                dfl.CircNext[i] = dfl.CircNext[j];
            }
            dfl.CircBufLen = (ushort) dfl.CircBufLo;
            return true;
        }

        // ================================================================
        private bool DflWriteHuffCode( DeflateState dfl, ushort sym, ClsDflHuffTbl pHuff ) {
            // Table codes are stored bit-reversed, so writing them least significant bit first
            // puts their most significant bit on the wire first.
            if( !DflPutBits( dfl, pHuff.pCodeLen[sym], (uint) pHuff.pCode[sym] ) )
                return false;
            return true;
        }

        // ================================================================
        private bool DflPutDWord( DeflateState dfl, uint val ) {
            // Writes val as four bytes. For example, 0x11223344 is swapped to 0x44332211, and text
            // becomes 11 22 33 44.
            byte[] text = new byte[4];

            // Translate to X86 byte order
            val = DflXlateDWord( val );

            // After the swap in DflXlateDWord, this writes the original value most significant
            // byte first.
            text[3] = (byte) (val >> 24);
            text[2] = (byte) ((val >> 16) & 0xFF);
            text[1] = (byte) ((val >> 8) & 0xFF);
            text[0] = (byte) (val & 0xFF);
            if( !DflPutBytes( dfl, text, 4 ) )
                return false;
            return true;
        }

        // ================================================================
        private bool DflPutBytes( DeflateState dfl, byte[] text, int len ) {
            for( int i=0; i<len; i++ )
                if( !DflPutByte( dfl, text[i] ) )
                    return false;
            return true;
		}

        // ================================================================
        private bool DflPutBits( DeflateState dfl, int NumBits, uint val ) {
            // Packs bits least significant first into the pending byte, starting at DataBitPos,
            // and emits each byte when it fills. The state is worked on in locals and written back
            // at the end.
            byte CurChar = dfl.CurChar;
            int DataBitPos = dfl.DataBitPos;

            if( NumBits <= 0 )
                return true;
            while( NumBits > 0 ) {
                int OutSpace = 8 - DataBitPos;
                // For example, with 6 bits already used and 5 to write, 2 bits go into bits 6 and
                // 7 and the byte is emitted; the other 3 go into bits 0..2 of a fresh byte,
                // leaving DataBitPos at 3.
                if( OutSpace > NumBits )
                    OutSpace = NumBits;
                uint OutMask = (1U << OutSpace) - 1;
                uint OutVal = val & OutMask;
                CurChar = (byte) ((OutVal << DataBitPos) + CurChar);
                DataBitPos += OutSpace;
                if( DataBitPos == 8 ) {
                    // Write Out Char
                    if( !DflPutByte( dfl, CurChar ) )
                        return false;
                    CurChar = 0;
                    DataBitPos = 0;
                }
                val >>= OutSpace;
                NumBits -= OutSpace;
            }

            dfl.CurChar = CurChar;
            dfl.DataBitPos = DataBitPos;
            return true;
        }

        // ================================================================
        private bool DflPutByte( DeflateState dfl, byte CurChar ) {
            // Output goes to the text staging buffer when a writer is set, otherwise to the
            // growing buf.
            if( dfl.oFile != null ) {
                if( dfl.TextIndex >= DFL_MAX_WIDTH )
                    if( !DflFlushBytes( dfl ) )
                        return false;
                dfl.text[dfl.TextIndex] = CurChar;
                dfl.TextIndex++;
            }
            else {
                if( dfl.BufIndex >= dfl.BufLen ) {
                    // Grows by a quarter, with at least 100 free slots. For example, 400 becomes
                    // 500, while 0 becomes BufIndex+100. The extra slot requested from ReAlloc
                    // leaves room for the zero that SsDeflate stores after the data.
                    dfl.BufLen = dfl.BufLen*5 / 4;

                    if( dfl.BufLen < dfl.BufIndex+100 )
                        dfl.BufLen = dfl.BufIndex+100;

                    dfl.buf = ReAlloc( dfl.buf, dfl.BufLen+1 );
                }
                dfl.buf[dfl.BufIndex] = CurChar;
                dfl.BufIndex++;
            }

            // FilePos and ChunkSize count every byte written, whichever target gets it.
            dfl.FilePos++;
            dfl.ChunkSize++;
            return true;
        }

        // ================================================================
        private uint DflXlateDWord( uint val ) {
            // Swaps the byte order of a 32-bit value; for example, 0x11223344 becomes 0x44332211.
            uint b1, b2, b3, b4, b;
            b1 = (val >> 24);
            b2 = (val >> 16) & 0xff;
            b3 = (val >> 8) & 0xff;
            b4 = val & 0xff;
            b = (b4 << 24) + (b3 << 16) + (b2 << 8) + b1;
            return b;
        }

        // ================================================================
        private bool DflFlushBytes( DeflateState dfl ) {
            if( dfl.oFile == null )
                return true;
            if( dfl.TextIndex == 0 )
                return true;
            // Each byte goes to the writer as a char with the same code, and the staging index is
            // then reset.
            for( int i=0; i<dfl.TextIndex; i++ )
                dfl.oFile.Write( (char) dfl.text[i] );
            dfl.TextIndex = 0;
            return true;
        }


        // ================================================================
        private bool DflCreateFixedHuffTable( DeflateState dfl, ClsDflHuffTbl pHuffLit, ClsDflHuffTbl pHuffDist ) {

            // Tables get 288 literal/length symbols and 30 distance symbols. Code lengths are 8
            // for 0..143, 9 for 144..255, 7 for 256..279 and 8 for 280..287, with 5 bits for every
            // distance, matching the fixed codes that the block header selects.
            DflAllocHuffTbl( dfl, pHuffLit, 288 );
            DflAllocHuffTbl( dfl, pHuffDist, 30 );

            for( int i=0; i<pHuffLit.count; i++ ) {
                pHuffLit.pSymbol[i] = i;
                if( i < 144 )
                    pHuffLit.pCodeLen[i] = 8;
                else if( i < 256 )
                    pHuffLit.pCodeLen[i] = 9;
                else if( i < 280 )
                    pHuffLit.pCodeLen[i] = 7;
                else
                    pHuffLit.pCodeLen[i] = 8;
            }

            for( int i=0; i<pHuffDist.count; i++ ) {
                pHuffDist.pSymbol[i] = i;
                pHuffDist.pCodeLen[i] = 5;
            }


            DflCreateHuffCode( dfl, pHuffLit );
            DflCreateHuffCode( dfl, pHuffDist );

            return true;
        }

        // ================================================================
        private bool DflCreateHuffCode( DeflateState dfl, ClsDflHuffTbl pHuff ) {
            // Builds canonical codes from code lengths. It counts symbols per length, gives each
            // length a starting code, assigns consecutive codes in symbol order, and stores them
            // bit-reversed. With the literal lengths, 7-bit codes start at 0, 8-bit at 48 and
            // 9-bit at 400, so symbol 256 gets 0, symbol 0 gets 48, 280 gets 192 and 144 gets 400.
            int MaxBits = 20;
            int bits, code, j;
            int[] tcount = new int[21];
            int[] temp = new int[21];

            for( bits=0; bits<MaxBits; bits++ )
                tcount[bits] = 0;

            for( bits=0; bits<pHuff.count; bits++ )
                tcount[pHuff.pCodeLen[bits]]++;

            // Symbols with length 0 get no code and must not shift the starting codes, so their
            // count is dropped.
            tcount[0] = 0;
            code = 0;

            for( bits=1; bits<=MaxBits; bits++ ) {
                code = (code + tcount[bits - 1]) << 1;
                temp[bits] = code;
            }

            // Orders entries by symbol so that codes of equal length rise with symbol value, and
            // so that DflWriteHuffCode can index the table by symbol.
            for( bits=0; bits<pHuff.count; bits++ ) {
                // Sort
                for( j=bits; j<pHuff.count; j++ ) {
                    if( pHuff.pSymbol[j] < pHuff.pSymbol[bits] ) {
                        int SwapCode, SwapCodeLen, SwapSymbol;
                        SwapCode = pHuff.pCode[bits];
                        SwapCodeLen = pHuff.pCodeLen[bits];
                        SwapSymbol = pHuff.pSymbol[bits];
                        pHuff.pCode[bits] = pHuff.pCode[j];
                        pHuff.pCodeLen[bits] = pHuff.pCodeLen[j];
                        pHuff.pSymbol[bits] = pHuff.pSymbol[j];
                        pHuff.pCode[j] = SwapCode;
                        pHuff.pCodeLen[j] = SwapCodeLen;
                        pHuff.pSymbol[j] = SwapSymbol;
                    }
                }
            }

            for( bits=0; bits<pHuff.count; bits++ ) {
                int bits2 = pHuff.pCodeLen[bits];
                if( bits2 != 0 ) {
                    pHuff.pCode[bits] = temp[bits2];
                    temp[bits2]++;
                }
            }

            for( bits=0; bits<pHuff.count; bits++ )
                pHuff.pCode[bits] = DflReverseBits( dfl, pHuff.pCode[bits], pHuff.pCodeLen[bits] );

            // The length ordering and FirstCode below run only when input is set; otherwise the
            // table stays in symbol order.
            if( !dfl.input )
                return true;

            // Sort by length
            for( bits=0; bits<pHuff.count; bits++ ) {
                // Reorder
                for( j=bits; j<pHuff.count; j++ ) {
                    if( pHuff.pCodeLen[j] < pHuff.pCodeLen[bits] ) {
                        int SwapCode, SwapCodeLen, SwapSymbol;
                        SwapCode = pHuff.pCode[bits];
                        SwapCodeLen = pHuff.pCodeLen[bits];
                        SwapSymbol = pHuff.pSymbol[bits];
                        pHuff.pCode[bits] = pHuff.pCode[j];
                        pHuff.pCodeLen[bits] = pHuff.pCodeLen[j];
                        pHuff.pSymbol[bits] = pHuff.pSymbol[j];
                        pHuff.pCode[j] = SwapCode;
                        pHuff.pCodeLen[j] = SwapCodeLen;
                        pHuff.pSymbol[j] = SwapSymbol;
                    }
                }
            }

            pHuff.FirstCode = 0;
            for( bits=0; bits<pHuff.count; bits++ ) {
                if( pHuff.pCodeLen[bits] != 0 ) {
                    pHuff.FirstCode = bits;
                    break;
                }
            }

            return true;
        }

        // ================================================================
        private bool DflAllocHuffTbl( DeflateState dfl, ClsDflHuffTbl pHuff, int count ) {

            // Arrays get one spare slot beyond count; every symbol from 0 to count-1 has an entry.
            DflFreeHuffTbl( dfl, pHuff );
            pHuff.count = count;
            pHuff.pSymbol = new int[count+1];
            pHuff.pCode = new int[count+1];
            pHuff.pCodeLen = new int[count+1];
            return true;
        }

        /// <summary>
        /// Returns true without changing the table.
        /// </summary>
        private bool DflFreeHuffTbl( DeflateState dfl, ClsDflHuffTbl pHuff ) {
            return true;
        }






        // ================================================================
        private int DflReverseBits( DeflateState dfl, int InVal, int count ) {
            // Reverses the low count bits of InVal; for example, the 8-bit code 48 (00110000)
            // becomes 12 (00001100).
            int i;
            uint InBit;
            uint InCode = (uint) InVal;
            uint OutVal = 0;

            for( i=0; i<count; i++ ) {
                InBit = InCode & 1;
                InCode >>= 1;
                OutVal <<= 1;
                OutVal |= InBit;
            }

            return (int) OutVal;
        }
        // ---------------------------------------------
        private uint CalcAdlerChecksum( byte[] data, int len ) {
            // Adler-32 over the first len bytes: both sums are reduced mod 65521 after each byte,
            // so they stay below 65521 and can't overflow. Input "a" gives 0x00620062, and empty
            // input gives 1.
            uint checksum1 = 1;
            uint checksum2 = 0;
            for( int i=0; i<len; i++ )
            {
                checksum1 = (checksum1+data[i]) % 65521;
                checksum2 = (checksum2+checksum1) % 65521;
            }
            return (checksum2 << 16) | checksum1;
        }


        // ================================================================
        private bool DflUpdateChecksum( DeflateState dfl, byte CurChar ) {
            // The same Adler-32 step as CalcAdlerChecksum done one byte at a time, with the two
            // sums kept in the low and high halves of Checksum; starting from 1, it gives the same
            // value for the same bytes.
            uint a = dfl.Checksum & 0xffff;
            uint b = (dfl.Checksum >> 16) & 0xffff;

            a = (a + CurChar) % 65521;
            b = (b + a) % 65521;

            dfl.Checksum = (b<<16) + a;

            return true;
        }

        // ================================================================
        private bool DflInitVars( DeflateState dfl ) {

            // RunLenVal[i] and RunLenBits[i] are the base length and extra-bit count for length
            // code 257+i. DflWriteRun picks the last base not above the run length and sends the
            // difference in the extra bits.
            dfl.RunLenVal[0]  = 3;
            dfl.RunLenBits[0] = 0;
            dfl.RunLenVal[1]  = 4;
            dfl.RunLenBits[1] = 0;
            dfl.RunLenVal[2]  = 5;
            dfl.RunLenBits[2] = 0;
            dfl.RunLenVal[3]  = 6;
            dfl.RunLenBits[3] = 0;
            dfl.RunLenVal[4]  = 7;
            dfl.RunLenBits[4] = 0;
            dfl.RunLenVal[5]  = 8;
            dfl.RunLenBits[5] = 0;
            dfl.RunLenVal[6]  = 9;
            dfl.RunLenBits[6] = 0;
            dfl.RunLenVal[7]  = 10;
            dfl.RunLenBits[7] = 0;
            dfl.RunLenVal[8]  = 11;
            dfl.RunLenBits[8] = 1;
            dfl.RunLenVal[9]  = 13;
            dfl.RunLenBits[9] = 1;
            dfl.RunLenVal[10] = 15;
            dfl.RunLenBits[10]= 1;
            dfl.RunLenVal[11] = 17;
            dfl.RunLenBits[11]= 1;
            dfl.RunLenVal[12] = 19;
            dfl.RunLenBits[12]= 2;
            dfl.RunLenVal[13] = 23;
            dfl.RunLenBits[13]= 2;
            dfl.RunLenVal[14] = 27;
            dfl.RunLenBits[14]= 2;
            dfl.RunLenVal[15] = 31;
            dfl.RunLenBits[15]= 2;
            dfl.RunLenVal[16] = 35;
            dfl.RunLenBits[16]= 3;
            dfl.RunLenVal[17] = 43;
            dfl.RunLenBits[17]= 3;
            dfl.RunLenVal[18] = 51;
            dfl.RunLenBits[18]= 3;
            dfl.RunLenVal[19] = 59;
            dfl.RunLenBits[19]= 3;
            dfl.RunLenVal[20] = 67;
            dfl.RunLenBits[20]= 4;
            dfl.RunLenVal[21] = 83;
            dfl.RunLenBits[21]= 4;
            dfl.RunLenVal[22] = 99;
            dfl.RunLenBits[22]= 4;
            dfl.RunLenVal[23] = 115;
            dfl.RunLenBits[23]= 4;
            dfl.RunLenVal[24] = 131;
            dfl.RunLenBits[24]= 5;
            dfl.RunLenVal[25] = 163;
            dfl.RunLenBits[25]= 5;
            dfl.RunLenVal[26] = 195;
            dfl.RunLenBits[26]= 5;
            dfl.RunLenVal[27] = 227;
            dfl.RunLenBits[27]= 5;
            dfl.RunLenVal[28] = 258;
            dfl.RunLenBits[28]= 0;

            // DistVal[i] and DistBits[i] are the base distance and extra-bit count for distance
            // code i, searched the same way as the length table.
            dfl.DistVal[0]  = 1;
            dfl.DistBits[0] = 0;
            dfl.DistVal[1]  = 2;
            dfl.DistBits[1] = 0;
            dfl.DistVal[2]  = 3;
            dfl.DistBits[2] = 0;
            dfl.DistVal[3]  = 4;
            dfl.DistBits[3] = 0;
            dfl.DistVal[4]  = 5;
            dfl.DistBits[4] = 1;
            dfl.DistVal[5]  = 7;
            dfl.DistBits[5] = 1;
            dfl.DistVal[6]  = 9;
            dfl.DistBits[6] = 2;
            dfl.DistVal[7]  = 13;
            dfl.DistBits[7] = 2;
            dfl.DistVal[8]  = 17;
            dfl.DistBits[8] = 3;
            dfl.DistVal[9]  = 25;
            dfl.DistBits[9] = 3;
            dfl.DistVal[10] = 33;
            dfl.DistBits[10]= 4;
            dfl.DistVal[11] = 49;
            dfl.DistBits[11]= 4;
            dfl.DistVal[12] = 65;
            dfl.DistBits[12]= 5;
            dfl.DistVal[13] = 97;
            dfl.DistBits[13]= 5;
            dfl.DistVal[14] = 129;
            dfl.DistBits[14]= 6;
            dfl.DistVal[15] = 193;
            dfl.DistBits[15]= 6;
            dfl.DistVal[16] = 257;
            dfl.DistBits[16]= 7;
            dfl.DistVal[17] = 385;
            dfl.DistBits[17]= 7;
            dfl.DistVal[18] = 513;
            dfl.DistBits[18]= 8;
            dfl.DistVal[19] = 769;
            dfl.DistBits[19]= 8;
            dfl.DistVal[20] = 1025;
            dfl.DistBits[20]= 9;
            dfl.DistVal[21] = 1537;
            dfl.DistBits[21]= 9;
            dfl.DistVal[22] = 2049;
            dfl.DistBits[22]= 10;
            dfl.DistVal[23] = 3073;
            dfl.DistBits[23]= 10;
            dfl.DistVal[24] = 4097;
            dfl.DistBits[24]= 11;
            dfl.DistVal[25] = 6145;
            dfl.DistBits[25]= 11;
            dfl.DistVal[26] = 8193;
            dfl.DistBits[26]= 12;
            dfl.DistVal[27] = 12289;
            dfl.DistBits[27]= 12;
            dfl.DistVal[28] = 16385;
            dfl.DistBits[28]= 13;
            dfl.DistVal[29] = 24577;
            dfl.DistBits[29]= 13;

            dfl.CrcTable = new uint[256];
            // Each entry is its index after eight shift-and-conditional-XOR steps with the
            // constant 0xEDB88320.
            for( int i=0; i<256; i++ ) {
                int j;
                uint c = (uint) i;
                for( j=0; j<8; j++ )
                    c = (c & 1) > 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                dfl.CrcTable[i] = c;
            }

            // No lookahead at the start; DflWriteDataByte raises this with each successful
            // extension.
            dfl.InitExtra = 0;

            return true;
        }
        // ================================================================
        private bool DflAddChecksum( DeflateState dfl, uint val, byte[] OutBuf, int idx ) {
            // Writes val most significant byte first at idx; for example, 0x00620062 becomes 00 62
            // 00 62.
            OutBuf[idx] = (byte) (val >> 24);
            OutBuf[idx+1] = (byte) ((val >> 16) & 0xFF);
            OutBuf[idx+2] = (byte) ((val >> 8) & 0xFF);
            OutBuf[idx+3] = (byte) (val & 0xFF);
            return true;
        }

        // ================================================================
        private bool DflError( int msg, string desc ) {
            // Records the code for SsDeflate to return, shows desc in a message box, and returns
            // false so callers can pass the failure straight up.
            ErrorCode = msg;
            System.Windows.Forms.MessageBox.Show(
                desc,
                "",
                MessageBoxButtons.OK);
            return false;
        }

        // ================================================================
        private class ClsDflHuffTbl {
            /// <summary>
            /// Parallel arrays indexed by table position. After DflCreateHuffCode each position
            /// holds a symbol, its bit-reversed code and its code length; count is the number of
            /// symbols.
            /// </summary>
            internal int count;
            internal int FirstCode;
            internal int[] pSymbol;
            internal int[] pCode;
            internal int[] pCodeLen;
        }


        // ================================================================
        private class DeflateState {
            /// <summary>
            /// All encoder state for one SsDeflate call: output buffers, bit-packing state,
            /// checksum, length and distance tables, and the match window.
            /// </summary>
            internal bool input;
            internal StreamWriter oFile;
            /// <summary>
            /// The growing output buffer: BufLen is its usable length and BufIndex the next free
            /// slot.
            /// </summary>
            internal byte[] buf;
            internal int BufLen;
            internal int BufIndex;
            internal int TextLen;
            internal int TextIndex;
            /// <summary>
            /// CurChar holds the partly filled output byte, and DataBitPos the number of its low
            /// bits already used (0..7).
            /// </summary>
            internal byte CurChar;
            internal ushort CurWord;
            internal int StackLen;
            internal bool eof;
            internal int FilePos;
            internal bool extracted;
            internal int ChunkSize;
            internal byte[] pData;
            internal uint DataSize;
            internal int DataPos;
            internal int DataBitPos;
            internal byte[] text = new byte[DFL_MAX_WIDTH+1];
            internal byte[] stack = new byte[DFL_MAX_WIDTH+1];
            internal int[] RunLenVal = new int[35];
            internal int[] RunLenBits = new int[35];
            internal int[] DistVal = new int[35];
            internal int[] DistBits = new int[35];
            internal uint[] CrcTable = new uint[256];
            internal uint Crc;
            /// <summary>
            /// Running Adler-32 of the input, low 16 bits for the byte sum and high 16 bits for the
            /// sum of sums.
            /// </summary>
            internal uint Checksum;
            // Circular buffer vars

            internal byte[] CircData;
            /// <summary>
            /// Links candidate match positions in the window into a list ending in 0xffff, headed
            /// by FirstRun; it is rebuilt whenever a new run starts.
            /// </summary>
            internal ushort[] CircNext;
            /// <summary>
            /// Length of the pending match; 0 means no run is pending, and it never exceeds
            /// MAX_RUN_LEN.
            /// </summary>
            internal ushort RunLen;
            /// <summary>
            /// The window is cut back to CircBufLo bytes once it passes CircBufHi; SsDeflate
            /// overrides both defaults.
            /// </summary>
            internal int CircBufLo = 150;
            internal int CircBufHi = 300;
            /// <summary>
            /// Number of valid bytes in CircData; at the start of each DflWriteDataByte call it is
            /// at most CircBufHi.
            /// </summary>
            internal ushort CircBufLen;
            internal ushort FirstRun;
            /// <summary>
            /// Count of successive run extensions, used to size the lookahead; reset to 0 when a
            /// run breaks.
            /// </summary>
            internal int InitExtra;
        }
    }
}
