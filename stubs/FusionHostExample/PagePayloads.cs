// A stand-in for what the designers' web pages send back to Fusion for the example room: the
// arguments of each designer's Utilize* callback.
using System.Collections.Generic;

namespace FusionHostExample
{
    public static class PagePayloads
    {
        /// <summary>A Ledcut plan: two 1.5 m strips of 3000 K with a connector each, and one 0.8 m strip of 4000 K.</summary>
        public const string LedcutJson =
            "{\"moduulit\":[" +
            "{\"rivi\":\"1\",\"tuote\":\"12505\",\"ColorTemperature\":\"3000\",\"pituus\":\"Pituus: 1.5 m\",\"johdin\":\"Johtimen paikka: V 0.2 m\",\"kpl\":\"2\",\"nimi1\":\"LED-nauha 3K\",\"nimi2\":\"1500 mm\",\"muutuote\":\"LC-KYTKIN\",\"muunimi1\":\"Kytkin\",\"muunimi2\":\"musta\",\"ahinta\":\"40\"}," +
            "{\"rivi\":\"2\",\"tuote\":\"12505\",\"ColorTemperature\":\"4000\",\"pituus\":\"Pituus: 0.8 m\",\"johdin\":\"Johtimen paikka: O 0.1 m\",\"kpl\":\"1\",\"nimi1\":\"LED-nauha 4K\",\"nimi2\":\"800 mm\",\"ahinta\":\"30\"}" +
            "],\"summa\":\"150\"}";

        private static readonly Dictionary<string, object[]> sPayloads = new Dictionary<string, object[]>
        {
            { "LedcutIntegration", new object[] { "LC-2026-0042", 150.0, LedcutJson } },
            // Seven worktop: A sink, 2400 long, 30 thick, left-handed, heightened edge against the
            // wall, sink 300 from the left end, 600 wide, mixer hole in the middle; plus a water trap.
            { "AldavexDesignerIntegration", new object[] { "A2400-V-0300NM0000", "1024.10", "PLAN2026", "VESILUKKO" } },
            // A smooth back panel 1200 by 600, print 5.
            { "AldavexBackPanelIntegration", new object[] { "PASX1200X060005", "19.99", "", "" } },
        };

        /// <summary>What the page sends when the user cancels in it, for pages that have a cancel.</summary>
        private static readonly Dictionary<string, object[]> sCancels = new Dictionary<string, object[]>
        {
            { "LedcutIntegration", new object[] { null, 0.0, null } },
        };

        /// <summary>The payload for a plug-in's page; null when it has none or the user closes the page.</summary>
        public static object[] For(string entryName, bool cancel)
        {
            object[] payload;
            if (cancel)
                return sCancels.TryGetValue(entryName, out payload) ? payload : null;
            return sPayloads.TryGetValue(entryName, out payload) ? payload : null;
        }
    }
}
