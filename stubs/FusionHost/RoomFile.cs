// A stand-in for the Fusion room file: the stand-in keeps rooms in a small XML file of its own.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FusionHost
{
    public static class RoomFile
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private static string D(double value) { return value.ToString("R", Inv); }
        private static double D(XAttribute a) { return a == null ? 0 : double.Parse(a.Value, Inv); }
        private static int I(XAttribute a) { return a == null ? 0 : int.Parse(a.Value, Inv); }
        private static string S(XAttribute a) { return a == null ? "" : a.Value; }

        public static void Write(HostRoom room)
        {
            var root = new XElement("Room",
                new XAttribute("title", room.Title ?? ""),
                new XAttribute("customer", room.CustomerName ?? ""),
                new XAttribute("vat", room.VATProfileName ?? ""),
                new XAttribute("next", room.NextRef),
                new XAttribute("cursor", string.Join(";", new[] { room.CursorX, room.CursorY, room.CursorZ, room.CursorOrientation }.Select(D))));
            foreach (var line in room.CustomerAddress)
                root.Add(new XElement("Address", new XAttribute("line", line.Key), new XAttribute("text", line.Value ?? "")));
            foreach (var text in room.GeneralTexts)
                root.Add(new XElement("Text", new XAttribute("title", text.Key), new XAttribute("value", text.Value ?? "")));
            foreach (var dimension in room.PreferenceDimensions)
                root.Add(new XElement("PrefDimension", new XAttribute("name", dimension)));
            foreach (var view in room.NamedViews)
                root.Add(new XElement("View", new XAttribute("name", view.Name ?? ""), new XAttribute("type", view.ViewType),
                    view.Dimensions.Select(x => new XElement("Dimension", new XAttribute("name", x)))));
            foreach (var catRef in room.CatRefs)
            {
                var c = new XElement("Catalogue", new XAttribute("local", catRef.LocalId), new XAttribute("id", catRef.Catalogue.UniqueId), new XAttribute("file", catRef.Catalogue.FileName));
                foreach (var block in catRef.Blocks)
                    c.Add(BlockElement(block));
                root.Add(c);
            }
            foreach (var obj in room.Objects)
            {
                var o = new XElement("Object",
                    new XAttribute("ref", obj.Ref), new XAttribute("cat", obj.CatRef.LocalId), new XAttribute("unit", obj.Unit == null ? 0 : obj.Unit.Id),
                    new XAttribute("name", obj.UnitName), new XAttribute("code", obj.OrderCode), new XAttribute("desc", obj.Description),
                    new XAttribute("annotation", obj.Annotation), new XAttribute("qty", obj.Quantity), new XAttribute("class", obj.ObjectClass), new XAttribute("drawing", obj.DrawingGroup + ";" + obj.DrawingNumber),
                    new XAttribute("pos", string.Join(";", new[] { obj.X, obj.Y, obj.Z, obj.OrientationX, obj.OrientationY, obj.OrientationZ }.Select(D))),
                    new XAttribute("size", string.Join(";", new[] { obj.Width, obj.Length, obj.Height }.Select(D))),
                    new XAttribute("prices", string.Join(";", new[] { obj.VAT, obj.BasicPrice, obj.RetailPrice, obj.TradePrice, obj.SurchargePrice }.Select(D))),
                    new XAttribute("vatcat", obj.VATCategory), new XAttribute("visible", obj.Visible),
                    new XAttribute("parent", obj.Parent == null ? 0 : obj.Parent.Ref),
                    new XAttribute("block", obj.CatRef.Blocks.IndexOf(obj.Block)));
                foreach (var p in obj.ParameterReplacements)
                    o.Add(new XElement("Param", new XAttribute("id", p.Key), new XAttribute("value", D(p.Value))));
                root.Add(o);
            }
            new XDocument(root).Save(room.FileName);
        }

        private static XElement BlockElement(HostDLTBlock block)
        {
            var b = new XElement("Block", new XAttribute("name", block.Name ?? ""), new XAttribute("series", block.SeriesId));
            foreach (var e in block.Entries)
                b.Add(new XElement("Entry", new XAttribute("type", e.Key), new XAttribute("id", e.Value)));
            foreach (var m in block.Materials)
                b.Add(new XElement("Material", new XAttribute("link", m.Key), new XAttribute("colour", m.Value)));
            return b;
        }

        public static HostRoom Read(HostPPSystem system, string fileName)
        {
            var root = XDocument.Load(fileName).Root;
            var room = new HostRoom { System = system, FileName = fileName, Title = S(root.Attribute("title")), CustomerName = S(root.Attribute("customer")), VATProfileName = S(root.Attribute("vat")), NextRef = I(root.Attribute("next")) };
            var cursor = S(root.Attribute("cursor")).Split(';').Select(x => double.Parse(x, Inv)).ToArray();
            room.CursorX = cursor[0]; room.CursorY = cursor[1]; room.CursorZ = cursor[2]; room.CursorOrientation = cursor[3];
            foreach (var a in root.Elements("Address"))
                room.CustomerAddress[I(a.Attribute("line"))] = S(a.Attribute("text"));
            foreach (var t in root.Elements("Text"))
                room.GeneralTexts.Add(new System.Collections.Generic.KeyValuePair<string, string>(S(t.Attribute("title")), S(t.Attribute("value"))));
            foreach (var d in root.Elements("PrefDimension"))
                room.PreferenceDimensions.Add(S(d.Attribute("name")));
            foreach (var v in root.Elements("View"))
            {
                var view = new HostNamedView { Name = S(v.Attribute("name")), ViewType = I(v.Attribute("type")) };
                view.Dimensions.AddRange(v.Elements("Dimension").Select(x => S(x.Attribute("name"))));
                room.NamedViews.Add(view);
            }
            foreach (var c in root.Elements("Catalogue"))
            {
                var catalogue = system.OpenLibraryCatalogue(I(c.Attribute("id"))) ?? system.OpenCatalogueFile(S(c.Attribute("file")));
                if (catalogue == null)
                    throw new InvalidDataException("Catalogue " + S(c.Attribute("id")) + " of room " + fileName + " is not in the library");
                var catRef = new HostCatRef { Room = room, LocalId = I(c.Attribute("local")), Catalogue = catalogue };
                foreach (var b in c.Elements("Block"))
                {
                    var block = new HostDLTBlock { Catalogue = catalogue, Name = S(b.Attribute("name")), SeriesId = I(b.Attribute("series")) };
                    foreach (var e in b.Elements("Entry"))
                        block.SetEntry(I(e.Attribute("type")), I(e.Attribute("id")));
                    foreach (var m in b.Elements("Material"))
                        block.Materials[I(m.Attribute("link"))] = I(m.Attribute("colour"));
                    catRef.Blocks.Add(block);
                }
                room.CatRefs.Add(catRef);
            }
            foreach (var o in root.Elements("Object"))
            {
                var catRef = room.FindCatRef(I(o.Attribute("cat")));
                int unitId = I(o.Attribute("unit"));
                var obj = new HostRoomObj
                {
                    Room = room, Ref = I(o.Attribute("ref")), CatRef = catRef, Unit = catRef.Catalogue.Units.FirstOrDefault(u => u.Id == unitId),
                    UnitName = S(o.Attribute("name")), OrderCode = S(o.Attribute("code")), Description = S(o.Attribute("desc")),
                    Annotation = S(o.Attribute("annotation")), Quantity = I(o.Attribute("qty")), ObjectClass = I(o.Attribute("class")),
                    VATCategory = I(o.Attribute("vatcat")), Visible = bool.Parse(S(o.Attribute("visible")))
                };
                var drawing = S(o.Attribute("drawing")).Split(';');
                obj.DrawingGroup = int.Parse(drawing[0], Inv);
                obj.DrawingNumber = int.Parse(drawing[1], Inv);
                var pos = S(o.Attribute("pos")).Split(';').Select(x => double.Parse(x, Inv)).ToArray();
                obj.X = pos[0]; obj.Y = pos[1]; obj.Z = pos[2]; obj.OrientationX = pos[3]; obj.OrientationY = pos[4]; obj.OrientationZ = pos[5];
                var size = S(o.Attribute("size")).Split(';').Select(x => double.Parse(x, Inv)).ToArray();
                obj.Width = size[0]; obj.Length = size[1]; obj.Height = size[2];
                var prices = S(o.Attribute("prices")).Split(';').Select(x => double.Parse(x, Inv)).ToArray();
                obj.VAT = prices[0]; obj.BasicPrice = prices[1]; obj.RetailPrice = prices[2]; obj.TradePrice = prices[3]; obj.SurchargePrice = prices[4];
                if (obj.Unit != null)
                {
                    obj.PrimaryType = obj.Unit.PrimaryType;
                    obj.SecondaryType = obj.Unit.SecondaryType;
                }
                int block = I(o.Attribute("block"));
                obj.Block = block >= 0 && block < catRef.Blocks.Count ? catRef.Blocks[block] : catRef.Blocks.FirstOrDefault();
                obj.SeriesId = obj.Block == null ? 0 : obj.Block.SeriesId;
                foreach (var p in o.Elements("Param"))
                    obj.ParameterReplacements[I(p.Attribute("id"))] = D(p.Attribute("value"));
                room.Objects.Add(obj);
            }
            foreach (var o in root.Elements("Object"))
            {
                int parent = I(o.Attribute("parent"));
                if (parent != 0)
                {
                    var obj = room.FindObject(I(o.Attribute("ref")));
                    obj.Parent = room.FindObject(parent);
                    obj.Parent.SubItems.Add(obj);
                }
            }
            room.Saved = true;
            return room;
        }
    }
}
