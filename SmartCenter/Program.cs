namespace hp.SmartCenter
{
    using System;

    public static class Program
    {
        /// <summary>
        /// The WPF application is created on this thread inside SingleInstanceManager.OnStartup.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            new SingleInstanceManager().Run(args);
        }
    }
}
