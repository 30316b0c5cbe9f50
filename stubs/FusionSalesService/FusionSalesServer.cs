// Stand-in for the Fusion sales service: answers the SOAP 1.2 / WS-Addressing 1.0 calls (WSHttpBinding
// without message security) of the sales-service client on a loopback address. It knows a set of
// catalogues (id and current version), checks each transaction it is given against them, stores an
// accepted one under a new Guid and processes it in the background: Queued, then Processing, then
// Processed (its totals as the state text) or CalculationError (what could not be calculated).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace FusionSalesService
{
    public sealed class FusionSalesServer : IDisposable
    {
        private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace Addressing = "http://www.w3.org/2005/08/addressing";
        private static readonly XNamespace Contract = "http://tempuri.org/";
        private static readonly XNamespace Instance = "http://www.w3.org/2001/XMLSchema-instance";
        private const string ActionPrefix = "http://tempuri.org/IFusionSalesService/";
        private const string FaultAction = "http://www.w3.org/2005/08/addressing/soap/fault";

        // The contract's TransactionComErrors names that this service answers with.
        private const string AllOk = "AllOk";
        private const string TransactionAlreadyExists = "TransactionAlreadyExists";
        private const string InvalidUser = "InvalidUser";
        private const string RoomQuantityNotSupported = "RoomQuantityNotSupported";
        private const string OlderCatalogInUse = "OlderCatalogInUse";
        private const string CatalogueIsNull = "CatalogueIsNull";
        private const string Unknown = "Unknown";

        private readonly HttpListener _listener = new HttpListener();
        private readonly TextWriter _log;
        private readonly Dictionary<int, string> _catalogues;
        private readonly ConcurrentDictionary<Guid, SalesTransaction> _transactions = new ConcurrentDictionary<Guid, SalesTransaction>();
        private readonly BlockingCollection<SalesTransaction> _queue = new BlockingCollection<SalesTransaction>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly object _submitLock = new object();
        private Task _loop;
        private Task _worker;

        /// <summary>
        /// catalogues: the catalogue ids the service knows, each with its current version. A
        /// transaction stays queued for stepTime after it is submitted and is processed for
        /// stepTime. serviceVersion is what GetServiceVersion answers.
        /// </summary>
        public FusionSalesServer(IDictionary<int, string> catalogues, TimeSpan stepTime, string serviceVersion = "4.2.0", TextWriter log = null)
        {
            _catalogues = new Dictionary<int, string>(catalogues);
            StepTime = stepTime;
            ServiceVersion = serviceVersion;
            _log = log;
        }

        public TimeSpan StepTime { get; }

        public string ServiceVersion { get; }

        /// <summary>
        /// The address the client is given, e.g. http://127.0.0.1:8734/FusionSalesService.
        /// </summary>
        public Uri Address { get; private set; }

        /// <summary>
        /// Listens on 127.0.0.1; port 0 takes a free port.
        /// </summary>
        public Uri Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            _listener.Prefixes.Add(string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", port));
            _listener.Start();
            Address = new Uri(string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/FusionSalesService", port));
            _worker = Task.Run(Process);
            _loop = Task.Run(Listen);
            return Address;
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Close();
            try
            {
                Task.WaitAll(new[] { _loop, _worker }.Where(x => x != null).ToArray(), TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            { }
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            string action;
            string messageId = null;
            XElement body;
            try
            {
                XDocument request = Read(context.Request);
                XElement header = request.Root.Element(Soap + "Header");
                messageId = (string)header?.Element(Addressing + "MessageID");
                action = ((string)header?.Element(Addressing + "Action") ?? string.Empty).Trim();
                XElement call = request.Root.Element(Soap + "Body")?.Elements().FirstOrDefault()
                    ?? throw new XmlException("The request has no SOAP body.");
                body = Answer(action, call);
                action += "Response";
            }
            catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is InvalidOperationException)
            {
                status = 500;
                action = FaultAction;
                body = Fault(ex is ActionException ? "a:ActionNotSupported" : null, ex.Message);
            }

            var envelope = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XAttribute(XNamespace.Xmlns + "a", Addressing),
                new XElement(Soap + "Header",
                    new XElement(Addressing + "Action", new XAttribute(Soap + "mustUnderstand", "1"), action),
                    messageId == null ? null : new XElement(Addressing + "RelatesTo", messageId)),
                new XElement(Soap + "Body", body));
            byte[] bytes = new UTF8Encoding(false).GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/soap+xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static XDocument Read(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST")
            {
                throw new ActionException("Only SOAP POST requests are served.");
            }
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                XDocument document = XDocument.Load(reader);
                if (document.Root?.Name != Soap + "Envelope")
                {
                    throw new XmlException("The request is no SOAP 1.2 envelope.");
                }
                return document;
            }
        }

        /// <summary>
        /// The WS-Addressing Action names the operation; the body's first element carries its
        /// arguments.
        /// </summary>
        private XElement Answer(string action, XElement call)
        {
            string operation = call.Name.LocalName;
            if (call.Name.Namespace != Contract || action != ActionPrefix + operation)
            {
                throw new ActionException(string.Format(CultureInfo.InvariantCulture, "The action '{0}' is not supported by this service.", action));
            }

            switch (operation)
            {
                case "GetServiceVersion":
                    Log(operation, ServiceVersion);
                    return Response(operation, new XElement(Contract + "GetServiceVersionResult", ServiceVersion));

                case "ValidateCatalogs":
                    {
                        SalesTransaction transaction = SalesTransaction.Read(Argument(call, "transactionCom"));
                        List<(string Error, string Room)> errors = CheckCatalogues(transaction);
                        Log(operation, errors.Count == 0 ? AllOk : string.Join(", ", errors.Select(x => x.Error + " " + x.Room)));
                        return Response(operation, new XElement(Contract + "ValidateCatalogsResult",
                            new XAttribute(XNamespace.Xmlns + "b", SalesTransaction.Data),
                            new XAttribute(XNamespace.Xmlns + "i", Instance),
                            errors.Select(x => new XElement(SalesTransaction.Data + "DltErrorNotificationCom",
                                new XElement(SalesTransaction.Data + "DltNotification",
                                    new XElement(SalesTransaction.Data + "Notification", x.Room)),
                                new XElement(SalesTransaction.Data + "transactionComError", x.Error)))));
                    }

                case "SubmitTransaction":
                    {
                        SalesTransaction transaction = SalesTransaction.Read(Argument(call, "transactionCom"));
                        (Guid guid, string error) = Submit(transaction);
                        Log(operation, guid + " " + error);
                        return Response(operation,
                            new XElement(Contract + "SubmitTransactionResult", guid),
                            new XElement(Contract + "transactionComErrors", error));
                    }

                case "GetTransactionState":
                    {
                        Guid guid = Guid.Parse((string)Argument(call, "transactionGuid"));
                        string state = Unknown;
                        string text = string.Format(CultureInfo.InvariantCulture, "Transaction {0} is not known to this service.", guid);
                        if (_transactions.TryGetValue(guid, out SalesTransaction transaction))
                        {
                            lock (transaction)
                            {
                                state = transaction.State;
                                text = transaction.StateText;
                            }
                        }
                        Log(operation, guid + " " + state);
                        return Response(operation,
                            new XElement(Contract + "GetTransactionStateResult", state),
                            new XElement(Contract + "stateText", text));
                    }

                default:
                    throw new ActionException(string.Format(CultureInfo.InvariantCulture, "The action '{0}' is not supported by this service.", action));
            }
        }

        /// <summary>
        /// One error per room and problem: CatalogueIsNull where a unit's catalogue is not known to
        /// the service, OlderCatalogInUse where it is older than the service's version. The
        /// notification names the room (and so its design).
        /// </summary>
        private List<(string Error, string Room)> CheckCatalogues(SalesTransaction transaction)
        {
            var errors = new List<(string, string)>();
            foreach (SalesRoom room in transaction.Rooms)
            {
                foreach (IGrouping<int, SalesUnit> catalogue in room.Units.SelectMany(x => x.WithSubUnits()).GroupBy(x => x.CatalogueId))
                {
                    if (!_catalogues.TryGetValue(catalogue.Key, out string current))
                    {
                        errors.Add((CatalogueIsNull, room.Name));
                    }
                    else if (catalogue.Any(x => CompareVersions(x.CatalogueVersion, current) < 0))
                    {
                        errors.Add((OlderCatalogInUse, room.Name));
                    }
                }
            }
            return errors.Distinct().ToList();
        }

        /// <summary>
        /// Accepts a transaction and queues it under a new Guid, or answers why not (with an empty
        /// Guid, or the Guid it is already stored under).
        /// </summary>
        private (Guid Guid, string Error) Submit(SalesTransaction transaction)
        {
            if (string.IsNullOrWhiteSpace(transaction.Username))
            {
                return (Guid.Empty, InvalidUser);
            }
            if (transaction.Rooms.Count == 0 || transaction.Rooms.Any(x => x.Units.Count == 0))
            {
                return (Guid.Empty, Unknown);
            }
            if (transaction.Rooms.Any(x => x.Quantity < 1))
            {
                return (Guid.Empty, RoomQuantityNotSupported);
            }
            List<(string Error, string Room)> catalogueErrors = CheckCatalogues(transaction);
            if (catalogueErrors.Count > 0)
            {
                return (Guid.Empty, catalogueErrors[0].Error);
            }

            lock (_submitLock)
            {
                SalesTransaction existing = _transactions.Values.FirstOrDefault(x => x.Guid == transaction.Guid || x.Number == transaction.Number);
                if (existing != null)
                {
                    return (existing.Guid, TransactionAlreadyExists);
                }

                transaction.Guid = Guid.NewGuid();
                transaction.State = "Queued";
                transaction.Submitted = DateTime.UtcNow;
                transaction.StateText = string.Format(CultureInfo.InvariantCulture, "{0}: queued", transaction.Number);
                _transactions[transaction.Guid] = transaction;
                _queue.Add(transaction);
                return (transaction.Guid, AllOk);
            }
        }

        /// <summary>
        /// Takes the queued transactions in turn: each waits its queue time, is processed for the
        /// step time and then gets its totals, or the reason they can't be calculated.
        /// </summary>
        private void Process()
        {
            try
            {
                foreach (SalesTransaction transaction in _queue.GetConsumingEnumerable(_stop.Token))
                {
                    TimeSpan queued = transaction.Submitted + StepTime - DateTime.UtcNow;
                    if (queued > TimeSpan.Zero)
                    {
                        _stop.Token.WaitHandle.WaitOne(queued);
                    }
                    lock (transaction)
                    {
                        transaction.State = "Processing";
                        transaction.StateText = string.Format(CultureInfo.InvariantCulture, "{0}: processing", transaction.Number);
                    }
                    _stop.Token.WaitHandle.WaitOne(StepTime);
                    _stop.Token.ThrowIfCancellationRequested();

                    (string state, string text) = Calculate(transaction);
                    lock (transaction)
                    {
                        transaction.State = state;
                        transaction.StateText = text;
                    }
                    Log("Processed", transaction.Guid + " " + state + " " + text);
                }
            }
            catch (OperationCanceledException)
            { }
        }

        /// <summary>
        /// A unit without an amount can't be calculated. Otherwise the totals: rooms and units
        /// counted with the room quantities, and the rooms' customer prices.
        /// </summary>
        private static (string State, string Text) Calculate(SalesTransaction transaction)
        {
            foreach (SalesRoom room in transaction.Rooms)
            {
                SalesUnit unit = room.Units.SelectMany(x => x.WithSubUnits()).FirstOrDefault(x => x.Amount < 1);
                if (unit != null)
                {
                    return ("CalculationError", string.Format(CultureInfo.InvariantCulture, "{0}: unit {1} in room {2} has no amount", transaction.Number, unit.Name, room.Name));
                }
            }

            int rooms = transaction.Rooms.Sum(x => x.Quantity);
            int units = transaction.Rooms.Sum(x => x.Quantity * x.Units.SelectMany(u => u.WithSubUnits()).Sum(u => u.Amount));
            double total = transaction.Rooms.Sum(x => x.Quantity * x.CustomerPrice);
            return ("Processed", string.Format(CultureInfo.InvariantCulture, "{0}: {1} rooms, {2} units, total {3:0.00}", transaction.Number, rooms, units, total));
        }

        /// <summary>
        /// Compares two catalogue versions, as version numbers where both are such (e.g. "3",
        /// "3.1.2"), else as text.
        /// </summary>
        public static int CompareVersions(string a, string b)
        {
            if (TryParseVersion(a, out Version va) && TryParseVersion(b, out Version vb))
            {
                return va.CompareTo(vb);
            }
            return string.CompareOrdinal(a ?? string.Empty, b ?? string.Empty);
        }

        private static bool TryParseVersion(string text, out Version version)
        {
            if (int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out int major))
            {
                version = new Version(major, 0);
                return true;
            }
            return Version.TryParse(text, out version);
        }

        private static XElement Argument(XElement call, string name)
        {
            return call.Element(Contract + name) ?? throw new FormatException("The argument " + name + " is missing.");
        }

        private static XElement Response(string operation, params object[] content)
        {
            return new XElement(Contract + (operation + "Response"), content);
        }

        private static XElement Fault(string subcode, string text)
        {
            return new XElement(Soap + "Fault",
                new XElement(Soap + "Code",
                    new XElement(Soap + "Value", "s:Sender"),
                    subcode == null ? null : new XElement(Soap + "Subcode", new XElement(Soap + "Value", subcode))),
                new XElement(Soap + "Reason",
                    new XElement(Soap + "Text", new XAttribute(XNamespace.Xml + "lang", "en-US"), text)));
        }

        private void Log(string operation, string answer)
        {
            _log?.WriteLine("{0} -> {1}", operation, answer);
        }

        private sealed class ActionException : InvalidOperationException
        {
            public ActionException(string message) : base(message)
            { }
        }
    }
}
