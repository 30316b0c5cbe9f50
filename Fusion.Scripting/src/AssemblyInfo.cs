using System.Runtime.CompilerServices;

// The tests and the stand-in host example play Fusion's part: they hand host objects to scripts
// through ScriptManager, as the program does.
[assembly: InternalsVisibleTo("BriveMex.Tests")]
[assembly: InternalsVisibleTo("FusionHostExample")]
