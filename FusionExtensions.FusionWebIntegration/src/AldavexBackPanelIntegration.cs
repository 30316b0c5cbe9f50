/*
 * Shows the Aldavex back panel dialog from a Fusion script entry point, and decodes back panel
 * product codes into their measurements. ScriptMain builds the form for the room and shows it
 * modally. The form calls GetAldavexInfoText to test whether a code parses. ParseProductCode reads
 * a code from left to right, passing the remaining text by ref through helper parsers that each
 * strip what they consume: a two-letter type, a surface letter, an X, four length digits, an X,
 * four height digits and two surface print digits.
 */
using Fusion.Scripting;
using System;
using System.Text;
using System.Windows.Forms;


//!#r "System.Windows.Forms.dll"


namespace FusionExtensions.FusionWebIntegration
{

    public static class AldavexBackPanelIntegration
    {

        [Main]
        [EntryName("AldavexBackPanelIntegration")]
        [EntryName("en-GB", "AldavexBackPanelIntegration")]
        public static bool ScriptMain(Room room)
        {
            try
            {
                global::FusionExtensions.AldavexBackPanelIntegration.AldavexBackPanel aldavexBackPanel = new global::FusionExtensions.AldavexBackPanelIntegration.AldavexBackPanel(room);
                // The form's constructor calls Close() when no Aldavex catalogue is found. The
                // form has no window yet at that point, so it ends up disposed, and this check
                // skips ShowDialog in that case.
                if (!aldavexBackPanel.IsDisposed)
                {
                    aldavexBackPanel.Name = "AldavexBackPanelIntegration";
                    aldavexBackPanel.CurRoom = room;
                    // Blocks until the form closes, which happens after the page has sent a code
                    // to UtilizeCodeAndPrice.
                    aldavexBackPanel.ShowDialog();
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                // The user sees the message first, and then the exception is rethrown to the
                // script host instead of returning true.
                throw;
            }
            
            return true;
        }
    }

    public static class AldavexBackPanelParser
    {
        /// <summary>
        /// Returns one labelled line per parsed field, or a single error line when parsing fails.
        /// The form's calls ignore the returned text and only test aldavexInfo for null.
        /// </summary>
        public static string GetAldavexInfoText(string productCode, out AldavexBackPanelInfo aldavexInfo)
        {
            StringBuilder builder = new StringBuilder();
            aldavexInfo = ParseProductCode(productCode);
            if (aldavexInfo == null)
            {
                builder.AppendLine("Virhe tuotekoodin parsinnassa. Tarkista tuotekoodi.");
                return builder.ToString();
            }
            else
            {
                builder.AppendLine("Tyyppi:               " + aldavexInfo.Type.ToString());
                builder.AppendLine("Taustalevyn pituus:   " + aldavexInfo.Length.ToString());
                builder.AppendLine("Taustalevyn korkeus:  " + aldavexInfo.Height.ToString());
                builder.AppendLine("Taustalevyn paksuus:  " + aldavexInfo.Thickness.ToString());
                builder.AppendLine("Pintakuvio sileä:     " + aldavexInfo.IsSurfaceSmoothOrPrint.ToString());
                builder.AppendLine("Pintakuviointi ID:    " + aldavexInfo.SurfacePrint.ToString());
            }
            return builder.ToString();
        }

        /// <summary>
        /// Worked example: "PASX1200X060005" gives type Panel, thickness 8.0, a smooth surface,
        /// length 1200, height 600 and surface print 5. It returns null for a null or empty input,
        /// for an unknown type prefix, or for a code that holds nothing after the type.
        /// </summary>
        public static AldavexBackPanelInfo ParseProductCode(string input)
        {
            string parseStr = input;
            if (string.IsNullOrEmpty(parseStr))
            {
                return null;
            }
            AldavexBackPanelInfo parsedInfo = new AldavexBackPanelInfo();
            try
            {
                BackPanelType paramType = BackPanelType.US;
                if (!GetBackPanelType(ref parseStr, ref paramType))
                {
                    return null;
                }
                parsedInfo.Type = paramType;
                // This guard makes sure ParseSurface has a first character to index.
                if (string.IsNullOrEmpty(parseStr))
                {
                    return null;
                }
                if (paramType == BackPanelType.US)
                {
                    parsedInfo.Thickness = 0.7f;
                }
                else if (paramType == BackPanelType.Panel)
                {
                    parsedInfo.Thickness = 8.0f;
                }

                // From here on, malformed input no longer produces null: the later fields simply
                // stay 0.
                parsedInfo.IsSurfaceSmoothOrPrint = ParseSurface(ref parseStr);
                // The result is ignored. If the X is missing, parseStr becomes null, and each
                // following ParseXDigitLength call returns 0.
                ParseX(ref parseStr);
                parsedInfo.Length = ParseXDigitLength(ref parseStr, 4);
                ParseX(ref parseStr);
                parsedInfo.Height = ParseXDigitLength(ref parseStr, 4);
                parsedInfo.SurfacePrint = ParseXDigitLength(ref parseStr, 2);
            }
            catch (Exception)
            {
                return null;
            }
            return parsedInfo;
        }

        private static bool GetBackPanelType(ref string parseStr, ref BackPanelType backPanelType)
        {
            // A code shorter than two characters can't hold a type prefix.
            if(parseStr.Length < 2)
            {
                return false;
            }

            switch (parseStr.Substring(0, 2))
            {
                case "US":
                    backPanelType = BackPanelType.US;
                    break;
                case "PA":
                    backPanelType = BackPanelType.Panel;
                    break;
                default:
                    return false;
            }

            parseStr = parseStr.Substring(2);
            return true;
        }

        /// <summary>
        /// Any letter other than S or K sets parseStr to null and still returns true, so Length,
        /// Height and SurfacePrint all come out as 0.
        /// </summary>
        private static bool ParseSurface(ref string parseStr)
        {
            if (parseStr[0] == 'S') // S == Smooth surface
            {
                parseStr = parseStr.Substring(1);
                return true;
            }
            else if (parseStr[0] == 'K')
            {
                parseStr = parseStr.Substring(1);
                return false;
            }
            else
            {
                parseStr = null;
                return true;
            }
        }

        private static bool ParseX(ref string parseStr)
        {
            if(string.IsNullOrEmpty(parseStr))
            {
                return false;
            }

            if (parseStr[0] == 'X')
            {
                parseStr = parseStr.Substring(1);
                return true;
            }
            else
            {
                parseStr = null;
                return false;
            }
        }

        /// <summary>
        /// Reads exactly length characters as an integer and consumes them. If the text is too
        /// short, null, or not a number, the call returns 0 and parseStr stays unchanged. For
        /// example, "0600X" with length 4 gives 600 and leaves "X".
        /// </summary>
        private static int ParseXDigitLength(ref string parseStr, int length)
        {
            int parsedValue;
            try
            {
                parsedValue = int.Parse(parseStr.Substring(0, length));
                parseStr = parseStr.Substring(length);
            }
            catch (Exception)
            {
                parsedValue = 0;
            }
            return parsedValue;
        }
    }

    public class AldavexBackPanelInfo
    {
        public int Height;
        public bool IsSurfaceSmoothOrPrint;
        public int Length;
        public int SurfacePrint;
        public double Thickness;
        public BackPanelType Type;
    }
}
