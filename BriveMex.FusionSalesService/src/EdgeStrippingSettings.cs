/*
 * Declares the string keys for edge-stripping settings, each starting with "EdgeStripping." and
 * each distinct from the others in the class. Because the fields are const, their values are
 * copied into calling code at compile time, so a changed key string takes effect only after
 * callers are rebuilt.
 */
namespace BriveMex.FusionSalesService
{
    public static class EdgeStrippingSettings
    {
        public const string Thickness = "EdgeStripping.Thickness";
        /// <summary>
        /// Sides 1 to 4 each have the same three keys (strip, thickness and color, program), which
        /// differ only in the side number.
        /// </summary>
        public const string Side1Strip = "EdgeStripping.Side1Strip";
        public const string Side1StripThicknessAndColor = "EdgeStripping.Side1StripThicknessAndColor";
        public const string Side1StripProgram = "EdgeStripping.Side1StripProgram";
        public const string Side2Strip = "EdgeStripping.Side2Strip";
        public const string Side2StripThicknessAndColor = "EdgeStripping.Side2StripThicknessAndColor";
        public const string Side2StripProgram = "EdgeStripping.Side2StripProgram";
        public const string Side3Strip = "EdgeStripping.Side3Strip";
        public const string Side3StripThicknessAndColor = "EdgeStripping.Side3StripThicknessAndColor";
        public const string Side3StripProgram = "EdgeStripping.Side3StripProgram";
        public const string Side4Strip = "EdgeStripping.Side4Strip";
        public const string Side4StripThicknessAndColor = "EdgeStripping.Side4StripThicknessAndColor";
        public const string Side4StripProgram = "EdgeStripping.Side4StripProgram";
        public const string FinishedLocation = "EdgeStripping.FinishedLocation";
        public const string DrillingProgram = "EdgeStripping.DrillingProgram";
        /// <summary>
        /// The member is named NullSide but its key text ends in ZeroSide, so this setting is
        /// stored under ZeroSide.
        /// </summary>
        public const string NullSide = "EdgeStripping.ZeroSide";
        public const string CSVFileLocation = "EdgeStripping.CSVFileLocation";
        public const string Workstation = "EdgeStripping.Workstation";
    }
}
