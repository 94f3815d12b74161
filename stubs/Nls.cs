// Stand-in for Agilent.B1500.Nls, the product's message library: no message catalogue, a message's text is its key.
using System;
using System.Runtime.Serialization;

namespace Agilent.B1500.Nls
{
    [Serializable()]
    public class NlsMessage
    {
        private string key;

        public NlsMessage(string key)
        {
            this.key = key;
        }

        public override string ToString()
        {
            return key;
        }
    }

    [Serializable()]
    public class NlsException : Exception
    {
        public NlsException()
            : base()
        {
        }

        public NlsException(string message)
            : base(message)
        {
        }

        public NlsException(SystemException e)
            : base(e.Message, e)
        {
        }

        public NlsException(NlsException e)
            : base(e.Message, e)
        {
        }

        public NlsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public NlsMessage NlsMessage
        {
            get
            {
                Type type = GetType();
                return new NlsMessage(type.Namespace + Type.Delimiter + type.Name + Type.Delimiter + typeof(NlsMessage).Name);
            }
        }
    }

    public class ExceptionMarshalling
    {
        public static ApplicationException CreateApplicationException(Exception e)
        {
            return new ApplicationException(e.Message, e);
        }
    }
}
