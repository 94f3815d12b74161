/*
 * Exception for failures while stopping the service; it can wrap a system or library exception and
 * can be rebuilt when deserialized.
 */
using System;
using System.Runtime.Serialization;

using Agilent.B1500.Nls;

namespace Agilent.B1500.StaService
{
    [Serializable()]
    public class ServiceStopProcessException : NlsException
    {
        public ServiceStopProcessException()
            : base()
        {
        }

        public ServiceStopProcessException(SystemException e)
            : base(e)
        {
        }

        public ServiceStopProcessException(NlsException e)
            : base(e)
        {
        }

        public ServiceStopProcessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
