/*
 * Exception for failures while starting the service; it can wrap a system or library exception,
 * and the serialization constructor lets it be rebuilt when deserialized.
 */
using System;
using System.Runtime.Serialization;

using Agilent.B1500.Nls;

namespace Agilent.B1500.StaService
{
    [Serializable()]
    public class ServiceStartProcessException : NlsException
    {
        public ServiceStartProcessException()
            : base()
        {
        }

        public ServiceStartProcessException(SystemException e)
            : base(e)
        {
        }

        public ServiceStartProcessException(NlsException e)
            : base(e)
        {
        }

        public ServiceStartProcessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
