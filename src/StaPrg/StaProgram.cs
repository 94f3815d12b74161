using Agilent.B1500.Session;

using System;
using System.IO;
using System.Threading;

namespace Agilent.B1500.StaService
{
    /// <summary>
    /// Console host. It starts the service, prints "Ready." and blocks until a session logs off,
    /// then stops the service.
    /// </summary>
    public class StaProgram
	{
        private static readonly Mutex staMutex;

        static StaProgram()
        {
            // A named mutex is shared across processes, which lets a second instance detect the
            // first.
            staMutex = new Mutex(false, "Agilent EasyEXPERT");
        }

        private static void Main(string[] args)
		{
            // Set up a handler for UnhandledException (For debug)
            SetUnhandledExceptionHandler();

            // Make sure program runs just 1 instance
            if (!staMutex.WaitOne(TimeSpan.Zero, false))
            {
                // The zero timeout tries to take the mutex once without blocking. This throw
                // happens before the try block, so a mutex that was never acquired is never
                // released.
                throw new InvalidOperationException("Another StaProgram is already running.");
            }

            try
            {
                // Start service
                StaProcedure.StartService(args);

                try
                {
                    // "Ready." is printed only after StartService returns without error. The wait
                    // below ends when SessionServer.LoggedOff is signalled.
                    Console.WriteLine("Ready.");

                    // wait until shutdown
                    SessionServer.LoggedOff.WaitOne();
                }
                finally
                {
                    // Stop Service
                    StaProcedure.StopService();
                }
            }
            finally
            {
                // Unlock Mutex
                staMutex.ReleaseMutex();
            }
		}

        /// <summary>
        /// Set unhandled exception handler.
        /// </summary>
        /// <remarks>This method is for debug only.</remarks>
        private static void SetUnhandledExceptionHandler()
        {
            Thread.GetDomain().UnhandledException += new UnhandledExceptionEventHandler(Application_UnhandledException);
        }

        /// <summary>
        /// Unhandled exception handler for the current application domain.
        /// </summary>
        /// <remarks>This method is for debug only.</remarks>
        /// <param name="sender">Unused object indicating the event source.</param>
        /// <param name="e">An UnhandledExceptionEventArgs that contains the event data.</param>
        public static void Application_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // A thrown object that is not an Exception is not recorded. Each exception is appended
            // to StaPrg.AppDomain.err in the temp folder, with a timestamp.
            Exception exception = e.ExceptionObject as Exception;

            if (exception != null)
            {
                using (StreamWriter sw = new StreamWriter(Path.Combine(Path.GetTempPath(), "StaPrg.AppDomain.err"), true))
                {
                    sw.WriteLine("*** {0}", System.DateTime.Now);
                    sw.WriteLine(exception);
                }
            }
        }
	}
}
