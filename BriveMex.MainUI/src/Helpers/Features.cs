/*
 * Exposes one fixed Guid, parsed once when the static class first initializes.
 */
using System;

namespace BriveMex.MainUI.Helpers
{
    public static class Features
    {
        public static readonly Guid ProjectVersion = Guid.Parse("54751068-b48e-49af-adee-df50dab4ab42");
    }
}
