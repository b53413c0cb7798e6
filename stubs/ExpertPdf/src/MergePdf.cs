// Stands for ExpertPdf's PDF merger (not served), handed on to PDFsharp: appends the pages of PDF
// files or streams and saves them as one document.
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace ExpertPdf.MergePdf
{
    public class DocumentInfo
    {
        public string AuthorName { get; set; }
    }

    public class SecurityOptions
    {
        // The merged document is written unencrypted, so printing is always allowed.
        public bool CanPrint { get; set; } = true;
    }

    public class PDFMerge
    {
        private readonly PdfDocument merged = new PdfDocument();

        public string LicenseKey { get; set; }
        public DocumentInfo DocumentInfo { get; } = new DocumentInfo();
        public SecurityOptions SecurityOptions { get; } = new SecurityOptions();

        public int GetCurrentPageCount() => merged.PageCount;

        public void AppendPDFFile(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                AppendPDFStream(stream);
            }
        }

        public void AppendPDFStream(Stream stream)
        {
            using (var source = PdfReader.Open(stream, PdfDocumentOpenMode.Import))
            {
                foreach (PdfPage page in source.Pages)
                {
                    merged.AddPage(page);
                }
            }
        }

        public void SaveMergedPDFToStream(Stream stream)
        {
            merged.Info.Author = DocumentInfo.AuthorName ?? "";
            merged.Save(stream, false);
        }

        public void SaveMergedPDFToFile(string filePath)
        {
            using (var stream = File.Create(filePath))
            {
                SaveMergedPDFToStream(stream);
            }
        }
    }
}
