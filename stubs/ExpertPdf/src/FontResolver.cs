// Part of the ExpertPdf and CalvoTia.RP stand-ins: gives PDFsharp the TrueType files for the standard font families,
// from the fonts of this machine (a sans-serif, serif and monospaced face).
using System;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace ExpertPdf.PdfCreator
{
    internal class FontResolver : IFontResolver
    {
        private static readonly string[] Folders = { "/usr/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) };

        private static readonly object Lock = new object();

        public static void Install()
        {
            lock (Lock)
            {
                if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new FontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string face = familyName.StartsWith("Courier") ? "mono" : familyName.StartsWith("Times") ? "serif" : "sans";
            // Bold and italic are drawn from the regular face.
            return new FontResolverInfo(face, bold, italic);
        }

        public byte[] GetFont(string faceName)
        {
            string[] names = faceName.StartsWith("mono") ? new[] { "DejaVuSansMono", "LiberationMono-Regular", "cour" }
                : faceName.StartsWith("serif") ? new[] { "DejaVuSerif", "LiberationSerif-Regular", "times" }
                : new[] { "DejaVuSans", "LiberationSans-Regular", "arial" };
            foreach (string name in names)
            {
                foreach (string folder in Folders.Where(Directory.Exists))
                {
                    string file = Directory.EnumerateFiles(folder, name + ".ttf", SearchOption.AllDirectories).FirstOrDefault();
                    if (file != null) return File.ReadAllBytes(file);
                }
            }
            throw new FileNotFoundException("No TrueType font for " + faceName + " on this machine");
        }
    }
}
