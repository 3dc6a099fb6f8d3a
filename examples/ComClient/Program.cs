using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ComClient
{
    /// <summary>
    /// Plays the COM client's part for the COM-visible classes: creates the class from the built assembly,
    /// sets the properties given as Name=value, calls the method, and prints its return value and each ref/out string.
    /// Usage: ComClient &lt;assembly.dll&gt; &lt;Namespace.Class&gt; [Name=value ...] &lt;Method&gt; [arg ...]   (an argument @file is read from that file)
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: ComClient <assembly.dll> <Namespace.Class> [Name=value ...] <Method> [arg ...]");
                return 2;
            }
            var type = Assembly.LoadFrom(Path.GetFullPath(args[0])).GetType(args[1], true);
            var instance = Activator.CreateInstance(type);
            int i = 2;
            for (; i < args.Length && args[i].Contains("="); i++)
            {
                var property = type.GetProperty(args[i].Substring(0, args[i].IndexOf('=')));
                property.SetValue(instance, Convert(Read(args[i].Substring(args[i].IndexOf('=') + 1)), property.PropertyType));
            }
            var values = args.Skip(i + 1).Select(Read).ToArray();
            var method = type.GetMethods().First(m => m.Name == args[i] && m.GetParameters().Length == values.Length);
            var parameters = method.GetParameters();
            var arguments = parameters.Select((p, k) => Convert(values[k], p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType)).ToArray();
            var result = method.Invoke(instance, arguments);
            Console.WriteLine("return: " + result);
            for (int k = 0; k < parameters.Length; k++)
                if (parameters[k].ParameterType.IsByRef)
                    Console.WriteLine(parameters[k].Name + ": " + arguments[k]);
            return 0;
        }

        private static string Read(string arg) => arg.StartsWith("@") ? File.ReadAllText(arg.Substring(1)) : arg;

        private static object Convert(string value, Type type) =>
            type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }
}
