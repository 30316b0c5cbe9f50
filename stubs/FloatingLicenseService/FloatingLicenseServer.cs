// Stand-in for the floating licence service: answers the SOAP 1.1 (BasicHttpBinding) calls of the
// licence client on a loopback address. No licence is installed in it and none can be, so it
// grants no seat: every request for one is answered LicenseNotInstalled.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace FloatingLicenseService
{
    public sealed class FloatingLicenseServer : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Contract = "http://tempuri.org/";
        private static readonly XNamespace Arrays = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
        private const string ActionPrefix = "http://tempuri.org/IFloatingLicenseService/";

        // The answers of the client's ServiceResponse contract that this service gives.
        private const string LicenseNotInstalled = "LicenseNotInstalled";

        private readonly HttpListener _listener = new HttpListener();
        private readonly TextWriter _log;
        private Task _loop;

        /// <summary>
        /// Each call is written to the log, when one is given.
        /// </summary>
        public FloatingLicenseServer(TextWriter log = null)
        {
            _log = log;
        }

        /// <summary>
        /// The address the client is given, e.g. http://127.0.0.1:8733/FloatingLicenseService.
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
            Address = new Uri(string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/FloatingLicenseService", port));
            _loop = Task.Run(Listen);
            return Address;
        }

        public void Dispose()
        {
            _listener.Close();
            try
            {
                _loop?.Wait(TimeSpan.FromSeconds(5));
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
            XElement body;
            try
            {
                body = Answer(context.Request);
            }
            catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is InvalidOperationException || ex is ArgumentNullException)
            {
                status = 500;
                body = Fault(ex is ActionException ? "a:ActionNotSupported" : "s:Client", ex.Message);
            }

            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", body));
            byte[] bytes = new UTF8Encoding(false).GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The SOAPAction header names the operation; the body's first element carries its arguments.
        /// </summary>
        private XElement Answer(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST")
            {
                throw new ActionException("Only SOAP POST requests are served.");
            }

            XDocument document;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                document = XDocument.Load(reader);
            }

            XElement call = document.Root?.Element(Soap + "Body")?.Elements().FirstOrDefault()
                ?? throw new XmlException("The request has no SOAP body.");
            string action = (request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
            string operation = call.Name.LocalName;
            if (call.Name.Namespace != Contract || action != ActionPrefix + operation)
            {
                throw new ActionException(string.Format(CultureInfo.InvariantCulture, "The action '{0}' is not supported by this service.", action));
            }

            switch (operation)
            {
                case "GetOrRenewLicense":
                    {
                        Guid licenseId = ReadGuid(call, "licenseId");
                        // A seat is granted or renewed only under an installed licence, and there is none.
                        Log(operation, licenseId, LicenseNotInstalled);
                        return Result(operation, LicenseNotInstalled);
                    }

                case "ReleaseLicense":
                    {
                        Guid licenseId = ReadGuid(call, "licenseId");
                        // No seat is ever held, so there is nothing to free.
                        Log(operation, licenseId, "no seat held");
                        return new XElement(Contract + (operation + "Response"));
                    }

                case "GetMaxDatabaseUsers":
                    Log(operation, null, "0");
                    return Result(operation, "0");

                case "GetEnabledFeatures":
                    Log(operation, null, "none");
                    return new XElement(Contract + (operation + "Response"),
                        new XElement(Contract + (operation + "Result"), new XAttribute(XNamespace.Xmlns + "a", Arrays)));

                default:
                    throw new ActionException(string.Format(CultureInfo.InvariantCulture, "The action '{0}' is not supported by this service.", action));
            }
        }

        private static Guid ReadGuid(XElement call, string name)
        {
            string text = (string)call.Element(Contract + name) ?? throw new FormatException("The argument " + name + " is missing.");
            return Guid.Parse(text);
        }

        private static XElement Result(string operation, string value)
        {
            return new XElement(Contract + (operation + "Response"), new XElement(Contract + (operation + "Result"), value));
        }

        private static XElement Fault(string code, string text)
        {
            return new XElement(Soap + "Fault",
                new XElement("faultcode", new XAttribute(XNamespace.Xmlns + "a", "http://schemas.microsoft.com/ws/2005/05/addressing/none"), code),
                new XElement("faultstring", new XAttribute(XNamespace.Xml + "lang", "en-US"), text));
        }

        private void Log(string operation, Guid? licenseId, string answer)
        {
            _log?.WriteLine(licenseId == null ? "{0} -> {2}" : "{0}({1}) -> {2}", operation, licenseId, answer);
        }

        private sealed class ActionException : InvalidOperationException
        {
            public ActionException(string message) : base(message)
            { }
        }
    }
}
