using System.Runtime.InteropServices;

// The plug-in id: TemplatesGenerationRightsHelper reads it to check the Templates right, so it is
// the id PatternSmith's Rights gives Templates (71D0E8A5-6B39-4C12-956E-3FA821C70D54).
[assembly: Guid("71d0e8a5-6b39-4c12-956e-3fa821c70d54")]
