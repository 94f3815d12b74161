// Stand-in for Agilent.B1500.Instrumentation.Configuration, the instrument: none is attached here,
// only what was configured is kept.
namespace Agilent.B1500.Instrumentation.Configuration
{
    public class ConfigurationManager
    {
        private static string model;
        private static string gpibAddress;

        public static void MockUp(string model)
        {
            ConfigurationManager.model = model;
        }

        public static void ConfigureGpib(string address, string model)
        {
            gpibAddress = address;
            ConfigurationManager.model = model;
        }

        public static void Configure()
        {
        }

        public static void Terminate()
        {
            model = null;
            gpibAddress = null;
        }
    }

    public class ConfigurationServiceProvider
    {
    }
}
