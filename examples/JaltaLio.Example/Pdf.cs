/*
 * Registers the pdf-write job, which writes an encrypted two-page PDF to the given path and
 * reports where it stopped if anything fails. Each page is recorded as a metafile by DrawPage and
 * then passed to the writer. The writer's calls run in a fixed order: start the document; then,
 * for each page, start it, draw the metafile and end it; then embed the text file; then end the
 * document. A false result goes to Fail, which prints the writer's last message, while an
 * exception is caught below; both name the step that was running.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using CalvoTia.Pdf;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // CalvoTia.Pdf's PDF writer: a document with a user password, two metafile pages and an embedded file.
        static void RegisterPdf()
        {
            Job("pdf-write", "OUT.pdf USERPASSWORD   (two metafile pages and an embedded file, encrypted)", args =>
            {
                // Fewer than two arguments returns 1 with nothing printed, so Main shows this
                // job's usage line.
                if (args.Length < 2) return 1;
                // CalvoTia.SSL's licence check asks a licence address; here it points at this machine, where it is refused.
                if (Environment.GetEnvironmentVariable("CALVOTIA_LICENSE_URL") == null)
                    Environment.SetEnvironmentVariable("CALVOTIA_LICENSE_URL", "http://127.0.0.1:9/lic_exp/");

                var doc = new PdfDocument { InWebServer = true, UserPassword = args[1], Title = "Visit summary", CompressText = true };
                // step is set before each writer call, so Fail and the catch below can both name
                // the call that was in progress.
                string step = "PdcStartDoc";
                try
                {
                    if (!doc.PdcStartDoc(args[0])) return Fail(doc, step);
                    for (int page = 1; page <= 2; page++)
                    {
                        step = "PdcStartPage";
                        // 12240 / 1440 = 8.5 inches and 15840 / 1440 = 11 inches.
                        if (!doc.PdcStartPage(12240, 15840)) return Fail(doc, step);      // letter size in twips
                        step = "metafile page " + page;
                        // The using block disposes each page's metafile after it is drawn,
                        // including when Fail returns early.
                        using (Metafile mf = DrawPage(page))
                        {
                            step = "PdcDrawMetafile";
                            if (!doc.PdcDrawMetafile(mf, 96, 96)) return Fail(doc, step);
                        }
                        step = "PdcEndPage";
                        if (!doc.PdcEndPage()) return Fail(doc, step);
                    }
                    step = "PdcEmbedFile";
                    if (!doc.PdcEmbedFile("summary.txt", Encoding.ASCII.GetBytes("Visit summary, two pages."), "the visit summary as text")) return Fail(doc, step);
                    step = "PdcEndDoc";
                    if (!doc.PdcEndDoc()) return Fail(doc, step);
                }
                catch (Exception e)
                {
                    // where it stopped: under Mono, Graphics.EnumerateMetafile, which Mono leaves unimplemented
                    var at = e.TargetSite;
                    // TargetSite can be null, and then only the step, exception type and message
                    // are printed.
                    Console.WriteLine("stopped in " + step + (at == null ? "" : " at " + at.DeclaringType.Name + "." + at.Name) + ": " + e.GetType().Name + ": " + e.Message);
                    return 2;
                }
                Console.WriteLine("written " + Path.GetFullPath(args[0]));
                return 0;
            });
        }

        /// <summary>
        /// Prints the writer's last message after the step name and returns 1. Because something
        /// has been printed, Main passes that 1 through instead of showing usage. The debug text is
        /// read but not printed.
        /// </summary>
        static Int32 Fail(PdfDocument doc, String step)
        {
            string msg, debug;
            doc.PdcGetLastMessage(out msg, out debug);
            Console.WriteLine(step + " failed: " + msg);
            return 1;
        }

        // One page of text and shapes recorded as an EMF metafile, as a program hands pages to the writer.
        static Metafile DrawPage(int page)
        {
            // The 1×1 bitmap only supplies the device context that the Metafile constructor takes.
            // 816 × 1056 pixels at 96 per inch is 8.5 × 11 inches, the same page as the twips
            // above. The context is released right after the metafile is created and before
            // anything is drawn.
            using (var reference = new Bitmap(1, 1))
            using (var rg = Graphics.FromImage(reference))
            {
                IntPtr hdc = rg.GetHdc();
                var mf = new Metafile(hdc, new Rectangle(0, 0, 816, 1056), MetafileFrameUnit.Pixel, EmfType.EmfOnly);
                rg.ReleaseHdc(hdc);
                // Disposing g ends the recording before mf is returned. The reference bitmap and
                // its Graphics are disposed on return, and the caller owns mf.
                using (var g = Graphics.FromImage(mf))
                using (var font = new Font("Arial", 12))
                {
                    g.DrawString("Visit summary, page " + page, font, Brushes.Black, 72, 72);
                    g.DrawRectangle(Pens.Navy, 72, 110, 400, 200);
                    g.FillEllipse(Brushes.LightBlue, 100, 140, 120, 80);
                }
                return mf;
            }
        }
    }
}
