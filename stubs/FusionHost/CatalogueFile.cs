// A stand-in for the Fusion catalogue file format: the stand-in's own plain text format, one
// record a line, "kind|key=value|key=value". Catalogues/README.txt describes the records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace FusionHost
{
    public static class CatalogueFile
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static HostCatalogue Read(string fileName)
        {
            var catalogue = new HostCatalogue { FileName = fileName };
            int lineNumber = 0;
            foreach (var rawLine in File.ReadAllLines(fileName))
            {
                lineNumber++;
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                var parts = line.Split('|');
                var f = new Dictionary<string, string>();
                for (int i = 1; i < parts.Length; i++)
                {
                    int eq = parts[i].IndexOf('=');
                    if (eq < 0)
                        throw new FormatException(fileName + "(" + lineNumber + "): field without '=': " + parts[i]);
                    f[parts[i].Substring(0, eq).Trim()] = parts[i].Substring(eq + 1).Trim();
                }
                Func<string, string> s = k => f.ContainsKey(k) ? f[k] : "";
                Func<string, int> n = k => f.ContainsKey(k) && f[k].Length > 0 ? int.Parse(f[k], Inv) : 0;
                Func<string, double> d = k => f.ContainsKey(k) && f[k].Length > 0 ? double.Parse(f[k], Inv) : 0;
                Func<string, double[]> v3 = k => f.ContainsKey(k) && f[k].Length > 0 ? f[k].Split(',').Select(x => double.Parse(x, Inv)).ToArray() : new double[3];
                switch (parts[0].Trim())
                {
                    case "catalogue":
                        catalogue.UniqueId = n("id");
                        catalogue.LongName = s("name");
                        catalogue.Version = s("version");
                        catalogue.Type = n("type");
                        catalogue.ParentId = n("parent");
                        catalogue.BaseCatalogueFileId = n("base");
                        break;
                    case "primary":
                        catalogue.PrimaryTypes.Add(new HostTypeDef { Id = n("id"), Description = s("desc") });
                        break;
                    case "secondary":
                        catalogue.FindPrimary(n("primary")).Secondary.Add(new HostTypeDef { Id = n("id"), Description = s("desc") });
                        break;
                    case "dlttype":
                    {
                        var type = new HostDLTType { Id = n("id"), Description = s("desc"), SortSequence = n("sort") };
                        if (s("splits").Length > 0)
                            type.PriceSplits.AddRange(s("splits").Split(','));
                        catalogue.DLTTypes.Add(type);
                        break;
                    }
                    case "dltentry":
                    {
                        var type = catalogue.FindType(n("type"));
                        var entry = new HostDLTEntry { Type = type, Id = n("id"), Name = s("name") };
                        if (s("to").Length > 0)
                            entry.AvailableTo = DateTime.ParseExact(s("to"), "yyyy-MM-dd", Inv);
                        if (s("depend").Length > 0)
                            entry.DependTypes.AddRange(s("depend").Split(',').Select(x => int.Parse(x, Inv)));
                        if (s("allow").Length > 0)
                            foreach (var item in s("allow").Split(';'))
                                entry.DependItems.Add(item.Split(',').Select(x => int.Parse(x, Inv)).Concat(new[] { 0, 0, 0 }).Take(3).ToArray());
                        if (s("defaults").Length > 0)
                            foreach (var item in s("defaults").Split(','))
                                entry.Defaults.Add(item.Split(':').Select(x => int.Parse(x, Inv)).ToArray());
                        if (s("colours").Length > 0)
                            foreach (var item in s("colours").Split(';'))
                            {
                                var link = item.Split(':');
                                entry.ColourLists.Add(new KeyValuePair<int, List<int>>(int.Parse(link[0], Inv), link[1].Split(',').Select(x => int.Parse(x, Inv)).ToList()));
                            }
                        type.Entries.Add(entry);
                        break;
                    }
                    case "colour":
                        catalogue.Colours.Add(new HostColour { Ref = n("ref"), Description = s("desc"), MaterialId = n("material") });
                        break;
                    case "linkedcolour":
                        catalogue.LinkedColours.Add(new HostLinkedColour { Id = n("id"), Description = s("desc") });
                        break;
                    case "shader":
                    {
                        var rgb = s("rgb").Split(',').Select(x => int.Parse(x, Inv)).ToArray();
                        catalogue.Shaders.Add(new HostShader { MaterialId = n("material"), Description = s("desc"), R = rgb[0], G = rgb[1], B = rgb[2] });
                        break;
                    }
                    case "drawinggroup":
                    {
                        var group = new HostDrawingGroup { Id = n("id"), Description = s("desc") };
                        if (s("drawings").Length > 0)
                            group.Drawings.AddRange(s("drawings").Split(',').Select(x => int.Parse(x, Inv)));
                        catalogue.DrawingGroups.Add(group);
                        break;
                    }
                    case "height":
                    {
                        var height = new HostHeight { Ref = n("ref"), Name = s("name") };
                        foreach (var item in s("heights").Split(','))
                        {
                            var pair = item.Split(':');
                            height.BySeries[int.Parse(pair[0], Inv)] = double.Parse(pair[1], Inv);
                        }
                        catalogue.Heights.Add(height);
                        break;
                    }
                    case "image":
                        catalogue.Images.Add(new HostImage { Name = s("name"), Width = n("width"), Height = n("height") });
                        break;
                    case "block":
                    {
                        var block = new HostDLTBlock { Catalogue = catalogue, Name = s("name"), SeriesId = n("series") };
                        if (s("entries").Length > 0)
                            foreach (var item in s("entries").Split(','))
                            {
                                var pair = item.Split(':');
                                block.SetEntry(int.Parse(pair[0], Inv), int.Parse(pair[1], Inv));
                            }
                        if (s("materials").Length > 0)
                            foreach (var item in s("materials").Split(','))
                            {
                                var pair = item.Split(':');
                                block.Materials[int.Parse(pair[0], Inv)] = int.Parse(pair[1], Inv);
                            }
                        catalogue.Blocks.Add(block);
                        break;
                    }
                    case "unit":
                    {
                        var size = v3("size");
                        var max = v3("max");
                        var suggested = v3("suggested");
                        var drawing = s("drawing").Length > 0 ? s("drawing").Split(',').Select(x => int.Parse(x, Inv)).ToArray() : new int[2];
                        var unit = new HostUnit
                        {
                            Catalogue = catalogue, Id = n("id"), Name = s("name"), OrderCode = s("code"),
                            PrimaryType = n("primary"), SecondaryType = n("secondary"), DLTPriceType = n("dltprice"), GraphicAddFileName = s("graphic"),
                            Width = size[0], Length = size[1], Height = size[2],
                            MaxWidth = max[0], MaxLength = max[1], MaxHeight = max[2],
                            SuggestedWidth = suggested[0], SuggestedLength = suggested[1], SuggestedHeight = suggested[2],
                            HangDown = s("hang") == "1", DrawingGroup = drawing[0], DrawingNumber = drawing[1],
                            RetailPrice = d("retail"), TradePrice = d("trade"), BasicPrice = d("basic"), VAT = d("vat")
                        };
                        if (s("gen").Length > 0)
                            foreach (var item in s("gen").Split(','))
                                unit.GeneralData.Values.Add(item.Split(':').Select(x => int.Parse(x, Inv)).ToArray());
                        if (s("prices").Length > 0)
                            foreach (var item in s("prices").Split(';'))
                            {
                                // series,tabletype,stage,daterange,tableid,tablename
                                var p = item.Split(',');
                                unit.PriceTables.Add(new HostUnitPriceTable
                                {
                                    SeriesId = int.Parse(p[0], Inv), TableType = int.Parse(p[1], Inv), StageType = int.Parse(p[2], Inv), DateRange = int.Parse(p[3], Inv),
                                    Table = new HostPriceTable { Id = int.Parse(p[4], Inv), Name = p[5] }
                                });
                            }
                        catalogue.Units.Add(unit);
                        break;
                    }
                    default:
                        throw new FormatException(fileName + "(" + lineNumber + "): unknown record " + parts[0]);
                }
            }
            if (catalogue.UniqueId == 0)
                throw new FormatException(fileName + ": no catalogue record");
            return catalogue;
        }

        /// <summary>Writes the catalogue's heading record back, keeping the file's other records.</summary>
        public static void Write(HostCatalogue catalogue, bool utf8)
        {
            var lines = File.ReadAllLines(catalogue.FileName).ToList();
            int index = lines.FindIndex(x => x.TrimStart().StartsWith("catalogue|"));
            string heading = string.Format(Inv, "catalogue|id={0}|name={1}|version={2}|type={3}|parent={4}|base={5}",
                catalogue.UniqueId, catalogue.LongName, catalogue.Version, catalogue.Type, catalogue.ParentId, catalogue.BaseCatalogueFileId);
            if (index >= 0)
                lines[index] = heading;
            else
                lines.Insert(0, heading);
            File.WriteAllLines(catalogue.FileName, lines, utf8 ? new UTF8Encoding(false) : Encoding.GetEncoding("ISO-8859-1"));
        }
    }
}
