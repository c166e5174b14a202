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
        public App()
        {
            this.InitializeComponent();
            Exit += App_Exit;
            using (FileStream stream = File.OpenWrite("Newtonsoft.Json.dll"))
            {
                stream.Write(BigDataVerifier.Properties.Resources.Newtonsoft_Json, 0, BigDataVerifier.Properties.Resources.Newtonsoft_Json.Length);
            }
        }
        private void App_Exit(object sender, ExitEventArgs e)
        {
            string sTempFile = Path.GetTempFileName();
            File.Delete(sTempFile);
            File.Move("Newtonsoft.Json.dll", sTempFile);
        }
    }

}
