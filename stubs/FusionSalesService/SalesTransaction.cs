// Stand-in for the Fusion sales service: one transaction as the service holds it, read from the
// transactionCom element of a call, and the state it has reached.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace FusionSalesService
{
    public sealed class SalesTransaction
    {
        /// <summary>The namespace of the service's data contracts.</summary>
        public static readonly XNamespace Data = "http://schemas.datacontract.org/2004/07/FusionSalesService";

        public Guid Guid { get; set; }
        public long Number { get; set; }
        public string Title { get; set; }
        public string Username { get; set; }
        public string Type { get; set; }
        public List<SalesRoom> Rooms { get; } = new List<SalesRoom>();

        /// <summary>One of the contract's TransactionComState names: Queued, Processing, Processed, CalculationError.</summary>
        public string State { get; set; } = "Queued";
        public string StateText { get; set; }
        public DateTime Submitted { get; set; }

        /// <summary>
        /// Every unit of every room, sub units included.
        /// </summary>
        public IEnumerable<SalesUnit> AllUnits => Rooms.SelectMany(x => x.Units).SelectMany(x => x.WithSubUnits());

        public static SalesTransaction Read(XElement transactionCom)
        {
            var transaction = new SalesTransaction
            {
                Guid = Guid.TryParse((string)transactionCom.Element(Data + "Guid"), out var guid) ? guid : Guid.Empty,
                Number = long.TryParse((string)transactionCom.Element(Data + "Number"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : 0,
                Title = (string)transactionCom.Element(Data + "Title"),
                Username = (string)transactionCom.Element(Data + "Username"),
                Type = (string)transactionCom.Element(Data + "Type"),
            };
            foreach (XElement room in Items(transactionCom, "Rooms"))
            {
                transaction.Rooms.Add(new SalesRoom
                {
                    Name = (string)room.Element(Data + "Name"),
                    Quantity = ReadInt(room, "Quantity"),
                    CustomerPrice = ReadDouble(room, "CustomerPrice"),
                    Units = Items(room, "Units").Select(SalesUnit.Read).ToList(),
                });
            }
            return transaction;
        }

        internal static IEnumerable<XElement> Items(XElement parent, string name)
        {
            return parent.Element(Data + name)?.Elements() ?? Enumerable.Empty<XElement>();
        }

        internal static int ReadInt(XElement parent, string name)
        {
            return int.TryParse((string)parent.Element(Data + name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        internal static double ReadDouble(XElement parent, string name)
        {
            return double.TryParse((string)parent.Element(Data + name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }
    }

    public sealed class SalesRoom
    {
        public string Name { get; set; }
        public int Quantity { get; set; }
        public double CustomerPrice { get; set; }
        public List<SalesUnit> Units { get; set; } = new List<SalesUnit>();
    }

    public sealed class SalesUnit
    {
        public string Name { get; set; }
        public int Amount { get; set; }
        public int CatalogueId { get; set; }
        public string CatalogueVersion { get; set; }
        public double CustomerPrice { get; set; }
        public List<SalesUnit> SubUnits { get; set; } = new List<SalesUnit>();

        public IEnumerable<SalesUnit> WithSubUnits()
        {
            return new[] { this }.Concat(SubUnits.SelectMany(x => x.WithSubUnits()));
        }

        public static SalesUnit Read(XElement unit)
        {
            return new SalesUnit
            {
                Name = (string)unit.Element(SalesTransaction.Data + "Name") ?? (string)unit.Element(SalesTransaction.Data + "Code"),
                Amount = SalesTransaction.ReadInt(unit, "Amount"),
                CatalogueId = SalesTransaction.ReadInt(unit, "CatalogueId"),
                CatalogueVersion = (string)unit.Element(SalesTransaction.Data + "CatalogueVersion"),
                CustomerPrice = SalesTransaction.ReadDouble(unit, "CustomerPrice"),
                SubUnits = SalesTransaction.Items(unit, "SubUnits").Select(Read).ToList(),
            };
        }
    }
}
