// Stand-in for the Secret Server web-service proxies (SOAP): posts a call to the service URL as a SOAP 1.1 request and reads its result.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.SecretServerWebServices
{
    internal static class SoapInvoker
    {
        #region Fields
        public const string ServiceNamespace = "urn:thesecretserver.com";
        private const string EnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();
        #endregion

        #region Methods
        public static T Invoke<T>(string url, ICredentials credentials, string method, params (string Name, object Value)[] parameters) where T : class
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new InvalidOperationException("The URL of the web service is not set.");
            }

            var body = BuildEnvelope(method, parameters);
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", $"\"{ServiceNamespace}/{method}\"");
            request.Credentials = credentials;
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse errorResponse)
            {
                response = errorResponse;
            }

            using (response)
            {
                string content;
                using (var reader = new StreamReader(response.GetResponseStream() ?? Stream.Null))
                {
                    content = reader.ReadToEnd();
                }

                var envelope = new XmlDocument();
                try
                {
                    envelope.LoadXml(content);
                }
                catch (XmlException)
                {
                    envelope = null;
                }

                var soapBody = envelope?.DocumentElement?["Body", EnvelopeNamespace];
                var fault = soapBody?["Fault", EnvelopeNamespace];
                if (fault != null)
                {
                    throw new InvalidOperationException(fault["faultstring"]?.InnerText ?? "The web service returned a fault.");
                }

                if (response.StatusCode != HttpStatusCode.OK || soapBody == null)
                {
                    throw new InvalidOperationException($"The request failed with HTTP status {(int)response.StatusCode}: {response.StatusDescription}.");
                }

                var result = soapBody[method + "Response", ServiceNamespace]?[method + "Result", ServiceNamespace];
                if (result == null)
                {
                    return null;
                }

                using (var reader = new XmlNodeReader(result))
                {
                    return (T)GetSerializer(typeof(T), result.LocalName).Deserialize(reader);
                }
            }
        }

        private static byte[] BuildEnvelope(string method, (string Name, object Value)[] parameters)
        {
            var noNamespaces = new XmlSerializerNamespaces();
            noNamespaces.Add(string.Empty, ServiceNamespace);
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("soap", "Envelope", EnvelopeNamespace);
                    writer.WriteStartElement("soap", "Body", EnvelopeNamespace);
                    writer.WriteStartElement(method, ServiceNamespace);
                    foreach (var parameter in parameters)
                    {
                        if (parameter.Value != null)
                        {
                            GetSerializer(parameter.Value.GetType(), parameter.Name).Serialize(writer, parameter.Value, noNamespaces);
                        }
                    }

                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                return stream.ToArray();
            }
        }

        private static XmlSerializer GetSerializer(Type type, string elementName)
        {
            var key = type.FullName + "|" + elementName;
            lock (serializers)
            {
                if (!serializers.TryGetValue(key, out var serializer))
                {
                    serializer = new XmlSerializer(type, null, new Type[0], new XmlRootAttribute(elementName) { Namespace = ServiceNamespace }, ServiceNamespace);
                    serializers.Add(key, serializer);
                }

                return serializer;
            }
        }
        #endregion
    }
}
