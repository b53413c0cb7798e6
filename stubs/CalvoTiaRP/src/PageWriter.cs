// Part of the CalvoTia.RP stand-in: sets words and pictures on Letter pages with one-inch margins,
// breaking lines at the right margin and pages at the bottom one.
using System;
using System.IO;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace CalvoTia.RP
{
    internal class PageWriter
    {
        private const double Margin = 72, Width = 612, Height = 792;

        private readonly PdfDocument pdf;
        private XGraphics gfx;
        private double x = Margin, y = Margin, lineHeight;

        public PageWriter(PdfDocument pdf)
        {
            this.pdf = pdf;
            NewPage();
        }

        private void NewPage()
        {
            gfx?.Dispose();
            gfx = XGraphics.FromPdfPage(pdf.AddPage());
            x = Margin;
            y = Margin;
        }

        private void NewLine(double height)
        {
            y += Math.Max(lineHeight, height);
            x = Margin;
            lineHeight = 0;
        }

        public void Paragraph()
        {
            NewLine(lineHeight == 0 ? 14 : 0);
        }

        public void Text(string text, bool bold, bool italic, double size)
        {
            var font = new XFont("Helvetica", size, (bold ? XFontStyleEx.Bold : 0) | (italic ? XFontStyleEx.Italic : 0));
            double height = size * 1.2;
            foreach (Match word in Regex.Matches(text, @"\S+\s*|\s+"))
            {
                double wordWidth = gfx.MeasureString(word.Value.TrimEnd(), font).Width;
                if (x > Margin && x + wordWidth > Width - Margin) NewLine(height);
                if (x == Margin && word.Value.Trim().Length == 0) continue;
                if (y + height > Height - Margin) NewPage();
                gfx.DrawString(word.Value, font, XBrushes.Black, x, y, XStringFormats.TopLeft);
                x += gfx.MeasureString(word.Value, font).Width;
                lineHeight = Math.Max(lineHeight, height);
            }
        }

        // A picture keeps its size at 96 pixels per inch, shrunk to fit the page when wider or taller.
        public void Picture(byte[] bytes)
        {
            XImage image;
            try
            {
                image = XImage.FromStream(new MemoryStream(bytes));
            }
            catch (Exception)
            {
                using (var drawing = System.Drawing.Image.FromStream(new MemoryStream(bytes)))
                using (var png = new MemoryStream())
                {
                    drawing.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                    image = XImage.FromStream(new MemoryStream(png.ToArray()));
                }
            }
            using (image)
            {
                double w = image.PixelWidth * 0.75, h = image.PixelHeight * 0.75;
                double scale = Math.Min(1, Math.Min((Width - 2 * Margin) / w, (Height - 2 * Margin) / h));
                w *= scale;
                h *= scale;
                if (x + w > Width - Margin) NewLine(0);
                if (y + h > Height - Margin) NewPage();
                gfx.DrawImage(image, x, y, w, h);
                x += w;
                lineHeight = Math.Max(lineHeight, h);
            }
        }

        public void Close()
        {
            gfx.Dispose();
        }
    }
}
