/*
 * These tests cover the CalvoTia PDF writer: document start and encryption setup, RC4 keys and
 * strings recomputed here with MD5 and a local RC4, zlib output, object numbering and offsets,
 * string escaping, colour-key masks and EMF+ object slots. Start runs PdcStartDoc and accepts the
 * platform exception it reaches, so state set before that point can still be checked. Several
 * tests build output by hand instead: PdfNewDoc on a fresh ClsPdfOut, objects opened and closed in
 * pairs, then PdcGetData to read the text.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using CalvoTia.Pdf;
using Xunit;

namespace JaltaLio.Tests.Pdf
{
    public class PdfWriterTests
    {
        /// <summary>
        /// This padding is appended to the password and hashed into the keys, and it is encrypted
        /// into the user string.
        /// </summary>
        static readonly byte[] Pad = { 0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
                                       0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A };

        // Starts a document as a program does; under Mono the start ends at its last step, the metafile
        // resolution read through Graphics.EnumerateMetafile, which Mono leaves unimplemented. With AES it ends
        // before, at the first encrypted string (advapi32 CryptAcquireContext), after the keys are set up.
        static PdfDocument Start(Action<PdfDocument> set)
        {
            var doc = new PdfDocument { InWebServer = true };
            set(doc);
            // Record.Exception keeps the exception instead of failing, so the encryption state set
            // up before it stays readable. If nothing is thrown, nothing is asserted.
            var e = Record.Exception(() => doc.PdcStartDoc(Path.Combine(Path.GetTempPath(), "t016.pdf")));
            if (e != null) Assert.Contains(doc.UseAes ? "CryptAcquireContext" : "Graphics.EnumerateMetafile", e.StackTrace);
            return doc;
        }

        // The PDF writer as the example runs it, its Windows API calls on the stand-in (stubs/Win32): the start reads the
        // screen and writes the document's info, the page starts, and both stop where Mono's Graphics.EnumerateMetafile
        // plays a metafile.
        [Fact]
        public void StartDocAndPageOnTheStandInStopAtEnumerateMetafile()
        {
            var doc = new PdfDocument { InWebServer = true, UserPassword = "s3cret", Title = "Visit summary" };
            var e = Record.Exception(() => doc.PdcStartDoc(Path.Combine(Path.GetTempPath(), "t016.pdf")));
            Assert.IsType<NotImplementedException>(e);
            Assert.Contains("PdfDocument.GetRealDpiMeta", e.StackTrace);
            Assert.Contains("Graphics.EnumerateMetafile", e.StackTrace);
            Assert.Equal(96, doc.ScrResX);
            Assert.Equal(doc.ObjInfo + 2, doc.ObjPageTable);     // the info written, the resources and page table numbered

            // 15840 divided by 20 is 792, the page height that PageTy holds.
            Assert.True(doc.PdcStartPage(12240, 15840));
            Assert.Equal(0.75f, doc.PageSx);                 // 72 points an inch over the screen's 96 dots
            Assert.Equal(792f, doc.PageTy);
            using (var reference = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(reference))
            {
                IntPtr hdc = g.GetHdc();
                // 816 by 1056 pixels at 96 dots an inch is the same 8.5 by 11 inch page.
                var page = new Metafile(hdc, new Rectangle(0, 0, 816, 1056), MetafileFrameUnit.Pixel, EmfType.EmfOnly);
                g.ReleaseHdc(hdc);
                e = Record.Exception(() => doc.PdcDrawMetafile(page, 96, 96));
            }
            Assert.IsType<NotImplementedException>(e);
            Assert.Contains("Graphics.EnumerateMetafile", e.StackTrace);
        }

        [Fact]
        public void StartDocWithUserPasswordSetsUpEncryption()
        {
            // The stored 0x14 keeps the print and copy flags but not the extra 0x100 bit passed
            // in. A 5-byte key is 40 bits, used here because no 128-bit option is set.
            var doc = Start(d => { d.UserPassword = "secret"; d.PermFlags = PdfConverter.PERM_PRINT | PdfConverter.PERM_COPY | 0x100; });
            Assert.True(doc.encrypt);
            Assert.Equal(5, doc.EncKeyLen);
            Assert.Equal(0x14u, doc.PermFlagsOrg);
        }

        [Fact]
        public void PermissionFlagsKeyLengthsAndArchivalModes()
        {
            // When both AES_128 and RC4_128 are set, AES is used, with a 16-byte key.
            var aes = Start(d => { d.UserPassword = "u"; d.AES_128 = true; d.RC4_128 = true; d.PermFlags = PdfConverter.PERM_PRINT; });
            Assert.True(aes.UseAes);
            Assert.Equal(16, aes.EncKeyLen);
            Assert.Equal(0x804u, aes.PermFlagsOrg);          // print with AES also allows high-resolution printing
            Assert.Equal(32, aes.Encoder.AesLen(5));          // IV block plus one padded block
            // 48 bytes, because data that fills a block still gets a whole padding block: 16 + 16
            // + 16.
            Assert.Equal(48, aes.Encoder.AesLen(16));

            var rc4 = Start(d => { d.OwnerPassword = "o"; d.RC4_128 = true; d.PermFlags = PdfConverter.PERM_MOD; });
            Assert.False(rc4.UseAes);
            Assert.Equal(16, rc4.EncKeyLen);
            Assert.Equal(0x28u, rc4.PermFlagsOrg);
            // Without AES the length is unchanged.
            Assert.Equal(5, rc4.Encoder.AesLen(5));

            // Asking for PDF/A drops encryption, clears the user password that was set, and turns
            // font embedding on.
            var pdfa = Start(d => { d.UserPassword = "u"; d.PdfACompliant = true; });
            Assert.False(pdfa.encrypt);
            Assert.Equal("", pdfa.UserPassword);
            Assert.True(pdfa.EmbedFonts);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Rc4KeysFollowTheStandardSecurityHandler(bool rc4_128)
        {
            var doc = Start(d => { d.UserPassword = "secret"; d.OwnerPassword = "owner"; d.RC4_128 = rc4_128; d.PermFlags = PdfConverter.PERM_PRINT; });
            int n = doc.EncKeyLen;

            // The key is the MD5 of the password padded to 32 bytes, the owner string, the four
            // permission bytes in BitConverter's order, and the file id.
            byte[] key = Md5(Encoding.ASCII.GetBytes("secret").Concat(Pad).Take(32).ToArray(), doc.OwnerString,
                BitConverter.GetBytes(doc.PermFlagsOrg), doc.FileId);
            // For the 16-byte key, the hash is taken 50 more times over its first n bytes, then
            // cut to n.
            if (rc4_128) for (int i = 0; i < 50; i++) key = Md5(key.Take(n).ToArray());
            key = key.Take(n).ToArray();
            Assert.Equal(key, doc.EncKey.Take(n).ToArray());

            if (rc4_128)
            {
                // The user string starts as RC4 of MD5(pad, file id). It then takes 19 more
                // passes, each with every key byte XORed with the pass number; only the first 16
                // bytes are compared.
                byte[] u = Rc4(key, Md5(Pad, doc.FileId));
                for (int i = 1; i <= 19; i++) u = Rc4(key.Select(b => (byte)(b ^ i)).ToArray(), u);
                Assert.Equal(u, doc.UserString.Take(16).ToArray());
            }
            else Assert.Equal(Rc4(key, Pad), doc.UserString);

            // buf leaves 32 spare bytes so the encoder can lengthen the data. len goes in as the
            // text length and comes back as the written length.
            byte[] text = Encoding.ASCII.GetBytes("BT (Hi) Tj ET"), buf = new byte[text.Length + 32];
            int len = text.Length;
            text.CopyTo(buf, 0);
            doc.Encoder.EncryptString(buf, ref len, 7, 0);
            // The object key is the MD5 of the key plus object 7 as three low-first bytes and
            // generation 0 as two. It is cut to n + 5 bytes capped at 16, which gives 10 or 16.
            // RC4 undoes itself, so decrypting must give back the text.
            byte[] objKey = Md5(key, new byte[] { 7, 0, 0, 0, 0 }).Take(Math.Min(n + 5, 16)).ToArray();
            Assert.Equal(text, Rc4(objKey, buf.Take(len).ToArray()));
        }

        [Fact]
        public void DeflateWritesAZlibStream()
        {
            var doc = new PdfDocument();
            // 40 copies of an 18-character line make 720 bytes, repetitive enough that compression
            // must shrink them.
            byte[] data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("0 0 m 100 100 l S ", 40)));
            int len;
            byte[] z = doc.SsDeflate(data, data.Length, out len, false);

            Assert.True(len < data.Length);
            // zlib's header rule: the first two bytes read big-endian must be a multiple of 31,
            // and a low nibble of 8 names deflate.
            Assert.Equal(0, (z[0] * 256 + z[1]) % 31);
            Assert.Equal(8, z[0] & 0x0F);
            var inflated = new MemoryStream();
            // The deflate data sits between the 2-byte header and the 4-byte checksum, hence
            // offset 2 and length len - 6.
            using (var ds = new DeflateStream(new MemoryStream(z, 2, len - 6), CompressionMode.Decompress)) ds.CopyTo(inflated);
            Assert.Equal(data, inflated.ToArray());
            // This computes the Adler-32 of the input, two running sums modulo 65521, which must
            // equal the last four bytes read big-endian.
            uint a = 1, b = 0;
            foreach (byte c in data) { a = (a + c) % 65521; b = (b + a) % 65521; }
            Assert.Equal((b << 16) | a, (uint)(z[len - 4] << 24 | z[len - 3] << 16 | z[len - 2] << 8 | z[len - 1]));
        }

        [Fact]
        public void ObjectsAreNumberedAndTheirOffsetsPointAtThem()
        {
            var doc = new PdfDocument { InWebServer = true };
            doc.pPdf = new PdfConverter.ClsPdfOut();
            doc.PdfNewDoc();
            int a = doc.BeginPdfObject();
            doc.BeginPdfDict();
            doc.WritePdfDict("Title", "Notes (draft)", 0, true, a);
            doc.WritePdfDict("Count", null, 2, true, a);
            doc.EndPdfDict();
            doc.EndPdfObject();
            int b = doc.BeginPdfObject();
            doc.WritePdfText(doc.pPdf, "[1 0 R]");
            doc.EndPdfObject();
            string pdf = doc.PdcGetData();

            Assert.StartsWith("%PDF-1.4", pdf);
            Assert.Equal(new[] { 1, 2 }, new[] { a, b });
            // pObjectLoc holds each object's byte offset, with index 0 for object 1.
            Assert.StartsWith("1 0 obj", pdf.Substring(doc.pPdf.pObjectLoc[0]));
            Assert.StartsWith("2 0 obj", pdf.Substring(doc.pPdf.pObjectLoc[1]));
            Assert.Contains("/Title(Notes \\(draft\\))", pdf);
            Assert.Contains("/Count 2", pdf);
            Assert.EndsWith("endobj\r\n", pdf);
        }

        [Fact]
        public void StringsKeepTheirBackslashesAndParentheses()
        {
            var doc = new PdfDocument { InWebServer = true };
            doc.pPdf = new PdfConverter.ClsPdfOut();
            doc.PdfNewDoc();
            int a = doc.BeginPdfObject();
            doc.WritePdfString("C:\\Scans\\", false, a);
            doc.WritePdfDictU("Author", "\u0141\u00f3d\u017a (north)", 0, true, a);
            doc.EndPdfObject();
            string pdf = doc.PdcGetData();

            // Each backslash is doubled in the output.
            Assert.Contains("(C:\\\\Scans\\\\)", pdf);
            // A Unicode value is written as hex: the FEFF mark, then every character as four
            // lowercase hex digits.
            Assert.Contains("/Author<" + string.Concat("\uFEFF\u0141\u00f3d\u017a (north)".Select(c => ((int)c).ToString("x4"))) + ">", pdf);
        }

        [Fact]
        public void TransparentColourIsMaskedAsAMinMaxPairPerChannel()
        {
            var doc = new PdfDocument { InWebServer = true };
            doc.pPdf = new PdfConverter.ClsPdfOut();
            doc.PdfNewDoc();
            // 0x804010 is read low byte first as 16, 64 and 128. Each value is written as both
            // minimum and maximum, so only that exact colour is masked.
            doc.pict = new[] { new PdfConverter.ClsPdfPict { BitCount = 24, width = 1, height = 1, pStream = new byte[3], len = 3,
                                                             IsXparent = true, XparentColor = 0x804010 } };
            doc.TotalPicts = 1;
            doc.WritePictObject(0);

            Assert.Contains("/Mask [16 16 64 64 128 128]", doc.PdcGetData());
        }

        [Fact]
        public void EmfPlusObjectAboveFifteenKeepsItsOwnSlot()
        {
            var doc = new PdfDocument { InWebServer = true };
            doc.MetaObject = new PdfConverter.StrMetaObject[64];
            // A pen object: version, type, no optional data, unit, width 2, then its solid brush.
            int[] pen = { 0, 0, 0, 0, BitConverter.ToInt32(BitConverter.GetBytes(2f), 0), 0, 0, unchecked((int)0xFF336699) };
            IntPtr p = Marshal.AllocHGlobal(pen.Length * 4);
            Marshal.Copy(pen, 0, p, pen.Length);
            // 0x0200 | 20 puts the pen type in the high byte and id 20 in the low byte. An id cut
            // to four bits would land in slot 4 (20 & 15), which must stay unused.
            try { Assert.True(doc.DoObject(0x0200 | 20, pen.Length * 4, p)); }
            finally { Marshal.FreeHGlobal(p); }

            Assert.True(doc.MetaObject[20].InUse);
            Assert.Equal(2f, doc.MetaObject[20].PenWidth);
            Assert.Equal(0xFF336699u, doc.MetaObject[20].BrushColor);
            Assert.False(doc.MetaObject[4].InUse);
        }

        /// <summary>
        /// The parts are joined end to end before hashing, so Md5(a, b) is MD5 of a followed by b.
        /// </summary>
        static byte[] Md5(params byte[][] parts)
        {
            using (var md5 = MD5.Create()) return md5.ComputeHash(parts.SelectMany(p => p).ToArray());
        }

        /// <summary>
        /// This is plain RC4: the key schedule permutes 0 to 255 with the key repeated, and each
        /// output byte is the input XORed with the next keystream byte. The same call encrypts and
        /// decrypts.
        /// </summary>
        static byte[] Rc4(byte[] key, byte[] data)
        {
            int[] s = Enumerable.Range(0, 256).ToArray();
            for (int i = 0, j = 0; i < 256; i++) { j = (j + s[i] + key[i % key.Length]) & 255; int t = s[i]; s[i] = s[j]; s[j] = t; }
            byte[] o = new byte[data.Length];
            for (int k = 0, i = 0, j = 0; k < data.Length; k++)
            {
                i = (i + 1) & 255; j = (j + s[i]) & 255;
                int t = s[i]; s[i] = s[j]; s[j] = t;
                o[k] = (byte)(data[k] ^ s[(s[i] + s[j]) & 255]);
            }
            return o;
        }
    }
}
