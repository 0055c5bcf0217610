// The library's implicit usings, which the files take for granted.
global using System;
global using System.Collections.Generic;
global using System.Linq;
