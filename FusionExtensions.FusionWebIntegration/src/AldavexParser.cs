/*
 * Decodes an Aldavex product code by reading it left to right: ParseProductCode calls one helper
 * per field, and each helper reads a prefix of the shared string passed by ref and cuts it off. A
 * helper that meets a character it does not know either sets the string to null or leaves it
 * untouched and returns 0 or false, so the caller checks the remainder after each step. Up to the
 * table width a missing field, or an unknown length, thickness, handedness, edge letter or width,
 * returns null; later fields are optional and parsing stops at the first one that is missing or
 * unknown. GetAldavexInfoText turns the result into labelled lines for the dialog.
 */
using System;
using System.Text;

namespace FusionExtensions.FusionWebIntegration
{
    /// <summary>
    /// Decodes Aldavex product codes into AldavexInfo and formats them as text for the dialog.
    /// </summary>
    public static class AldavexParser
    {
        /// <summary>
        /// Always returns text to show; aldavexInfo is null exactly when the code could not be
        /// parsed.
        /// </summary>
        public static string GetAldavexInfoText(TableType tableType, string productCode, out AldavexInfo aldavexInfo)
        {
            StringBuilder infoBuilder = new StringBuilder();

            aldavexInfo = ParseProductCode(productCode);
            // When the code is rejected the text is this single error line and the out value is
            // null.
            if (aldavexInfo == null)
            {
                infoBuilder.AppendLine("Virhe tuotekoodin parsinnassa. Tarkista tuotekoodi.");
                return infoBuilder.ToString();
            }

            infoBuilder.AppendLine("Tyyppi:               " + aldavexInfo.Type.ToString());
            infoBuilder.AppendLine("Pöydän pituus:        " + aldavexInfo.Length.ToString());
            infoBuilder.AppendLine("Pöydän leveys:        " + aldavexInfo.Width.ToString());
            infoBuilder.AppendLine("Pöydän paksuus:       " + aldavexInfo.Height.ToString());

            if (aldavexInfo.SelectedSink != null)
            {
                infoBuilder.AppendLine("Altaan tyyppi:           " + aldavexInfo.SelectedSink.Type.ToString());
                infoBuilder.AppendLine("Altaan pituus:           " + aldavexInfo.SelectedSink.Length.ToString());
                infoBuilder.AppendLine("Altaan leveys:           " + aldavexInfo.SelectedSink.Width.ToString());
                infoBuilder.AppendLine("Altaan korkeus:          " + aldavexInfo.SelectedSink.Height.ToString());
                infoBuilder.AppendLine("Altaan etäisyys (V):     " + aldavexInfo.SelectedSink.Left.ToString());
                infoBuilder.AppendLine("Altaan etäisyys (E):     " + aldavexInfo.SelectedSink.Front.ToString());
            }

            infoBuilder.AppendLine("Tuotekoodi vasenkätinen: " + aldavexInfo.IsLeftHanded.ToString());
            infoBuilder.AppendLine("Reunaprofiili:           " + aldavexInfo.EdgeProfile.ToString());
            infoBuilder.AppendLine("Sekoittajan reikä:       " + aldavexInfo.MixerHole.ToString());
            infoBuilder.AppendLine("Lisäreikä:               " + aldavexInfo.ExtraHole.ToString());

            // Only Seitsikko tables show the wall, surface and cable valve lines; ParseProductCode
            // sets every result it returns to Seitsikko.
            if (aldavexInfo.Type == TableType.Seitsikko)
            {
                infoBuilder.AppendLine("Seinää vasten:           " + aldavexInfo.IsAgainstWall.ToString());
                infoBuilder.AppendLine("Pintakuvio sileä:        " + aldavexInfo.IsSurfaceSmooth.ToString());
                infoBuilder.AppendLine("Vaijeripohjalukko:       " + aldavexInfo.HasSteelCableBottomValve.ToString());
            }

            // Present only when the stove block of the code started with '1'.
            if (aldavexInfo.SelectedStoveSlot != null)
            {
                infoBuilder.AppendLine("Liesiaukon pituus:       " + aldavexInfo.SelectedStoveSlot.Length.ToString());
                infoBuilder.AppendLine("Liesiaukon leveys:       " + aldavexInfo.SelectedStoveSlot.Width.ToString());
                infoBuilder.AppendLine("Liesiaukon etäisyys (V): " + aldavexInfo.SelectedStoveSlot.Left.ToString());
                infoBuilder.AppendLine("Liesiaukon etäisyys (E): " + aldavexInfo.SelectedStoveSlot.Front.ToString());
            }

            return infoBuilder.ToString();
        }

