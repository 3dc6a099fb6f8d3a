/*
 * Checks that the directory of the first argument exists. It then passes the whole argument list
 * to pdfProcessor, which writes the merged PDF to the path given by that first argument.
 */
using System;
using System.IO;

namespace MiveNor
{
    class Program
    {
        static void Main(string[] args)
        {


            try
            {
                
                if (args.Length > 0)
                {
                    String outputfile = args[0];
                    if (Directory.Exists(Path.GetDirectoryName(outputfile)))
                    {
                        pdfProcessor processor = new pdfProcessor();
                        // The full args array is passed, including the output path. MergeDocuments
                        // skips element zero, so args[1] onward are the input files.
                        processor.savePdf(outputfile,args);
                    }
                    else
                    {
                        Console.WriteLine("Directory not exists " + outputfile);
                    }
                }
                else 
                {
                    Console.WriteLine("missing parameters");
                }
                
            }
            catch (System.ArgumentException)
            {
                Console.WriteLine("wrong parameters");
            }

        }
    }
}
