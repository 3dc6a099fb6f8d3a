/*
 * Merges PDF files for a COM caller. Expr3 takes one semicolon-separated string, doubles its
 * backslashes and splits it. Program.MainRun treats the first entry as the output path and checks
 * that its directory exists. pdfProcessor then copies every page of the remaining entries, in
 * order, into a new document saved at that path.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;

namespace VallaRen
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class DotNetAdder : IDotNetAdder
    {
        public string Expr3(string param)
        {
            string escapedText = param.Replace("\\", "\\\\");
            String[] paths = escapedText.Split(';');
	        Program program = new Program();
            program.MainRun(paths);
            // Returns the backslash-doubled string rather than the original param.
            return escapedText;
        }

        class pdfProcessor
        {
            public void savePdf(string savepdf, string[] pdffiles)
            {
	            PdfDocument outputDocument =  MergeDocuments(pdffiles);
	            if (outputDocument == null)
		            return;
                outputDocument.Save(savepdf);
            }
            public PdfDocument MergeDocuments(String[] files)
            {
                bool isFirstFile = true;
                // The first entry is the output path and is skipped below, so with only one entry
                // the result has no pages.
                if (files.Length == 0)  return null;
                PdfDocument outputDocument = new PdfDocument();
                foreach (string file in files)
                {
                    if (isFirstFile)
                    {
                        isFirstFile = false;
                        continue;
                    }
                    // Import mode is what lets these pages be added to another document.
                    PdfDocument inputDocument = PdfReader.Open(file, PdfDocumentOpenMode.Import);
                    int count = inputDocument.PageCount;
                    for (int idx = 0; idx < count; idx++)
                    {
                        PdfPage page = inputDocument.Pages[idx];
                        	outputDocument.AddPage(page);
                    }
                }
                return outputDocument;
            }
        }
        class Program
        {
            public void MainRun(string[] args)
            {
                // Expr3 never reaches this branch, because Split always yields at least one
                // element.
                if (args.Length == 0)
                {
                    Console.WriteLine("missing parameters");
                    return;
                }
		        string savepdf = args[0];
                if (Directory.Exists(Path.GetDirectoryName(savepdf)) != true)
                {
                        Console.WriteLine("Directory not exists " +  savepdf);
                    return;
                }
                pdfProcessor pdf = new pdfProcessor();
                // Passes all args, including the output path, which MergeDocuments skips.
                pdf.savePdf(savepdf, args);
              }
        }
    }
}
