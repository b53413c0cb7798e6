// Stands for ExpertPdf's PDF creator (not served), handed on to PDFsharp: opens or starts a document,
// adds pages, draws text and images on them (coordinates in points from the top left), adds
// bookmarks and saves. Text is set in a sans-serif TrueType font of this machine (FontResolver).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf.IO;

namespace ExpertPdf.PdfCreator
{
    public static class LicensingManager
    {
        public static string LicenseKey { get; set; }
    }

    public class PageSize
    {
        public static readonly PageSize Letter = new PageSize(612, 792);
        public static readonly PageSize Legal = new PageSize(612, 1008);
        public static readonly PageSize A4 = new PageSize(595, 842);

        public PageSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }
        public float Height { get; }
    }

    public class Margins
    {
        public float Left { get; set; }
        public float Right { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }
    }

    public enum PageOrientation
    {
        Portrait,
        Landscape
    }

    public enum StdFontBaseFamily
    {
        Helvetica,
        TimesRoman,
        Courier
    }

    public enum HorizontalTextAlign
    {
        Left,
        Center,
        Right,
        Justify
    }

    public class PdfFont
    {
        internal PdfFont(StdFontBaseFamily family)
        {
            Family = family;
        }

        public StdFontBaseFamily Family { get; }
        public float Size { get; set; } = 10;
    }

    public abstract class PageElement
    {
        internal abstract void Draw(XGraphics gfx, PdfPage page);
    }

    public class TextElement : PageElement
    {
        // The text fills the page width from X on; its lines break at "\n" and where they are too long.
        public TextElement(float x, float y, string text, PdfFont font)
        {
            X = x;
            Y = y;
            Text = text;
            Font = font;
        }

        public float X { get; set; }
        public float Y { get; set; }
        public string Text { get; set; }
        public PdfFont Font { get; set; }
        public HorizontalTextAlign TextAlign { get; set; }

        internal override void Draw(XGraphics gfx, PdfPage page)
        {
            FontResolver.Install();
            string family = Font.Family == StdFontBaseFamily.Courier ? "Courier" : Font.Family == StdFontBaseFamily.TimesRoman ? "Times" : "Helvetica";
            var formatter = new XTextFormatter(gfx) { Alignment = new[] { XParagraphAlignment.Left, XParagraphAlignment.Center, XParagraphAlignment.Right, XParagraphAlignment.Justify }[(int)TextAlign] };
            formatter.DrawString(Text, new XFont(family, Font.Size), XBrushes.Black,
                new XRect(X, Y, page.PageSize.Width - X, Math.Max(1, page.PageSize.Height - Y)), XStringFormats.TopLeft);
        }
    }

    public class ImageElement : PageElement
    {
        private readonly byte[] png;

        public ImageElement(float x, float y, float width, float height, System.Drawing.Image image)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            using (var stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                png = stream.ToArray();
            }
        }

        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        internal override void Draw(XGraphics gfx, PdfPage page)
        {
            using (var image = XImage.FromStream(new MemoryStream(png)))
            {
                gfx.DrawImage(image, X, Y, Width, Height);
            }
        }
    }

    public class PdfPage
    {
        internal PdfPage(PdfSharp.Pdf.PdfPage page)
        {
            Page = page;
        }

        internal PdfSharp.Pdf.PdfPage Page { get; }

        public PageSize PageSize => new PageSize((float)Page.Width.Point, (float)Page.Height.Point);

        public void AddElement(PageElement element)
        {
            using (var gfx = XGraphics.FromPdfPage(Page, XGraphicsPdfPageOptions.Append))
            {
                element.Draw(gfx, this);
            }
        }
    }

    public class ExplicitDestination
    {
        public ExplicitDestination(PdfPage page)
        {
            Page = page;
        }

        public PdfPage Page { get; }
    }

    public class PdfPageCollection
    {
        private readonly Document document;
        internal readonly List<PdfPage> Pages = new List<PdfPage>();

        internal PdfPageCollection(Document document)
        {
            this.document = document;
        }

        public int Count => Pages.Count;

        public PdfPage this[int index] => Pages[index];

        public PdfPage AddNewPage(PageSize pageSize, Margins pageMargins, PageOrientation pageOrientation)
        {
            var page = document.Pdf.AddPage();
            page.Width = XUnit.FromPoint(pageOrientation == PageOrientation.Portrait ? pageSize.Width : pageSize.Height);
            page.Height = XUnit.FromPoint(pageOrientation == PageOrientation.Portrait ? pageSize.Height : pageSize.Width);
            var added = new PdfPage(page);
            Pages.Add(added);
            return added;
        }
    }

    public class Document
    {
        internal PdfSharp.Pdf.PdfDocument Pdf { get; }

        public Document()
        {
            Pdf = new PdfSharp.Pdf.PdfDocument();
            Pages = new PdfPageCollection(this);
        }

        public Document(Stream stream)
        {
            stream.Position = 0;
            Pdf = PdfReader.Open(stream, PdfDocumentOpenMode.Modify);
            Pages = new PdfPageCollection(this);
            Pages.Pages.AddRange(Pdf.Pages.Cast<PdfSharp.Pdf.PdfPage>().Select(p => new PdfPage(p)));
        }

        public PdfPageCollection Pages { get; }

        // A page made by Pages.AddNewPage is already in the document; another one is added at the end.
        public void AddPage(PdfPage page)
        {
            if (Pages.Pages.Contains(page)) return;
            Pages.Pages.Add(new PdfPage(Pdf.AddPage(page.Page)));
        }

        public PdfFont AddFont(StdFontBaseFamily family) => new PdfFont(family);

        // A bookmark without a title is left out.
        public void AddBookmark(string text, ExplicitDestination destination)
        {
            if (string.IsNullOrEmpty(text)) return;
            Pdf.Outlines.Add(text, destination.Page.Page);
        }

        public byte[] Save()
        {
            using (var stream = new MemoryStream())
            {
                Pdf.Save(stream, false);
                return stream.ToArray();
            }
        }

        public void Save(string filePath)
        {
            File.WriteAllBytes(filePath, Save());
        }

        public void Close()
        {
            Pdf.Close();
        }
    }
}
