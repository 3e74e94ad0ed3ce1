/*
 * Swaps in a custom request formatter for operations whose request has more than one body part. It
 * reads the wrapped JSON body once, matching each member of the root object by name to a parameter
 * and deserializing it into that slot. Replies still go through the base formatter.
 */
using System;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace Leadtools.WebScanning.Host.Service
{
    /// <summary>
    /// Mono's WebHttpBehavior reads only one parameter of a wrapped JSON request body:
    /// this one reads the body once and fills every parameter by name.
    /// </summary>
    public class WrappedJsonWebHttpBehavior : WebHttpBehavior
    {
        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            IDispatchMessageFormatter formatter = base.GetRequestDispatchFormatter(operationDescription, endpoint);
            // Single-part operations keep the base formatter.
            return operationDescription.Messages[0].Body.Parts.Count > 1 ? new WrappedJsonRequestFormatter(operationDescription, formatter) : formatter;
        }

        private class WrappedJsonRequestFormatter : IDispatchMessageFormatter
        {
            private readonly OperationDescription operation;
            private readonly IDispatchMessageFormatter replyFormatter;

            public WrappedJsonRequestFormatter(OperationDescription operation, IDispatchMessageFormatter replyFormatter)
            {
                this.operation = operation;
                this.replyFormatter = replyFormatter;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                MessagePartDescriptionCollection parts = operation.Messages[0].Body.Parts;
                for (int i = 0; i < parts.Count; i++)
                {
                    // Parameters missing from the body keep a default. For (string id, bool
                    // isCaptureOne) and the body {"id":"x"}, isCaptureOne stays false.
                    parameters[i] = parts[i].Type.IsValueType ? Activator.CreateInstance(parts[i].Type) : null;
                }
                using (XmlDictionaryReader reader = message.GetReaderAtBodyContents())
                {
                    // The JSON reader presents the top-level object as the element "root" and each
                    // member as a child element named after its key.
                    reader.ReadStartElement("root");
                    while (reader.IsStartElement())
                    {
                        int i = 0;
                        while (i < parts.Count && parts[i].Name != reader.LocalName) i++;
                        if (i == parts.Count)
                        {
                            reader.Skip();
                            continue;
                        }
                        // ReadObject consumes the member's element, so the loop resumes at the
                        // next member.
                        parameters[i] = new DataContractJsonSerializer(parts[i].Type, parts[i].Name).ReadObject(reader);
                    }
                }
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                return replyFormatter.SerializeReply(messageVersion, parameters, result);
            }
        }
    }
}
