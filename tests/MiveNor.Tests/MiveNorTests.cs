using System;
using System.IO;
using Xunit;

public class MiveNorTests
{
    private static string Run(params string[] args)
    {
        var output = new StringWriter();
        var old = Console.Out;
        Console.SetOut(output);
        try { System.Reflection.Assembly.Load("MiveNor").EntryPoint.Invoke(null, new object[] { args }); }
        finally { Console.SetOut(old); }
        return output.ToString();
    }

    [Fact]
    public void MergesThePagesOfEachInputInOrder()
    {
        var dir = Pdfs.Folder();
        var a = Pdfs.Make(dir, "a.pdf", 200);
        var b = Pdfs.Make(dir, "b.pdf", 300, 400);
        var output = Path.Combine(dir, "out.pdf");

        Run(output, a, b);

        Assert.Equal(new[] { 200, 300, 400 }, Pdfs.Widths(output));
    }

    [Theory]
    [InlineData(new string[0], "missing parameters")]
    [InlineData(new[] { "/no/such/folder/out.pdf" }, "Directory not exists /no/such/folder/out.pdf")]
    public void AnswersWithoutWritingWhenArgumentsAreWrong(string[] args, string answer)
    {
        Assert.Equal(answer, Run(args).Trim());
    }
}
