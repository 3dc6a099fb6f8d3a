/*
 * Runs once when the module loads and hooks both the normal and the reflection-only assembly
 * resolve events. When the runtime cannot find an assembly, the handler looks for a DLL of the
 * same simple name among this assembly's embedded resources and loads it from memory.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QuareTro {
    internal static class ModuleInitializer {
        [ModuleInitializer]
        internal static void Run() {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => {
                return LoadEmbeddedAssembly(e.Name);
            };
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += (sender, e) => {
                return LoadEmbeddedAssembly(e.Name);
            };
        }

        private static Assembly LoadEmbeddedAssembly(string assemblyName) {
            AssemblyName asmName = new AssemblyName(assemblyName);
            Assembly asm = Assembly.GetExecutingAssembly();
            
            // Picks the runtime-specific resource folder: "netframework" on .NET Framework, "net"
            // on other runtimes.
            bool isFramework = RuntimeInformation.FrameworkDescription.StartsWith(".NET Framework", StringComparison.OrdinalIgnoreCase);
            string net = isFramework ? "netframework" : "net";
            
            string[] resourceNames = {
                $"QuareTro.Resources.Assemblies.{asmName.Name}.dll",
                $"QuareTro.Resources.Assemblies.{net}.{asmName.Name}.dll"
            };
            
            // The flat name is tried before the runtime-specific one, and the first resource found
            // is loaded.
            foreach (var resourceName in resourceNames) {
                using Stream resStream = asm.GetManifestResourceStream(resourceName);
                if (resStream == null) continue;
                using (MemoryStream ms = new MemoryStream()) {
                    resStream.CopyTo(ms);
                    return Assembly.Load(ms.ToArray());
                }
            }
            // Returning null tells the runtime that this handler could not resolve the assembly.
            return null;
        }
    }
}
