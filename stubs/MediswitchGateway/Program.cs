// Stand-in for the MediSwitch claims gateway (SOAP echoOperation, submitOperation, fetchOperation), written for this project.
// Usage: mono MediswitchGateway.exe [PORT]   (default 8091; listens on http://127.0.0.1:PORT/, any path)
// The SOAP shape follows site/MediswitchWebService/Reference.cs: RPC/literal, operation elements in
// namespace http://gateway.switchonline.co.za/MediswitchGateway/v2, parameters and the <response> part
// (with its status/swref/... children) unqualified. The payload rules live in Gateway.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace MediswitchGateway
{
    public static class Program
    {
        const string Ns = "http://gateway.switchonline.co.za/MediswitchGateway/v2";
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8091;
            string prefix = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening on " + prefix + "MediswitchGatewayV2");

            Gateway gateway = new Gateway();
            // One request at a time: the gateway state (queue, claims, members) needs no locking.
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    Handle(ctx, gateway);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    try { ctx.Response.Abort(); } catch { }
                }
            }
        }

        static void Handle(HttpListenerContext ctx, Gateway gateway)
        {
            if (ctx.Request.HttpMethod != "POST")
            {
                // Plain answer for a readiness check.
                Send(ctx, 200, "text/plain; charset=utf-8", "MediSwitch gateway stand-in\n");
                return;
            }

            XmlElement op;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(ctx.Request.InputStream);
                op = FirstChild(FirstChild(doc.DocumentElement, "Body"), null);
                if (op == null) throw new Exception("empty SOAP Body");
            }
            catch (Exception ex)
            {
                Send(ctx, 500, "text/xml; charset=utf-8", Fault("soap:Client", "Bad SOAP request: " + ex.Message));
                return;
            }

            Dictionary<string, string> p = new Dictionary<string, string>();
            foreach (XmlNode n in op.ChildNodes)
                if (n is XmlElement) p[n.LocalName] = n.InnerText;
            Func<string, string> arg = name => p.ContainsKey(name) ? p[name] : "";

            string[][] fields;
            switch (op.LocalName)
            {
                case "echoOperation":
                    // The client sends no parameter; the gateway's answer is the text isOnline() expects.
                    // Any text put inside the request element is echoed back instead.
                    string echo = op.InnerText.Trim();
                    Send(ctx, 200, "text/xml; charset=utf-8", Envelope("echoOperation", null, echo == "" ? "Mediswitch Gateway OK" : echo));
                    return;
                case "submitOperation":
                    SubmitResult s = gateway.Submit(arg("user"), arg("passwd"), arg("package"), arg("destination"), arg("txType"),
                                                    arg("mode"), arg("txVersion"), arg("userRef"), arg("payload"));
                    fields = new[] {
                        new[] { "status", s.status }, new[] { "swref", s.swref }, new[] { "retry", s.retry },
                        new[] { "responsePayload", s.responsePayload } };
                    Send(ctx, 200, "text/xml; charset=utf-8", Envelope("submitOperation", fields, null));
                    return;
                case "fetchOperation":
                    FetchResult f = gateway.Fetch(arg("user"), arg("passwd"), arg("package"), arg("txType"), arg("swref"), arg("force"));
                    fields = new[] {
                        new[] { "status", f.status }, new[] { "feedbackType", f.feedbackType },
                        new[] { "feedbackVersion", f.feedbackVersion }, new[] { "moreFiles", f.moreFiles },
                        new[] { "originalSwref", f.originalSwref }, new[] { "originalUserRef", f.originalUserRef },
                        new[] { "originalDataSetId", f.originalDataSetId }, new[] { "fileName", f.fileName },
                        new[] { "fileDate", f.fileDate }, new[] { "responsePayload", f.responsePayload } };
                    Send(ctx, 200, "text/xml; charset=utf-8", Envelope("fetchOperation", fields, null));
                    return;
                default:
                    Send(ctx, 500, "text/xml; charset=utf-8", Fault("soap:Client", "Unknown operation " + op.LocalName));
                    return;
            }
        }

        static XmlElement FirstChild(XmlElement parent, string localName)
        {
            if (parent == null) return null;
            foreach (XmlNode n in parent.ChildNodes)
                if (n is XmlElement && (localName == null || n.LocalName == localName)) return (XmlElement)n;
            return null;
        }

        // <soap:Envelope><soap:Body><tns:OPResponse><response>TEXT | <field>..</field>...</response></tns:OPResponse></soap:Body></soap:Envelope>
        static string Envelope(string operation, string[][] fields, string text)
        {
            return Write(w =>
            {
                w.WriteStartElement("tns", operation + "Response", Ns);
                w.WriteStartElement("response", "");
                if (fields == null)
                    w.WriteString(text);
                else
                    foreach (string[] f in fields)
                        w.WriteElementString(f[0], "", f[1] ?? "");
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        static string Fault(string code, string message)
        {
            return Write(w =>
            {
                w.WriteStartElement("soap", "Fault", SoapNs);
                w.WriteElementString("faultcode", "", code);
                w.WriteElementString("faultstring", "", message);
                w.WriteEndElement();
            });
        }

        static string Write(Action<XmlWriter> body)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            using (XmlWriter w = XmlWriter.Create(sb, settings))
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("soap", "Body", SoapNs);
                body(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + sb.ToString();
        }

        static void Send(HttpListenerContext ctx, int status, string contentType, string body)
        {
            byte[] bytes = new UTF8Encoding(false).GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.OutputStream.Close();
        }
    }
}