        public static AldavexInfo ParseProductCode(string input)
        {
            string parseStr = input;

            if (string.IsNullOrEmpty(parseStr))
            {
                return null;
            }

            AldavexInfo result = new AldavexInfo();

            try
            {
                // Every parsed code is treated as a Seitsikko table; only the sink letter varies.
                result.Type = TableType.Seitsikko;

                result.SelectedSink = new Sink();
                // An unknown first letter is not rejected: it is consumed and read as Steeltop,
                // which later skips the sink's distance, left position and front offset.
                result.SelectedSink.Type = ParseSeitsikkoType(ref parseStr);
                if (string.IsNullOrEmpty(parseStr))
                {
                    return null;
                }
                // These sizes come from the type as read, before the right-hand swap below.
                result.SelectedSink.Length = AldavexInfo.SinkDimensions[(int)result.SelectedSink.Type, 0];
                result.SelectedSink.Width = AldavexInfo.SinkDimensions[(int)result.SelectedSink.Type, 1];
                result.SelectedSink.Height = AldavexInfo.SinkDimensions[(int)result.SelectedSink.Type, 2];

                if (string.IsNullOrEmpty(parseStr))
                {
                    return null;
                }

                // Four digits; non-numeric text or too few characters give 0, which rejects the
                // code. Example: "1200-OS" yields 1200 and leaves "-OS".
                result.Length = ParseXDigitLength(ref parseStr, 4);
                if (string.IsNullOrEmpty(parseStr) || result.Length == 0)
                {
                    return null;
                }

                // One character gives the thickness: '-' 30, L 15, E 20, T 40, K 50; any other
                // gives 0 and rejects the code.
                result.Height = ParseTableHeight(ref parseStr);
                if (string.IsNullOrEmpty(parseStr) || result.Height == 0)
                {
                    return null;
                }

                // V means left-handed, O right-handed; any other character nulls the string, which
                // the check below rejects.
                result.IsLeftHanded = ParseHandedness(ref parseStr);
                // Update sink type based on handedness
                if (!result.IsLeftHanded)
                {
                    // Only the C, E and F sinks have a right-hand variant here; the swap precedes
                    // the dimension lookups for the left position and front offset, so those use
                    // the right-hand rows.
                    switch (result.SelectedSink.Type)
                    {
                        case SinkType.CSevenL:
                            result.SelectedSink.Type = SinkType.CSevenR;
                            break;
                        case SinkType.ESevenL:
                            result.SelectedSink.Type = SinkType.ESevenR;
                            break;
                        case SinkType.FSevenL:
                            result.SelectedSink.Type = SinkType.FSevenR;
                            break;
                    }
                }

                if (string.IsNullOrEmpty(parseStr))
                {
                    return null;
                }

                // One character sets both the edge profile and whether the top is against a wall;
                // an unknown one rejects the code without being consumed.
                if (!ParseSeitsikkoTableTopProperties(ref parseStr, ref result.EdgeProfile, ref result.IsAgainstWall))
                {
                    return null;
                }

                if (string.IsNullOrEmpty(parseStr))
                {
                    return null;
                }

                // Unlike the table length, a distance of 0 is accepted here.
                var distance = ParseXDigitLength(ref parseStr, 4);
                if (string.IsNullOrEmpty(parseStr))
                {
                    return null;
                }

                if (result.SelectedSink.Type != SinkType.Steeltop)
                {
                    result.SelectedSink.Distance = distance;
                    // The distance counts from the left end for left-handed tables and is mirrored
                    // into a left-edge position for right-handed ones.
                    result.SelectedSink.Left = CalculateSinkLeftEdgePosition(distance, result.IsLeftHanded, result.Length, result.SelectedSink.Type);

                    // A heightened edge moves the sink 25.0 to the left for F sinks and 25.5 for
                    // the A sink, applied after any mirroring; e.g. a position of 700 becomes 675
                    // for an F sink.
                    if (result.EdgeProfile == EdgeProfiles.Heightened)
                    {
                        if (result.SelectedSink.Type == SinkType.FSevenL || result.SelectedSink.Type == SinkType.FSevenR)
                        {
                            result.SelectedSink.Left -= 25.0;
                        } 
                        else if (result.EdgeProfile == EdgeProfiles.Heightened && result.SelectedSink.Type == SinkType.ASeven)
                        {
                            result.SelectedSink.Left -= 25.50;
                        }

                    }
                }

                if (string.IsNullOrEmpty(parseStr))
                {
                    return null;
                }

                // A letter gives a fixed width, from U 400 to E 635. Otherwise four digits are
                // read, and non-numeric digits give 0, which rejects the code.
                result.Width = ParseWidth(ref parseStr);
                // Only a null remainder rejects here, so a code may end right after the width; the
                // front offset, holes, surface, valve and stove then keep their defaults.
                if (parseStr == null || result.Width == 0)
                {
                    return null;
                }

                // From here each field is read only while text remains, and a helper that nulls
                // the string on an unknown character ends the chain without rejecting the code.
                if (!string.IsNullOrEmpty(parseStr))
                {
                    if (result.SelectedSink.Type != SinkType.Steeltop)
                    {
                        // Centres the sink front to back with integer division: a 600 wide table
                        // and a 400 wide sink give 100.
                        result.SelectedSink.Front = (result.Width - AldavexInfo.SinkDimensions[(int)result.SelectedSink.Type, 1]) / 2;
                    }

                    if (!string.IsNullOrEmpty(parseStr))
                    {
                        result.MixerHole = ParseHole(ref parseStr);

                        if (!string.IsNullOrEmpty(parseStr))
                        {
                            result.ExtraHole = ParseHole(ref parseStr);

                            if (!string.IsNullOrEmpty(parseStr))
                            {
                                result.IsSurfaceSmooth = ParseSurface(ref parseStr);
                                
                                if (!string.IsNullOrEmpty(parseStr))
                                {
                                    result.HasSteelCableBottomValve = ParseSteelCableBottomValve(ref parseStr);

                                    if (!string.IsNullOrEmpty(parseStr))
                                    {
                                        // Starts the stove block; a null result means no stove or
                                        // an unknown block marker.
                                        result.SelectedStoveSlot = ParseStove(ref parseStr);
                                        if (result.SelectedStoveSlot != null)
                                        {
                                            // The stove's left distance is mirrored like the
                                            // sink's for right-handed tables.
                                            ReCalcStoveSlotLeftDistance(ref result.SelectedStoveSlot.Left, result.IsLeftHanded,
                                                result.Length, result.SelectedStoveSlot.Length);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                // The tail drops one character only if it is a digit, then takes two characters as
                // the surface print; the '0' stove branch keeps exactly the last three characters
                // so that this tail still finds them.
                if (!string.IsNullOrEmpty(parseStr))
                {
                    ParseXDigitLength(ref parseStr, 1);
                    result.SurfacePrint = ParseGraphics(ref parseStr);
                }
            }
            catch (Exception)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Left-handed: the distance is already the left position. Right-handed: it counts from the
        /// right end, so left = length − sink length − distance; e.g. 1200 − 400 − 100 = 700 for a
        /// sink 400 long.
        /// </summary>
        private static double CalculateSinkLeftEdgePosition(int distance, bool isLeftHanded, int length, SinkType sinkType)
        {
            if (isLeftHanded)
            {
                return distance;
            }

            var sinkLength = AldavexInfo.SinkDimensions[(int) sinkType, 0];
            return length - sinkLength - distance;
        }

        /// <summary>
        /// Fewer than two characters make Substring throw, which gives null and leaves the string
        /// as it was.
        /// </summary>
        private static string ParseGraphics(ref string parseStr)
        {
            string result = null;
            try
            {
                result = parseStr.Substring(0, 2);
                parseStr = parseStr.Substring(2);
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// An unknown character nulls the string and returns true; ParseProductCode rejects the
        /// code on the null, so that true is never used.
        /// </summary>
        private static bool ParseHandedness(ref string parseStr)
        {
            bool result = false;
            if (parseStr[0] == 'V')
            {
                result = true;
            }
            else if (parseStr[0] == 'O')
            {
                result = false;
            }
            else
            {
                parseStr = null;
                return true;
            }
            parseStr = parseStr.Substring(1);
            return result;
        }

        /// <summary>
        /// '0' none, M middle, R right, L left, H both; any other character returns NoHole and
        /// nulls the string, ending the optional fields.
        /// </summary>
        private static HolePosition ParseHole(ref string parseStr)
        {
            HolePosition result = HolePosition.NoHole;
            switch (parseStr[0])
            {
                case '0':
                    result = HolePosition.NoHole;
                    break;
                case 'M':
                    result = HolePosition.Middle;
                    break;
                case 'R':
                    result = HolePosition.Right;
                    break;
                case 'L':
                    result = HolePosition.Left;
                    break;
                case 'H':
                    result = HolePosition.Both;
                    break;
                default:
                    parseStr = null;
                    return result;
            }
            parseStr = parseStr.Substring(1);
            return result;
        }

        /// <summary>
        /// Writes both results through the ref parameters and consumes the character only when it
        /// is known; false leaves the string untouched.
        /// </summary>
        private static bool ParseSeitsikkoTableTopProperties(ref string parseStr, ref EdgeProfiles edgeProfile, ref bool isAgainstWall)
        {
            switch (parseStr[0])
            {
                case 'S':
                    edgeProfile = EdgeProfiles.Straight;
                    isAgainstWall = true;
                    break;
                case '-':
                    edgeProfile = EdgeProfiles.Heightened;
                    isAgainstWall = true;
                    break;
                case 'A':
                    edgeProfile = EdgeProfiles.Straight;
                    isAgainstWall = false;
                    break;
                case 'B':
                    edgeProfile = EdgeProfiles.Heightened;
                    isAgainstWall = false;
                    break;
                default:
                    return false;
            }
            parseStr = parseStr.Substring(1);
            return true;
        }

        /// <summary>
        /// Handed sinks come back as their left-hand types and ParseProductCode swaps them for
        /// right-handed tables; a null or empty string is nulled and reported as Steeltop.
        /// </summary>
        private static SinkType ParseSeitsikkoType(ref string parseStr)
        {
            if (string.IsNullOrEmpty(parseStr))
            {
                parseStr = null;
                return SinkType.Steeltop;
            }

            SinkType type;
            switch (parseStr[0])
            {
                case 'A':
                    type = SinkType.ASeven;
                    break;
                case 'F':
                    type = SinkType.FSevenL;
                    break;
                case 'C':
                    type = SinkType.CSevenL;
                    break;
                case 'E':
                    type = SinkType.ESevenL;
                    break;
                case 'K':
                    type = SinkType.KSeven;
                    break;
                case 'L':
                    type = SinkType.LSeven;
                    break;
                case 'M':
                    type = SinkType.MSeven;
                    break;
                case 'N':
                    type = SinkType.NSeven;
                    break;
                default:
                    type = SinkType.Steeltop;
                    break;
            }
            parseStr = parseStr.Substring(1);
            return type;
        }

        /// <summary>
        /// V means a cable valve; 0, 2, 5, E, T, H and X mean none; any other character nulls the
        /// string.
        /// </summary>
        private static bool ParseSteelCableBottomValve(ref string parseStr)
        {
            var result = false;
            if (parseStr[0] == '0' || parseStr[0] == '2' || parseStr[0] == '5'
                || parseStr[0] == 'E' || parseStr[0] == 'T' || parseStr[0] == 'H' || parseStr[0] == 'X')
            {
                parseStr = parseStr.Substring(1);
                result = false;
            }
            else if (parseStr[0] == 'V')
            {
                parseStr = parseStr.Substring(1);
                result = true;
            }
            else
            {
                parseStr = null;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// '1' reads length (4 digits), width (3), one skipped digit, left (4) and front (2), each
        /// only while text remains; '0' means no stove and keeps only the last three characters for
        /// the trailing print field; any other marker nulls the string.
        /// </summary>
        private static StoveSlot ParseStove(ref string parseStr)
        {
            StoveSlot result = null;
            if (parseStr[0] == '0')
            {
                if (parseStr.Length >= 3)
                {
                    parseStr = parseStr.Substring(parseStr.Length - 3);
                }
                else
                {
                    parseStr = "";
                }

                return result;
            }
            if (parseStr[0] == '1')
            {
                parseStr = parseStr.Substring(1);
                result = new StoveSlot();
                result.Length = ParseXDigitLength(ref parseStr, 4);
                if (!string.IsNullOrEmpty(parseStr))
                {
                    result.Width = ParseXDigitLength(ref parseStr, 3);
                    if (!string.IsNullOrEmpty(parseStr))
                    {
                        ParseXDigitLength(ref parseStr, 1);
                        if (!string.IsNullOrEmpty(parseStr))
                        {
                            result.Left = ParseXDigitLength(ref parseStr, 4);
                            if (!string.IsNullOrEmpty(parseStr))
                            {
                                result.Front = ParseXDigitLength(ref parseStr, 2);
                            }
                        }
                    }
                }
            }
            else
            {
                parseStr = null;
            }
            return result;
        }

        /// <summary>
        /// '0' means smooth and K not smooth; any other character nulls the string and returns
        /// true.
        /// </summary>
        private static bool ParseSurface(ref string parseStr)
        {
            bool result = false;
            if (parseStr[0] == '0')
            {
                parseStr = parseStr.Substring(1);
                result = true;
            }
            else if (parseStr[0] == 'K')
            {
                parseStr = parseStr.Substring(1);
                result = false;
            }
            else
            {
                parseStr = null;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// The marker is consumed only when it is known, so a 0 result leaves the string as it was.
        /// </summary>
        private static int ParseTableHeight(ref string parseStr)
        {
            int result;
            if (parseStr[0] == '-')
            {
                result = 30;
            }
            else if (parseStr[0] == 'L')
            {
                result = 15;
            }
            else if (parseStr[0] == 'E')
            {
                result = 20;
            }
            else if (parseStr[0] == 'T')
            {
                result = 40;
            }
            else if (parseStr[0] == 'K')
            {
                result = 50;
            }
            else
            {
                return 0;
            }
            parseStr = parseStr.Substring(1);
            return result;
        }

        /// <summary>
        /// A letter is consumed on its own; any other character is taken as the first of four
        /// digits read by ParseXDigitLength.
        /// </summary>
        private static int ParseWidth(ref string parseStr)
        {
            int result;
            switch (parseStr[0])
            {
                case 'U':
                    result = 400;
                    break;
                case 'S':
                    result = 450;
                    break;
                case 'V':
                    result = 500;
                    break;
                case 'K':
                    result = 550;
                    break;
                case 'F':
                    result = 590;
                    break;
                case 'N':
                    result = 600;
                    break;
                case 'R':
                    result = 610;
                    break;
                case 'P':
                    result = 620;
                    break;
                case 'E':
                    result = 635;
                    break;
                default:
                    return ParseXDigitLength(ref parseStr, 4);
            }
            parseStr = parseStr.Substring(1);
            return result;
        }

        /// <summary>
        /// The string is cut only after a successful parse; non-numeric text, too few characters or
        /// a null string return 0 and leave it as it was. int.Parse also accepts a leading sign or
        /// surrounding spaces within the slice.
        /// </summary>
        private static int ParseXDigitLength(ref string parseStr, int length)
        {
            int result;
            try
            {
                result = int.Parse(parseStr.Substring(0, length));
                parseStr = parseStr.Substring(length);
            }
            catch (Exception)
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Right-handed only: left = length − stove length − left; e.g. a 2000 table, a 600 stove
        /// and 300 from the code give 1100.
        /// </summary>
        private static void ReCalcStoveSlotLeftDistance(ref int left, bool isLeftHanded, int length, int stoveLength)
        {
            if (!isLeftHanded)
            {
                left = length - stoveLength - left;
            }
        }
    }
}
