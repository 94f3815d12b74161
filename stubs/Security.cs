// Stand-in for Agilent.B1500.Security: the identity a client logs on with.
using System;
using System.Security.Principal;

namespace Agilent.B1500.Security
{
    [Serializable()]
    public class StaIdentity
    {
        public readonly string Name;

        public StaIdentity(WindowsIdentity identity)
        {
            Name = identity.Name;
        }
    }
}
