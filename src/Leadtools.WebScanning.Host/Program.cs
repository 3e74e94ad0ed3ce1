using System;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Windows.Forms;
using log4net;
using log4net.Config;
using Leadtools.Services.Twain;
using Leadtools.WebScanning.Host.Service;

namespace Leadtools.WebScanning.Host
{
    public static class Program
    {
        /// <summary>
        /// Used when no first argument is given.
        /// </summary>
        public const string DefaultBaseAddress = "http://localhost:8080/";

        private static readonly ILog logger = LogManager.GetLogger(typeof(Program).Name);

        /// <summary>
        /// Runs the web scanning service on the base address given as the first argument, or on the default one,
        /// beside a hidden main form whose message loop owns every scanner window and TWAIN session.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Configured first so that the listening message below is logged.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Program).Assembly));

            Form mainForm = new Form { ShowInTaskbar = false, WindowState = FormWindowState.Minimized };
            // Creates the form's window, so the service can invoke calls on this thread before the loop runs.
            IntPtr handle = mainForm.Handle;

            // The service gets the form so that its calls can be marshaled onto this thread.
            using (WebServiceHost host = new WebServiceHost(new TwainScanningService(mainForm), new Uri(args.Length > 0 ? args[0] : DefaultBaseAddress)))
            {
                ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(ITwainScanningServiceCustom), new System.ServiceModel.WebHttpBinding(), "");
                // Endpoint behaviors must be added before Open.
                endpoint.Behaviors.Add(new WrappedJsonWebHttpBehavior());
                host.Open();
                logger.Info($"Web scanning host listening on {host.BaseAddresses[0]}");

                // With no form argument, the loop runs until the thread is told to exit, and the
                // host is disposed only after that.
                Application.Run();
            }
        }
    }
}
