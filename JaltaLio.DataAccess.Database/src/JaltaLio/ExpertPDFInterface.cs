/*
 * Wraps the ExpertPdf library in three groups of helpers. The first merges PDFs from files or byte
 * arrays, optionally adding a bookmark at the first page of each source. The second turns a
 * multi-page image into a PDF with one full-page image per page. The third builds HTML-to-PDF
 * converters. Bookmarked merges take two passes: merge while recording where each source starts,
 * save the merge to memory, then reopen it as a PdfCreator Document and add the bookmarks. Code
 * that creates a Document first sets the global license through SetLicenseExpertPDF, while the
 * merger and the converter get the key on their own instances. A converter comes from
 * CreatePdfConverter and then gets its page size and margins from a SetPdfConverterSettings
 * overload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ExpertPdf.HtmlToPdf;
using ExpertPdf.MergePdf;
using ExpertPdf.PdfCreator;
using JaltaLio.DataAccess.Database;

namespace JaltaLio
{
    internal class ExpertPDFInterface
    {
        /// <summary>
        /// One key used three ways: set on LicensingManager and assigned to each PDFMerge and
        /// PdfConverter instance.
        /// </summary>
        public static readonly string LicenseKey = "YOUR_EXPERTPDF_LICENSE_KEY";

        #region SetLicenseExpertPDF

        /// <summary>
        /// Sets the process-wide key for PdfCreator; it is called before each Document is created.
        /// </summary>
        public static void SetLicenseExpertPDF()
        {
            ExpertPdf.PdfCreator.LicensingManager.LicenseKey = LicenseKey;
        }

        #endregion

        #region MERGE FUNCTIONS

        /// <summary>
        /// Deletes any existing destination file first, then appends the sources in array order and
        /// saves once. Errors are rethrown to the caller.
        /// </summary>
        public static void Merge(string destinationFile, string[] sourceFiles)
        {
            if (File.Exists(destinationFile))
            {
                File.Delete(destinationFile);
            }

            PDFMerge pdfMerger = new();
            pdfMerger.LicenseKey = LicenseKey;
            pdfMerger.DocumentInfo.AuthorName = "JaltaLio";
            pdfMerger.SecurityOptions.CanPrint = true;

            try
            {
                foreach (var sourceFile in sourceFiles)
                {
                    pdfMerger.AppendPDFFile(sourceFile);
                }
                pdfMerger.SaveMergedPDFToFile(destinationFile);
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Merges the files and bookmarks each source's first page. The pages are zero-based
        /// indexes: with sources of 3 and 2 pages, the recorded indexes are 0 and 3, so the second
        /// bookmark points to the fourth page. The bookmark name is passed to AddBookmark as given,
        /// null included. Errors are rethrown.
        /// </summary>
        public static void MergeFiles(string destinationFile, List<(string file, string? bookmarkName)> sourceFilesWithBookmarks)
        {
            if (File.Exists(destinationFile))
            {
                File.Delete(destinationFile);
            }

            PDFMerge pdfMerger = new();
            pdfMerger.LicenseKey = LicenseKey;
            pdfMerger.DocumentInfo.AuthorName = "JaltaLio";
            pdfMerger.SecurityOptions.CanPrint = true;

            try
            {
                List<(int pageNumber, string bookmarkName)> bookmarks = new();

                //First step: Merge
                for (var i = 0; i < sourceFilesWithBookmarks.Count; i++)
                {
                    (string sourceFile, string? bookmarkName) = sourceFilesWithBookmarks[i];

                    //Get the next page number to add from the current page count;  -> index, etc..
                    var pageNo = pdfMerger.GetCurrentPageCount();

                    bookmarks.Add(new(pageNo, bookmarkName));

                    //Add this file into the merged list
                    pdfMerger.AppendPDFFile(sourceFile);
                }

                //Second step: add bookMark
                using MemoryStream memStream = new();
                // Bookmarks are added through a PdfCreator Document, not the merger, so the merged
                // PDF is saved to memory and read back.
                pdfMerger.SaveMergedPDFToStream(memStream);

                //Set Expert PDF license
                SetLicenseExpertPDF();

                // The license must be set before this Document is created.
                ExpertPdf.PdfCreator.Document finalPDF = new ExpertPdf.PdfCreator.Document(memStream); //its value is the pdf document

                for (var i = 0; i < bookmarks.Count; i++)
                {
                    //Get value
                    (var pageNo, var bookmarkName) = bookmarks[i];

                    //Add bookmark into specific page. 
                    ExpertPdf.PdfCreator.ExplicitDestination anchor = new(finalPDF.Pages[pageNo]); //which page

                    //Add into expertPDF
                    finalPDF.AddBookmark(bookmarkName, anchor);
                }          

                //Final
                finalPDF.Save(destinationFile); //save the new file
                // Closes the document after it is written to destinationFile.
                finalPDF.Close();


            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Byte-array form of the bookmarked merge, using the same page-index scheme. Unlike the
        /// file version, it never throws: on any exception destinationBytes is set to an empty
        /// array, so callers must check Length to detect failure.
        /// </summary>
        public static void MergeFiles(out byte[] destinationBytes, List<(byte[] bytes, string bookmarkName)> sourceBytesWithBookmarkNames)
        {
            PDFMerge pdfMerger = new();
            pdfMerger.LicenseKey = LicenseKey;
            pdfMerger.DocumentInfo.AuthorName = "JaltaLio";
            pdfMerger.SecurityOptions.CanPrint = true;

            try
            {
                //First step: Merge files, add bookmark...           
                var streamBookMark = new MemoryStream();                
                List<(int pageNumber, string bookmarkName)> bookmarks = new();

                for (var i = 0; i < sourceBytesWithBookmarkNames.Count; i++)
                {
                    (byte[] sourceBytes, string bookmarkName) = sourceBytesWithBookmarkNames[i];          

                    //Get the next page number to add from the current page count;  -> index, etc..
                    var pageNo = pdfMerger.GetCurrentPageCount();

                    bookmarks.Add(new(pageNo, bookmarkName));
                    
                    //Add this file into the merged list
                    pdfMerger.AppendPDFStream(new MemoryStream(sourceBytes));
                }                

                //Second step: add bookMark
                streamBookMark.SetLength(0);
                streamBookMark.Position = 0;
                pdfMerger.SaveMergedPDFToStream(streamBookMark);

                //Set Expert PDF license
                SetLicenseExpertPDF();

                // The license was set just above, before this Document is created.
                ExpertPdf.PdfCreator.Document finalPDF = new ExpertPdf.PdfCreator.Document(streamBookMark); //its value is the pdf document
                
                for (var i = 0; i < bookmarks.Count; i++)
                {
                    //Get value
                    (var pageNo, var bookmarkName) = bookmarks[i];

                    //Add bookmark into specific page. 
                    ExpertPdf.PdfCreator.ExplicitDestination anchor = new(finalPDF.Pages[pageNo]); //which page

                    //Add into expertPDF
                    finalPDF.AddBookmark(bookmarkName, anchor);
                }

                //Final
                destinationBytes = finalPDF.Save(); //save the new file                
            }
            catch (Exception ex) 
            {
                // An empty array is the only failure signal from this overload.
                destinationBytes = Array.Empty<byte>();
            }
        }

        #endregion
        #region CONVERT TIFF TO PDF
        // Used for converting Tiff to Pdf, but from now we will use this code to convert the pages from an Image. 

        public static void convertTiffToPdf(string strSourceFile, string strDestinationFile)
        {
            // Builds one Letter portrait page per source page, with default margins. Each image is
            // stretched to the full page width and height, so its aspect ratio is not kept. The
            // PDF is written to strDestinationFile.
            SetLicenseExpertPDF();

            // Create a document
            Document doc = new ExpertPdf.PdfCreator.Document();

            // A source that reports 0 pages produces a document with no pages added.
            int nPages = ImageUtilities.GetNumberOfPages(strSourceFile);
            for (int i = 0; i < nPages; i++)
            {
                using (MemoryStream ms = new())
                {
                    // The loop index is zero-based and GetImage gets i + 1, so the pages requested
                    // run from 1 to nPages.
                    System.Drawing.Image image = ImageUtilities.GetImage(strSourceFile, i + 1);

                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    // The image placed on the page is this copy decoded from the JPEG in ms, so
                    // the output holds JPEG-compressed pixels.
                    System.Drawing.Image imageObj = System.Drawing.Image.FromStream(ms);
                    
                    // Create a page. 
                    ExpertPdf.PdfCreator.PdfPage page = doc.Pages.AddNewPage(ExpertPdf.PdfCreator.PageSize.Letter, new ExpertPdf.PdfCreator.Margins(), ExpertPdf.PdfCreator.PageOrientation.Portrait);
                    doc.AddPage(page);

                    // Create an image element
                    ExpertPdf.PdfCreator.ImageElement imageElement = new(0, 0, page.PageSize.Width, page.PageSize.Height, imageObj);

                    // Add element to the page
                    page.AddElement(imageElement);
                    ms.Close();
                    image.Dispose();
                    imageObj.Dispose();
                }
            }

            // Save pdf document to physical file
            doc.Save(strDestinationFile);
        }
        /// <summary>
        /// Same conversion as the file overload, reading the source from bytes and returning the
        /// document bytes from doc.Save().
        /// </summary>
        public static void convertTiffToPdf(byte[] sourceBytes, out byte[] destinationBytes)
        {
            SetLicenseExpertPDF();

            // Create a document
            Document doc = new ExpertPdf.PdfCreator.Document();

            int nPages = ImageUtilities.GetNumberOfPages(sourceBytes);
            for (int i = 0; i < nPages; i++)
            {
                using (MemoryStream ms = new())
                {
                    System.Drawing.Image image = ImageUtilities.GetImage(sourceBytes, i + 1);
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    System.Drawing.Image imageObj = System.Drawing.Image.FromStream(ms);

                    // Create a page. 
                    ExpertPdf.PdfCreator.PdfPage page = doc.Pages.AddNewPage(ExpertPdf.PdfCreator.PageSize.Letter, new ExpertPdf.PdfCreator.Margins(), ExpertPdf.PdfCreator.PageOrientation.Portrait);
                    doc.AddPage(page);

                    // Create an image element
                    ExpertPdf.PdfCreator.ImageElement imageElement = new(0, 0, page.PageSize.Width, page.PageSize.Height, imageObj);

                    // Add element to the page
                    page.AddElement(imageElement);
                    ms.Close();
                    image.Dispose();
                    imageObj.Dispose();
                }
            }
            
            // Save pdf document to a byte array
            destinationBytes = doc.Save();
        }
        #endregion

        #region HTML TO PDF   

        /// <summary>
        /// Delegates with an HTML size of 0 by 0.
        /// </summary>
        public PdfConverter CreatePdfConverter()
        {
            SetLicenseExpertPDF();
            return CreatePdfConverter(0, 0);
        }

        /// <summary>
        /// Builds a converter with fixed options: selectable text, portrait, normal compression,
        /// full PDF standard, no header or footer, embedded fonts, JPEG compression, live links,
        /// scripts and ActiveX enabled, print CSS media and no conversion delay. Page size and
        /// margins are left to SetPdfConverterSettings.
        /// </summary>
        public PdfConverter CreatePdfConverter(int htmlSizeWidth, int htmlSizeHeight)
        {
            SetLicenseExpertPDF();

            PdfConverter pdfConverter = new(htmlSizeWidth, htmlSizeHeight);
            pdfConverter.LicenseKey = LicenseKey;

            pdfConverter.PdfDocumentOptions.GenerateSelectablePdf = true;
            // Enum.Parse with a literal name gives the member of that name; a name that is not a
            // member would throw ArgumentException.
            pdfConverter.PdfDocumentOptions.PdfPageOrientation = (PDFPageOrientation)Enum.Parse(typeof(PDFPageOrientation), "Portrait");
            pdfConverter.PdfDocumentOptions.PdfCompressionLevel = (PdfCompressionLevel)Enum.Parse(typeof(PdfCompressionLevel), "Normal");
            pdfConverter.PdfStandardSubset = GetPdfStandard("PDF");
            pdfConverter.PdfDocumentOptions.ShowHeader = false;
            pdfConverter.PdfDocumentOptions.ShowFooter = false;
            pdfConverter.PdfDocumentOptions.EmbedFonts = true;
            pdfConverter.PdfDocumentOptions.JpegCompressionEnabled = true;
            pdfConverter.PdfDocumentOptions.LiveUrlsEnabled = true;
            pdfConverter.AvoidTextBreak = true;
            pdfConverter.AvoidImageBreak = false;
            pdfConverter.ScriptsEnabled = pdfConverter.ScriptsEnabledInImage = true;
            pdfConverter.ActiveXEnabled = pdfConverter.ActiveXEnabledInImage = true;
            pdfConverter.UsePrintCSSMediaType = true;
            pdfConverter.ConversionDelay = 0;
            return pdfConverter;
        }

        public void SetPdfConverterSettings(PdfConverter pdfConverter, string pageName)
        {
            // pageName must match a PdfPageSize member name exactly, case included; otherwise
            // Enum.Parse throws ArgumentException.
            PdfPageSize pdfPageSize = (PdfPageSize)Enum.Parse(typeof(PdfPageSize), pageName);
            pdfConverter.PdfDocumentOptions.PdfPageSize = pdfPageSize;
        }

        /// <summary>
        /// Applies the named page size, then the same margin on all four sides.
        /// </summary>
        public void SetPdfConverterSettings(PdfConverter pdfConverter, string pageName, int margin)
        {
            SetPdfConverterSettings(pdfConverter, pageName);
            SetPdfConverterSettings(pdfConverter, margin, margin, margin, margin);
        }

        /// <summary>
        /// Named page size first, then each margin separately.
        /// </summary>
        public void SetPdfConverterSettings(PdfConverter pdfConverter, string pageName, int marginLeft, int marginRight, int marginTop, int marginBottom)
        {
            SetPdfConverterSettings(pdfConverter, pageName);
            SetPdfConverterSettings(pdfConverter, marginLeft, marginRight, marginTop, marginBottom);
        }

        public void SetPdfConverterSettings(PdfConverter pdfConverter, int pageWidth, int pageHeight)
        {
            // Always selects Custom, so the branch below always runs.
            PdfPageSize pdfPageSize = (PdfPageSize)Enum.Parse(typeof(PdfPageSize), "Custom");
            pdfConverter.PdfDocumentOptions.PdfPageSize = pdfPageSize;
            if (pdfPageSize == PdfPageSize.Custom)
            {
                // The integers become floats of the same value, for example 600 and 800 become
                // 600f and 800f.
                pdfConverter.PdfDocumentOptions.CustomPdfPageSize = new System.Drawing.SizeF(float.Parse(pageWidth.ToString()), float.Parse(pageHeight.ToString()));
            }
        }

        /// <summary>
        /// Custom page size first, then the same margin on all four sides.
        /// </summary>
        public void SetPdfConverterSettings(PdfConverter pdfConverter, int pageWidth, int pageHeight, int margin)
        {
            SetPdfConverterSettings(pdfConverter, pageWidth, pageHeight);
            SetPdfConverterSettings(pdfConverter, margin, margin, margin, margin);
        }

        /// <summary>
        /// Custom page size first, then each margin separately.
        /// </summary>
        public void SetPdfConverterSettings(PdfConverter pdfConverter, int pageWidth, int pageHeight, int marginLeft, int marginRight, int marginTop, int marginBottom)
        {
            SetPdfConverterSettings(pdfConverter, pageWidth, pageHeight);
            SetPdfConverterSettings(pdfConverter, marginLeft, marginRight, marginTop, marginBottom);
        }

        /// <summary>
        /// Shared by every overload that takes margins; its parameters are ordered left, right,
        /// top, bottom.
        /// </summary>
        private void SetPdfConverterSettings(PdfConverter pdfConverter, int marginLeft, int marginRight, int marginTop, int marginBottom)
        {
            pdfConverter.PdfDocumentOptions.LeftMargin = marginLeft;
            pdfConverter.PdfDocumentOptions.RightMargin = marginRight;
            pdfConverter.PdfDocumentOptions.TopMargin = marginTop;
            pdfConverter.PdfDocumentOptions.BottomMargin = marginBottom;
        }

        /// <summary>
        /// Maps a standard name to a subset. Any name not listed, such as "PDF/E", falls back to
        /// Full, the same as "PDF". CreatePdfConverter passes only "PDF".
        /// </summary>
        private PdfStandardSubset GetPdfStandard(string standardName)
        {
            switch (standardName)
            {
                case "PDF":
                    return PdfStandardSubset.Full;
                case "PDF/A":
                    return PdfStandardSubset.PdfA;
                case "PDF/X":
                    return PdfStandardSubset.PdfX;
                case "PDF/SigQA":
                    return PdfStandardSubset.PdfSigQA;
                case "PDF/SigQB":
                    return PdfStandardSubset.PdfSigQB;
            }
            return PdfStandardSubset.Full;
        }

        #endregion
    }
}
