// The SOAP 1.1 side of the stand-in for the online service `Common`: reads a document/literal/wrapped
// request and writes the answer or a fault, with the method names, namespaces and contracts taken from
// the proxy class Alrato.Common.CommonService.Common itself, so that the proxy runs unchanged over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace OnlineService
{
    public class SoapDispatcher
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private class WebMethod
        {
            public string Name;
            public bool IsVoid;
            public XmlSerializer Request;
            public XmlSerializer Response;
            public MethodInfo Implementation;
        }

        private readonly Dictionary<string, WebMethod> methods = new Dictionary<string, WebMethod>();
        private readonly object implementation;

        /// <summary>Serves the web methods of the proxy <paramref name="proxyType"/> that <paramref name="implementation"/> has (same name and parameters).</summary>
        public SoapDispatcher(Type proxyType, object implementation)
        {
            this.implementation = implementation;
            var binding = (WebServiceBindingAttribute)Attribute.GetCustomAttribute(proxyType, typeof(WebServiceBindingAttribute));
            var importer = new XmlReflectionImporter(binding.Namespace);
            foreach (XmlIncludeAttribute include in proxyType.GetCustomAttributes(typeof(XmlIncludeAttribute), false))
                importer.IncludeType(include.Type);

            var found = new List<WebMethod>();
            var mappings = new List<XmlMapping>();
            foreach (var method in proxyType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                var soap = (SoapDocumentMethodAttribute)Attribute.GetCustomAttribute(method, typeof(SoapDocumentMethodAttribute));
                if (soap == null)
                    continue;
                var parameters = method.GetParameters();
                var requestMembers = new XmlReflectionMember[parameters.Length];
                var types = new Type[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    requestMembers[i] = new XmlReflectionMember { MemberName = parameters[i].Name, MemberType = parameters[i].ParameterType };
                    types[i] = parameters[i].ParameterType;
                }
                var isVoid = method.ReturnType == typeof(void);
                var responseMembers = isVoid ? new XmlReflectionMember[0]
                    : new[] { new XmlReflectionMember { MemberName = method.Name + "Result", MemberType = method.ReturnType } };
                mappings.Add(importer.ImportMembersMapping(method.Name, soap.RequestNamespace, requestMembers, true));
                mappings.Add(importer.ImportMembersMapping(method.Name + "Response", soap.ResponseNamespace, responseMembers, true));
                found.Add(new WebMethod { Name = method.Name, IsVoid = isVoid, Implementation = implementation.GetType().GetMethod(method.Name, types) });
            }

            // One mapping per call: Mono's FromMappings refuses two mappings with the same member types.
            for (int i = 0; i < found.Count; i++)
            {
                found[i].Request = XmlSerializer.FromMappings(new[] { mappings[2 * i] })[0];
                found[i].Response = XmlSerializer.FromMappings(new[] { mappings[2 * i + 1] })[0];
                methods[found[i].Name] = found[i];
            }
        }

        /// <summary>Answers one request body; returns the HTTP status and writes the SOAP envelope to <paramref name="output"/>.</summary>
        public int Handle(Stream input, Stream output)
        {
            WebMethod method = null;
            object[] arguments;
            try
            {
                using (var reader = XmlReader.Create(input, new XmlReaderSettings { IgnoreWhitespace = true }))
                {
                    reader.MoveToContent();
                    reader.ReadStartElement("Envelope", SoapNamespace);
                    reader.MoveToContent();
                    if (reader.LocalName == "Header" && reader.NamespaceURI == SoapNamespace)
                    {
                        reader.Skip();
                        reader.MoveToContent();
                    }
                    reader.ReadStartElement("Body", SoapNamespace);
                    reader.MoveToContent();
                    if (!methods.TryGetValue(reader.LocalName, out method) || method.Implementation == null)
                        return WriteFault(output, "soap:Client", "The stand-in does not offer the web method " + reader.LocalName + ".", null);
                    arguments = (object[])method.Request.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                return WriteFault(output, "soap:Client", "The request could not be read: " + ex.Message, null);
            }

            object result;
            try
            {
                result = method.Implementation.Invoke(implementation, arguments);
            }
            catch (TargetInvocationException ex)
            {
                var fault = ex.InnerException as ServiceFault;
                if (fault != null)
                    return WriteFault(output, "soap:Server", fault.Message, fault);
                Console.Error.WriteLine(ex.InnerException);
                return WriteFault(output, "soap:Server", ex.InnerException.Message, null);
            }

            using (var writer = CreateWriter(output))
            {
                WriteEnvelopeStart(writer);
                method.Response.Serialize(writer, method.IsVoid ? new object[0] : new[] { result });
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return 200;
        }

        private static int WriteFault(Stream output, string code, string text, ServiceFault fault)
        {
            using (var writer = CreateWriter(output))
            {
                WriteEnvelopeStart(writer);
                writer.WriteStartElement("soap", "Fault", SoapNamespace);
                writer.WriteElementString("faultcode", code);
                writer.WriteElementString("faultstring", text);
                writer.WriteStartElement("detail");
                if (fault != null)
                {
                    // The program reads the name of the first element in detail, its attributes and its text.
                    writer.WriteStartElement(fault.Name);
                    foreach (var attribute in fault.Attributes)
                        writer.WriteAttributeString(attribute.Key, attribute.Value);
                    if (fault.Text != null)
                        writer.WriteString(fault.Text);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return 500;
        }

        private static XmlWriter CreateWriter(Stream output)
        {
            return XmlWriter.Create(output, new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = false });
        }

        private static void WriteEnvelopeStart(XmlWriter writer)
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("soap", "Envelope", SoapNamespace);
            writer.WriteAttributeString("xmlns", "xsi", null, XmlSchema.InstanceNamespace);
            writer.WriteAttributeString("xmlns", "xsd", null, XmlSchema.Namespace);
            writer.WriteStartElement("soap", "Body", SoapNamespace);
        }
    }

    /// <summary>A fault the service answers with: the element Name with its attributes (and text) in the SOAP detail.</summary>
    public class ServiceFault : Exception
    {
        public ServiceFault(string name, string message, params string[] attributes)
            : base(message)
        {
            Name = name;
            Attributes = new List<KeyValuePair<string, string>>();
            for (int i = 0; i + 1 < attributes.Length; i += 2)
                Attributes.Add(new KeyValuePair<string, string>(attributes[i], attributes[i + 1]));
        }

        public string Name { get; private set; }
        public List<KeyValuePair<string, string>> Attributes { get; private set; }
        public string Text { get; set; }
    }
}
