using System;
using System.IO;
using System.Windows;

namespace BigDataVerifier
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public static System.Version AppVersion => new System.Version(1, 2, 65);
#if DEBUG
        public static bool IsBeta { get; } = true;
#else
        public static bool IsBeta { get; } = false;
#endif
        /// <summary>
        /// The library is written beside the program, where the assembly loader looks for it.
        /// </summary>
        private readonly string _newtonsoftJsonPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Newtonsoft.Json.dll");
        public App()
        {
            this.InitializeComponent();
            Exit += App_Exit;
            try
            {
                using (FileStream stream = File.Create(_newtonsoftJsonPath))
                {
                    stream.Write(BigDataVerifier.Properties.Resources.Newtonsoft_Json, 0, BigDataVerifier.Properties.Resources.Newtonsoft_Json.Length);
                }
            }
            catch (IOException)
            {
                // Another instance has the library loaded and locked; that copy is used.
            }
        }
        private void App_Exit(object sender, ExitEventArgs e)
        {
            string sTempFile = Path.GetTempFileName();
            File.Delete(sTempFile);
            try
            {
                File.Move(_newtonsoftJsonPath, sTempFile);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // A temp folder on another volume turns the move into copy and delete, and the
                // loaded library cannot be deleted; it stays and is overwritten at the next start.
            }
        }
    }

}
