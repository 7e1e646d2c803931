// Stand-in for the CRM 3.0 server, which can't be had here: answers the SOAP calls of the
// program's client proxy at MSCRMServices/2006/CrmService.asmx and serves note attachments at
// Activities/Attachment/Download.aspx, on 127.0.0.1 only. Contacts, accounts and notes live in
// memory and in DATAFILE.
// Usage: CrmServer.exe PORT DATAFILE
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace CrmServer
{
    public class Server
    {
        static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
        static readonly XNamespace crm = "http://schemas.microsoft.com/crm/2006/WebServices";
        static readonly string[] addressParts = { "line1", "line2", "line3", "city", "stateorprovince", "postalcode", "country" };

        readonly HttpListener listener = new HttpListener();
        readonly string dataFile;
        readonly XElement data;
        readonly Guid userId = Guid.NewGuid();

        public static void Main(string[] args)
        {
            new Server(int.Parse(args[0]), args[1]).Start();
            Console.WriteLine("CRM server stand-in listening on http://localhost:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public Server(int port, string dataFile)
        {
            this.dataFile = dataFile;
            data = File.Exists(dataFile) ? XElement.Load(dataFile) : new XElement(crm + "data");
            foreach (XElement record in data.Elements())
                Derive(record);
            // Only loopback prefixes are registered and no authentication scheme is set, so
            // requests are served without credentials, unlike a CRM 3.0 server, which requires
            // Windows authentication.
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                using (HttpListenerResponse response = context.Response)
                {
                    response.KeepAlive = false;
                    try
                    {
                        Answer(context.Request, response);
                    }
                    catch (Exception ex)
                    {
                        response.StatusCode = 400;
                        Console.Error.WriteLine(ex);
                    }
                }
            }
        }

        void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = Regex.Replace(request.Url.AbsolutePath, "/+", "/").ToLowerInvariant();
            byte[] body;
            if (request.HttpMethod == "GET" && path == "/activities/attachment/download.aspx")
            {
                XElement note = Find("annotation", request.QueryString["AttachmentId"]);
                body = Convert.FromBase64String((string)note.Element(crm + "documentbody") ?? "");
                response.ContentType = (string)note.Element(crm + "mimetype");
            }
            else if (request.HttpMethod == "POST" && path.EndsWith("/mscrmservices/2006/crmservice.asmx"))
            {
                XElement call = XElement.Load(request.InputStream).Element(soap + "Body").Elements().First();
                XElement result;
                try
                {
                    result = new XElement(crm + (call.Name.LocalName + "Response"), new XAttribute("xmlns", crm.NamespaceName), Call(call));
                }
                catch (FaultException fault)
                {
                    response.StatusCode = 500;
                    // The detail holds only a description, while CRM's own error detail also
                    // carries an error code and a type.
                    result = new XElement(soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", "Server was unable to process request."),
                        new XElement("detail", new XElement("error", new XElement("description", fault.Message))));
                }
                XElement envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "xsi", xsi.NamespaceName), new XElement(soap + "Body", result));
                body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
                response.ContentType = "text/xml; charset=utf-8";
            }
            else
            {
                response.StatusCode = 404;
                return;
            }
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// Carries out one CrmService call and returns what goes into its response element.
        /// </summary>
        object Call(XElement call)
        {
            string method = call.Name.LocalName;
            switch (method)
            {
                case "Create":
                    return Result(method, null, (string)Add(call.Element(crm + "entity"), TypeOf(call.Element(crm + "entity"))).Elements().First());
                case "Retrieve":
                    XElement found = Find((string)call.Element(crm + "entityName"), (string)call.Element(crm + "id"));
                    return Result(method, TypeOf(found), Columns(found, call.Element(crm + "columnSet")));
                case "RetrieveMultiple":
                    return Result(method, null, Collection(call.Element(crm + "query"), false));
                case "Update":
                    XElement entity = call.Element(crm + "entity");
                    XElement record = Find(TypeOf(entity), (string)entity.Element(crm + (TypeOf(entity) + "id")));
                    foreach (XElement field in entity.Elements())
                    {
                        record.Elements(field.Name).Remove();
                        record.Add(field);
                    }
                    Derive(record);
                    Save();
                    return null;
                case "Delete":
                    string id = (string)call.Element(crm + "id");
                    Find((string)call.Element(crm + "entityName"), id).Remove();
                    data.Elements(crm + "annotation").Where(note => Same((string)note.Element(crm + "objectid"), id)).Remove();
                    Save();
                    return null;
                case "Execute":
                    return Execute(call.Element(crm + "Request"));
            }
            throw new FaultException("The server does not know the call " + method + ".");
        }

        object Execute(XElement request)
        {
            switch (TypeOf(request))
            {
                case "RetrieveMultipleRequest":
                    return Result("Execute", "RetrieveMultipleResponse", new XElement(crm + "BusinessEntityCollection",
                        Collection(request.Element(crm + "Query"), (bool?)request.Element(crm + "ReturnDynamicEntities") == true)));
                case "WhoAmIRequest":
                    // One Guid drawn at start-up answers for every caller, where CRM returns the
                    // calling user's own id.
                    return Result("Execute", "WhoAmIResponse", new XElement(crm + "UserId", userId));
                case "CreateRequest":
                    XElement target = request.Element(crm + "Target").Elements().First();
                    return Result("Execute", "CreateResponse", new XElement(crm + "id", Add(target, target.Name.LocalName.ToLowerInvariant()).Elements().First().Value));
                case "UploadFromBase64DataAnnotationRequest":
                    XElement note = Find("annotation", (string)request.Element(crm + "AnnotationId"));
                    note.SetElementValue(crm + "filename", (string)request.Element(crm + "FileName"));
                    note.SetElementValue(crm + "mimetype", (string)request.Element(crm + "MimeType"));
                    note.SetElementValue(crm + "documentbody", (string)request.Element(crm + "Base64Data"));
                    note.SetElementValue(crm + "isdocument", "true");
                    Save();
                    return Result("Execute", "UploadFromBase64DataAnnotationResponse");
            }
            throw new FaultException("The server does not know the request " + TypeOf(request) + ".");
        }

        static XElement Result(string method, string type, params object[] content)
        {
            XElement result = new XElement(crm + (method + "Result"), content);
            if (type != null)
                result.Add(new XAttribute(xsi + "type", type));
            return result;
        }

        /// <summary>
        /// The records of the query's entity whose attributes equal the query's values, each typed
        /// or as a DynamicEntity with a KeyProperty for its id and a StringProperty for each text.
        /// </summary>
        XElement Collection(XElement query, bool dynamic)
        {
            string type = (string)query.Element(crm + "EntityName");
            string[] attributes = query.Descendants(crm + "Attribute").Select(a => a.Value).ToArray();
            string[] values = query.Descendants(crm + "Value").Select(v => v.Value).ToArray();
            var records = data.Elements(crm + type).Where(r => attributes.Select((a, i) => Same((string)r.Element(crm + a), values[i])).All(same => same));
            return new XElement(crm + "BusinessEntities", records.Select(r => dynamic
                ? new XElement(crm + "BusinessEntity", new XAttribute(xsi + "type", "DynamicEntity"), new XAttribute("Name", type), new XElement(crm + "Properties",
                    r.Elements().Where(f => !f.HasAttributes && !f.HasElements).Select(f => new XElement(crm + "Property",
                        new XAttribute(xsi + "type", f.Name.LocalName == type + "id" ? "KeyProperty" : "StringProperty"),
                        new XAttribute("Name", f.Name.LocalName), new XElement(crm + "Value", f.Value)))))
                : new XElement(crm + "BusinessEntity", new XAttribute(xsi + "type", type), Columns(r, query.Element(crm + "ColumnSet")))));
        }

        /// <summary>
        /// The record's attributes that the column set names, or all of them.
        /// </summary>
        static object Columns(XElement record, XElement columnSet)
        {
            string[] names = columnSet == null ? new string[0] : columnSet.Descendants(crm + "Attribute").Select(a => a.Value).ToArray();
            return record.Elements().Where(f => names.Length == 0 || names.Contains(f.Name.LocalName)).Select(f => new XElement(f));
        }

        XElement Add(XElement entity, string type)
        {
            XElement record = new XElement(crm + type, new XElement(crm + (type + "id"), Guid.NewGuid()), entity.Elements().Where(f => f.Name.LocalName != type + "id"));
            Derive(record);
            data.Add(record);
            Save();
            return record;
        }

        XElement Find(string type, string id)
        {
            XElement record = data.Elements(crm + type).FirstOrDefault(r => Same((string)r.Element(crm + (type + "id")), id));
            if (record == null)
                throw new FaultException(type + " With Id = " + id + " Does Not Exist");
            return record;
        }

        /// <summary>
        /// As CRM does: a contact's fullname is its first and last name, and address1_composite
        /// joins the address1 parts.
        /// </summary>
        static void Derive(XElement record)
        {
            if (record.Name == crm + "contact")
                record.SetElementValue(crm + "fullname", Join(" ", record, "firstname", "lastname"));
            if (record.Name == crm + "contact" || record.Name == crm + "account")
                record.SetElementValue(crm + "address1_composite", Join(", ", record, addressParts.Select(p => "address1_" + p).ToArray()));
        }

        static string Join(string separator, XElement record, params string[] names)
        {
            string joined = string.Join(separator, names.Select(n => (string)record.Element(crm + n)).Where(v => !string.IsNullOrEmpty(v)));
            return joined == "" ? null : joined;
        }

        static string TypeOf(XElement e)
        {
            string type = (string)e.Attribute(xsi + "type") ?? e.Name.LocalName;
            return type.Substring(type.IndexOf(':') + 1);
        }

        static bool Same(string a, string b)
        {
            Guid ga, gb;
            return Guid.TryParse(a, out ga) && Guid.TryParse(b, out gb) ? ga == gb : a == b;
        }

        void Save()
        {
            data.Save(dataFile);
        }

        class FaultException : Exception
        {
            public FaultException(string message) : base(message)
            {
            }
        }
    }
}
