// Stands for ExpertPdf's HTML-to-PDF converter (not served): the converter settings the project sets.
// The project only prepares converters, so this holds the settings and converts nothing.
using System.Drawing;

namespace ExpertPdf.HtmlToPdf
{
    public enum PdfPageSize
    {
        Letter,
        Legal,
        Ledger,
        HalfLetter,
        Letter11x17,
        A3,
        A4,
        A5,
        Custom
    }

    public enum PDFPageOrientation
    {
        Portrait,
        Landscape
    }

    public enum PdfCompressionLevel
    {
        NoCompression,
        Normal,
        Best
    }

    public enum PdfStandardSubset
    {
        Full,
        PdfA,
        PdfX,
        PdfSigQA,
        PdfSigQB
    }

    public class PdfDocumentOptions
    {
        public bool GenerateSelectablePdf { get; set; }
        public PDFPageOrientation PdfPageOrientation { get; set; }
        public PdfCompressionLevel PdfCompressionLevel { get; set; }
        public PdfPageSize PdfPageSize { get; set; }
        public SizeF CustomPdfPageSize { get; set; }
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public bool EmbedFonts { get; set; }
        public bool JpegCompressionEnabled { get; set; }
        public bool LiveUrlsEnabled { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
        public float TopMargin { get; set; }
        public float BottomMargin { get; set; }
    }

    public class PdfConverter
    {
        public PdfConverter(int htmlViewerWidth, int htmlViewerHeight)
        {
            HtmlViewerWidth = htmlViewerWidth;
            HtmlViewerHeight = htmlViewerHeight;
        }

        public int HtmlViewerWidth { get; set; }
        public int HtmlViewerHeight { get; set; }
        public string LicenseKey { get; set; }
        public PdfDocumentOptions PdfDocumentOptions { get; } = new PdfDocumentOptions();
        public PdfStandardSubset PdfStandardSubset { get; set; }
        public bool AvoidTextBreak { get; set; }
        public bool AvoidImageBreak { get; set; }
        public bool ScriptsEnabled { get; set; }
        public bool ScriptsEnabledInImage { get; set; }
        public bool ActiveXEnabled { get; set; }
        public bool ActiveXEnabledInImage { get; set; }
        public bool UsePrintCSSMediaType { get; set; }
        public int ConversionDelay { get; set; }
    }
}
