/*
 * Merges PDF files into one document and saves it. savePdf calls MergeDocuments, whose list starts
 * with the output path. Each later file's pages are appended in list order, and an empty list
 * yields null, so nothing is saved.
 */
using System;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace MiveNor
{
    class pdfProcessor
    {


        public void savePdf(String savepdf, String[] pdffiles)
        {
            PdfDocument output = this.MergeDocuments(pdffiles);
            if (output == null)
            { return; }

            output.Save(savepdf);

        }

        public PdfDocument MergeDocuments(string[] files)
        {
            bool first = true;
            if (files.Length == 0)
            {
                return null;
            }
            // Open the output document
            PdfDocument outputDocument = new PdfDocument();
            // Iterate files

            foreach (string file in files)
            {
                // Entry zero is the output path, so it is skipped. For [out, a, b], the result
                // holds a's pages and then b's.
                if (first) { first = false; } else
                {
                    PdfDocument inputDocument = PdfReader.Open(file, PdfDocumentOpenMode.Import);
                    int count = inputDocument.PageCount;
                    for (int idx = 0; idx < count; idx++)
                    {
                        PdfPage page = inputDocument.Pages[idx];
                        outputDocument.AddPage(page);
                    }
                }
            }
            return outputDocument;
        }
    }
}
