using System;
using System.IO;
using VallaRen;
using Xunit;

public class DotNetAdderTests
{
    [Fact]
    public void Expr3MergesTheListedPdfsInOrder()
    {
        var dir = Pdfs.Folder();
        var a = Pdfs.Make(dir, "a.pdf", 250, 350);
        var b = Pdfs.Make(dir, "b.pdf", 450);
        var output = Path.Combine(dir, "out.pdf");

        IDotNetAdder adder = new DotNetAdder();
        adder.Expr3(output + ";" + a + ";" + b);

        Assert.Equal(new[] { 250, 350, 450 }, Pdfs.Widths(output));
    }

    [Fact]
    public void Expr3WritesNothingWhenTheOutputFolderIsMissing()
    {
        var output = Path.Combine(Pdfs.Folder(), "missing", "out.pdf");
        var console = new StringWriter();
        var old = Console.Out;
        Console.SetOut(console);
        try { new DotNetAdder().Expr3(output); }
        finally { Console.SetOut(old); }

        Assert.Equal("Directory not exists " + output, console.ToString().Trim());
        Assert.False(File.Exists(output));
    }
}
