// The binding the host gives every endpoint: WebHttpBinding sized for large messages, whose encoder reads an empty
// POST body as JSON null (the body parameter arrives as null) and a body without Content-Type as JSON. Mono 6.8's web
// encoder fails on either outside any operation, and the process ends.
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;

namespace ABServer
{
    /// <summary>
    /// Static helper whose binding replaces the stock web encoder while keeping the other binding
    /// elements as WebHttpBinding produces them.
    /// </summary>
    public static class JsonWebHttpBinding
    {
        /// <summary>
        /// The elements of a WebHttpBinding are copied into a CustomBinding. The timeouts are set
        /// on the CustomBinding because the constructor takes only the elements.
        /// </summary>
        public static Binding Create()
        {
            var web = new WebHttpBinding
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                MaxBufferPoolSize = int.MaxValue,
                TransferMode = TransferMode.Buffered,
            };
            // These quotas are set before CreateBindingElements so that the encoding element taken
            // from the binding carries them. Only MaxDepth keeps a finite limit.
            web.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            web.ReaderQuotas.MaxArrayLength = int.MaxValue;
            web.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            web.ReaderQuotas.MaxDepth = 256;
            web.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;

            BindingElementCollection elements = web.CreateBindingElements();
            // The encoding element is swapped in place, so every other element keeps its position.
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] is WebMessageEncodingBindingElement encoding)
                {
                    elements[i] = new EmptyBodyEncodingBindingElement(encoding);
                }
            }
            return new CustomBinding(elements)
            {
                OpenTimeout = TimeSpan.FromMinutes(1),
                CloseTimeout = TimeSpan.FromMinutes(1),
                SendTimeout = TimeSpan.FromMinutes(20),
                ReceiveTimeout = TimeSpan.FromMinutes(20),
            };
        }
    }

    /// <summary>
    /// A wrapper element. The version and properties come from the web encoding element it holds,
    /// and only the encoder it hands out reads differently.
    /// </summary>
    public class EmptyBodyEncodingBindingElement : MessageEncodingBindingElement
    {
        private readonly WebMessageEncodingBindingElement inner;

        public EmptyBodyEncodingBindingElement(WebMessageEncodingBindingElement inner)
        {
            this.inner = inner;
        }

        public override MessageVersion MessageVersion
        {
            get { return inner.MessageVersion; }
            set { inner.MessageVersion = value; }
        }

        public override MessageEncoderFactory CreateMessageEncoderFactory()
        {
            return new Factory(inner.CreateMessageEncoderFactory());
        }

        public override BindingElement Clone()
        {
            // The inner element is cloned as well, so changing a clone's MessageVersion never
            // changes the original's inner element.
            return new EmptyBodyEncodingBindingElement((WebMessageEncodingBindingElement)inner.Clone());
        }

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            // The transport looks for the encoding element in BindingParameters and asks it for
            // the encoder factory. Without this entry the transport would not use the wrapper.
            context.BindingParameters.Add(this);
            return context.BuildInnerChannelListener<TChannel>();
        }

        public override bool CanBuildChannelListener<TChannel>(BindingContext context)
        {
            return context.CanBuildInnerChannelListener<TChannel>();
        }

        public override T GetProperty<T>(BindingContext context)
        {
            // Properties such as the reader quotas come from the inner element, so the quotas set
            // in Create still apply.
            return inner.GetProperty<T>(context);
        }

        /// <summary>
        /// Creates the Encoder once in its constructor and returns that same instance for every
        /// request.
        /// </summary>
        private class Factory : MessageEncoderFactory
        {
            private readonly MessageEncoderFactory inner;
            private readonly Encoder encoder;

            public Factory(MessageEncoderFactory inner)
            {
                this.inner = inner;
                encoder = new Encoder(inner.Encoder);
            }

            public override MessageEncoder Encoder
            {
                get { return encoder; }
            }

            public override MessageVersion MessageVersion
            {
                get { return inner.MessageVersion; }
            }
        }

        /// <summary>
        /// Only reading changes. Written messages and the content type of replies are the inner
        /// encoder's own.
        /// </summary>
        private class Encoder : MessageEncoder
        {
            private static readonly byte[] JsonNull = Encoding.UTF8.GetBytes("null");
            private readonly MessageEncoder inner;

            public Encoder(MessageEncoder inner)
            {
                this.inner = inner;
            }

            public override string ContentType
            {
                get { return inner.ContentType; }
            }

            public override string MediaType
            {
                get { return inner.MediaType; }
            }

            public override MessageVersion MessageVersion
            {
                get { return inner.MessageVersion; }
            }

            /// <summary>
            /// A missing Content-Type is checked as application/json, so such a request is accepted
            /// rather than refused before it is read.
            /// </summary>
            public override bool IsContentTypeSupported(string contentType)
            {
                return inner.IsContentTypeSupported(Json(contentType));
            }

            public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
            {
                // An empty buffer is read as the four bytes of JSON null, with application/json as
                // the type. A zero-sized pool of its own is passed, so the shared JsonNull array
                // is not handed back to the caller's pool.
                if (buffer.Count == 0)
                {
                    return inner.ReadMessage(new ArraySegment<byte>(JsonNull), BufferManager.CreateBufferManager(0, 0), "application/json");
                }
                return inner.ReadMessage(buffer, bufferManager, Json(contentType));
            }

            public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
            {
                // The whole body is copied into memory first, because a stream cannot tell its
                // length before it is read.
                var body = new MemoryStream();
                stream.CopyTo(body);
                if (body.Length == 0)
                {
                    return inner.ReadMessage(new MemoryStream(JsonNull), maxSizeOfHeaders, "application/json");
                }
                // The copy leaves the position at the end, so the stream is rewound before the
                // inner encoder reads it.
                body.Position = 0;
                return inner.ReadMessage(body, maxSizeOfHeaders, Json(contentType));
            }

            public override void WriteMessage(Message message, Stream stream)
            {
                inner.WriteMessage(message, stream);
            }

            public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
            {
                return inner.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
            }

            /// <summary>
            /// Any content type that is not null or empty passes through unchanged. For example,
            /// text/plain stays text/plain and is then judged by the inner encoder.
            /// </summary>
            private static string Json(string contentType)
            {
                return string.IsNullOrEmpty(contentType) ? "application/json" : contentType;
            }
        }
    }
}
