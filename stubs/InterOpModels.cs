// Stand-in for Agilent.B1500.InterOpModels: the remoting lease times and the product's common folder.
using System;
using System.IO;

namespace Agilent.B1500.InterOpModels
{
    public class LifetimeParameters
    {
        public static readonly TimeSpan LeaseTime = TimeSpan.FromMinutes(5);
        public static readonly TimeSpan RenewOnCallTime = TimeSpan.FromMinutes(2);
        public static readonly TimeSpan SponsorshipTimeout = TimeSpan.FromMinutes(2);
    }

    public class ServiceConfigurationDirectory
    {
        public static string GetCommonConfigDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.Combine("Agilent", "EasyEXPERT"));
        }
    }
}
