using System;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

/// <summary>Makes small PDFs whose page widths tell the pages apart, and reads a result back.</summary>
internal static class Pdfs
{
    public static string Folder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "pdfs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Make(string dir, string name, params int[] widths)
    {
        var doc = new PdfDocument();
        foreach (var w in widths)
            doc.AddPage().Width = PdfSharp.Drawing.XUnit.FromPoint(w);
        var path = Path.Combine(dir, name);
        doc.Save(path);
        return path;
    }

    public static int[] Widths(string path) =>
        PdfReader.Open(path, PdfDocumentOpenMode.Import).Pages.Cast<PdfPage>().Select(p => (int)p.Width.Point).ToArray();
}
