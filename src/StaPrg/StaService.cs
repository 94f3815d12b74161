using System;
using System.ComponentModel;
using System.ServiceProcess;

namespace Agilent.B1500.StaService
{
    /// <summary>
    /// Windows service host. ServiceName must match the name used by ProjectInstaller.
    /// </summary>
    public class StaService : System.ServiceProcess.ServiceBase
    {
        private System.ComponentModel.Container components = null;

        public StaService()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        // The main entry point for the process
        static void Main()
        {
            System.ServiceProcess.ServiceBase[] ServicesToRun;
	
            ServicesToRun = new System.ServiceProcess.ServiceBase[] { new StaService() };

            System.ServiceProcess.ServiceBase.Run(ServicesToRun);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanShutdown = true;
            // 
            // StaService
            // 
            this.ServiceName = "StaService";

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
		
        protected override void OnStart(string[] args)
        {
            // Start parameters from the service control manager come first, followed by the
            // arguments from the service's own command line.
            StaProcedure.StartService(appendCommandLineArgs(args));
        }

        protected override void OnStop()
        {
            // Exceptions during stop are discarded, so the stop request always completes.
            try
            {
                StaProcedure.StopService();
            }
            catch {}
        }

        /// <summary>
        /// This is called at system shutdown because CanShutdown is true, and it runs the same
        /// teardown as OnStop.
        /// </summary>
        protected override void OnShutdown()
        {
            try
            {
                StaProcedure.StopService();
            }
            catch {}
        }

        private string[] appendCommandLineArgs(string[] args)
        {
            string[] largs = getCommandLineArgs();
            string[] cargs = new string[args.Length + largs.Length];

            args.CopyTo(cargs, 0);
            largs.CopyTo(cargs, args.Length);

            return cargs;
        }

        private string[] getCommandLineArgs()
        {
            string[] largs = Environment.GetCommandLineArgs();

            // discard 1st argument (Full path of EXE)
            string[] cargs = new string[0];
            // The first element of the command line is the executable, so it is dropped; for
            // example, {exe, "/X"} becomes {"/X"}.
            if (largs.Length > 0)
            {
                cargs = new string[largs.Length - 1];
                Array.Copy(largs, 1, cargs, 0, cargs.Length);
            }

            return cargs;
        }
    }
}
