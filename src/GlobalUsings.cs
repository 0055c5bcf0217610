// The library's implicit usings, which the files take for granted.
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using Behaviors;
global using torneTec.Visualization.Common;
global using torneTec.Common.VariableAccessLib;
