// The net48 stand-in for the SDK's implicit global usings, which files written in the
// file-scoped style (Package.cs) rely on.
global using System;
global using System.Collections.Generic;
global using System.Linq;
// Older files name the engine's model types as Models.X.
global using Models = QuareTro;
