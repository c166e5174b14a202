/*
 * Runs a fixed sequence of six checks against a Hadoop cluster and shows each result in the
 * window's list. The HDFS and YARN web endpoints come from a dialog. Each HTTP check queries the
 * root page or a JMX bean and counts live worker nodes. Window_Loaded drives the run and is called
 * again by the refresh and edit buttons. Two dispatcher timers update a hashed timestamp and cycle
 * a greeting, and a shared HttpClient with a short timeout serves all requests.
 */
using BigDataVerifier.ViewModels;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace BigDataVerifier
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// DataContext is set to a MainWindowViewModel in the constructor before any use, so this
        /// cast holds unless DataContext is replaced elsewhere.
        /// </summary>
        private MainWindowViewModel TypedViewModel => (MainWindowViewModel)DataContext;
        private HttpClient SharedHttpClient { get; }
        /// <summary>
        /// One hash instance serves every timer tick; ticks run on the UI thread, so calls never
        /// overlap.
        /// </summary>
        private SHA256 SharedSha256 { get; } = SHA256.Create();

        public MainWindow()
        {
            InitializeComponent();
            DataContext = new MainWindowViewModel();
            // Every check shares this client. A request that passes the 3-second timeout is
            // cancelled and surfaces as OperationCanceledException, which each check reports as a
            // timeout. Redirects are followed, so the status code checked is the final response's.
            SharedHttpClient = new HttpClient(new HttpClientHandler
            {
                AllowAutoRedirect = true
            })
            {
                Timeout = TimeSpan.FromSeconds(3)
            };
            // The "s" format has one-second resolution, so at 500 ms the shown value changes at
            // most once per second.
            DispatcherTimer dt = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(500) };
            dt.Tick += (_, _) =>
            {
                string sCurrentTime = DateTime.Now.ToString("s");
                byte[] bHash = SharedSha256.ComputeHash(Encoding.UTF8.GetBytes(sCurrentTime + Environment.CommandLine));
                // SHA-256 gives 32 bytes, shown as 64 hex digits once the dashes are stripped;
                // only the first 8 are kept and lower-cased. Because the command line goes into
                // the hash, the same second can show different tags for different launch
                // arguments.
                string sHashString = BitConverter.ToString(bHash).Replace("-", string.Empty).Substring(0, 8).ToLowerInvariant();
                TypedViewModel.TimeStampDisplay = $"{sHashString} // {sCurrentTime}";
            };
            dt.Start();

            // The first greeting appears at once; the first tick, 4 s later, moves on to index 1.
            WelcomeTextBlock.Text = WelcomeMessages[0].Item1;
            WelcomeTextBlock.FontFamily = new FontFamily(WelcomeMessages[0].Item2);

            DispatcherTimer ot = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(4) };
            ot.Tick += async (_, e) =>
            {
                // The index wraps with the modulo: there are 21 greetings, so index 20 becomes (20
                // + 1) % 21 = 0.
                _welcomeMessageIndex = (_welcomeMessageIndex + 1) % WelcomeMessages.Length;

                Dispatcher.Invoke(() => ((Storyboard)Resources["WelcomeTextFadeOutStoryboard"]).Begin());
                // The fade-out gets 750 ms before the text is swapped.
                await Task.Delay(750);

                Dispatcher.Invoke(() =>
                {
                    // Text and font change while the block is hidden; the fade-in storyboard then
                    // shows the new greeting.
                    WelcomeTextBlock.Visibility = Visibility.Hidden;
                    WelcomeTextBlock.Text = WelcomeMessages[_welcomeMessageIndex].Item1;
                    WelcomeTextBlock.FontFamily = new FontFamily(WelcomeMessages[_welcomeMessageIndex].Item2);
                    WelcomeTextBlock.Visibility = Visibility.Visible;
                    ((Storyboard)Resources["WelcomeTextFadeInStoryboard"]).Begin();
                });
            };
            ot.Start();
        }

        /// <summary>
        /// This view model is kept between dialogs, so values typed earlier stay filled in unless a
        /// fresh one is made.
        /// </summary>
        private ServerAddressInputDialogViewModel DialogViewModel = new ServerAddressInputDialogViewModel();
        private string _hdfsEndpoint = string.Empty;
        private string _yarnEndpoint = string.Empty;
        private int _welcomeMessageIndex = 0;

        private readonly (string, string)[] WelcomeMessages = [
            // EA
            ("Hello!", "Segoe UI"),
            ("你好！", "Microsoft YaHei UI"),
            ("你好！", "Microsoft JhengHei UI"),
            ("こんにちは！", "Yu Gothic UI"),
            ("안녕하세요!", "Malgun Gothic"),
            ("สวัสดี!", "Leelawadee UI"),
            // EU
            ("Bonjour!", "Segoe UI"),
            ("Hallo!", "Segoe UI"),
            ("Ciao!", "Segoe UI"),
            ("¡Hola!", "Segoe UI"),
            ("Γειά σου!", "Segoe UI"),
            ("Hallå!", "Segoe UI"),
            ("Hej!", "Segoe UI"),
            ("Ahoj!", "Segoe UI"),
            ("Привет!", "Segoe UI"),
            ("Привіт!", "Segoe UI"),
            ("Сайн уу?", "Segoe UI"),
            // Others
            ("!مرحبًا", "Segoe UI"),
            ("!ياخشىمۇسىز", "Segoe UI"),
            ("नमस्ते!", "Nirmala UI"),
            ("!שלום", "Segoe UI")
            ];


        /// <summary>
        /// ShowDialog blocks until the dialog closes. The dialog closes only after both ports pass
        /// its check, so the endpoints built below come from validated ports.
        /// </summary>
        private void ShowServerAddressDialog(bool overrideExisting = false)
        {
            if (overrideExisting)
            {
                // The override swaps in a new view model, so the dialog opens without the earlier
                // entries.
                DialogViewModel = new ServerAddressInputDialogViewModel();
            }
            new ServerAddressInputDialog()
            {
                DataContext = DialogViewModel,
                Owner = this
            }.ShowDialog();

            // Each endpoint is "ip:port"; a port of 9870 gives an endpoint ending in ":9870". The
            // colon means these strings are never empty after the dialog has been shown once.
            _hdfsEndpoint = $"{DialogViewModel.HdfsNodeIp}:{DialogViewModel.HdfsNodePort}";
            _yarnEndpoint = $"{DialogViewModel.YarnNodeIp}:{DialogViewModel.YarnNodePort}";
        }

        /// <summary>
        /// The six checks run one after another. Each check has its own try/catch, so a failing
        /// check marks only its own entry and sets hasFails, and the run goes on. The overall
        /// status follows from hasFails. Being async void, a call from a button handler returns at
        /// the first await, and the run continues on the UI thread.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Engine start
            bool hasFails = false;
            bool prematureTermination = false;
            try
            {
                // The setter ignores case; the header's DataTriggers in MainWindow.xaml match the
                // getter's upper-case words.
                TypedViewModel.Status = "pending";
                // Clearing first lets a rerun start from a fresh list. The steps below reach their
                // entries by index 0–5, so they depend on this order of adds.
                TypedViewModel.CheckEntries.Clear();
                TypedViewModel.CheckEntries.Add(new CheckEntry { EntryName = "环境检查" });
                TypedViewModel.CheckEntries.Add(new CheckEntry { EntryName = "确定服务器地址" });
                TypedViewModel.CheckEntries.Add(new CheckEntry { EntryName = "HDFS 连接" });
                TypedViewModel.CheckEntries.Add(new CheckEntry { EntryName = "HDFS 状态" });
                TypedViewModel.CheckEntries.Add(new CheckEntry { EntryName = "YARN 连接" });
                TypedViewModel.CheckEntries.Add(new CheckEntry { EntryName = "YARN 状态" });

                // 0. Env chk
                {
                    int entryIndex = 0;
                    TypedViewModel.CheckEntries[entryIndex].EntryStatusText = "等待...";
                    // This entry always passes after a 200 ms pause.
                    await Task.Delay(200);
                    TypedViewModel.CheckEntries[entryIndex].EntryStatusText = "完成";
                    TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Pass;
                }

                // Each short await yields to the dispatcher, so the finished entry can be drawn
                // before the next step begins.
                await Task.Delay(50);

                // 1. Server selection
                {
                    int entryIndex = 1;
                    try
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = "正在确定服务器地址...";
                        // Both endpoints are empty only before the first dialog, so later runs
                        // reuse the saved addresses; the edit button is the way to change them.
                        if (string.IsNullOrEmpty(_hdfsEndpoint) || string.IsNullOrEmpty(_yarnEndpoint))
                        {
                            ShowServerAddressDialog(true);
                        }
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = $"HDFS: {_hdfsEndpoint}{Environment.NewLine}YARN: {_yarnEndpoint}";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Pass;
                    }
                    catch (Exception ex)
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = $"错误: {ex.Message}";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Fail;
                        hasFails = true;
                    }
                }

                await Task.Delay(50);

                // 2. HDFS conn
                {
                    int entryIndex = 2;
                    try
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = "正在连接...";
                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        // The stopwatch time covers the whole request and response, not only the
                        // connect.
                        using (var response = await SharedHttpClient.GetAsync($"http://{_hdfsEndpoint}/"))
                        {
                            // A non-2xx status throws HttpRequestException, which the general
                            // catch below reports as an error.
                            response.EnsureSuccessStatusCode();
                        }
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = $"连接正常（{sw.ElapsedMilliseconds}ms）";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Pass;
                    }
                    catch (OperationCanceledException)
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = "请求超时。";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Fail;
                        hasFails = true;
                    }
                    catch (Exception ex)
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = $"错误: {ex.Message}";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Fail;
                        hasFails = true;
                    }
                }

                await Task.Delay(50);

                // 3. HDFS data
                {
                    int entryIndex = 3;
                    try
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = "正在连接...";
                        // The NameNode JMX servlet returns JSON with a "beans" array for the named
                        // bean.
                        using (var response = await SharedHttpClient.GetAsync($"http://{_hdfsEndpoint}/jmx?qry=Hadoop:service=NameNode,name=NameNodeInfo"))
                        {
                            response.EnsureSuccessStatusCode();
                            var bytes = await response.Content.ReadAsByteArrayAsync();
                            string content = Encoding.UTF8.GetString(bytes);
                            // A missing "beans" key leaves beans null, and the null-conditional
                            // reads below then give nulls. An empty array makes First() throw,
                            // which is reported as an error.
                            var beans = JObject.Parse(content)["beans"]?.Children().First();
                            string? sSoftwareVersion = beans?["SoftwareVersion"]?.ToString();
                            string? sVersion = beans?["Version"]?.ToString();
                            string? sBlockPoolId = beans?["BlockPoolId"]?.ToString();
                            string? sClusterId = beans?["ClusterId"]?.ToString();
                            // LiveNodes holds a JSON object serialized as a string, so it is
                            // parsed a second time and its properties counted; an object with two
                            // node keys gives 2. When the value is absent, "{}" gives 0.
                            int iLiveNodes = JObject.Parse(beans?["LiveNodes"]?.ToString() ?? "{}").Children().Count();
                            if (iLiveNodes < 3)
                            {
                                // The throw falls into the general catch, so the entry shows this
                                // text after the "错误" prefix and is marked failed.
                                throw new Exception($"连接成功，但未发现 3 个及以上数据节点（已发现 {iLiveNodes} 个）。");
                            }
                            TypedViewModel.CheckEntries[entryIndex].EntryStatusText = $"服务器正在运行 Hadoop {sSoftwareVersion}{Environment.NewLine}提交版本: {sVersion}{Environment.NewLine}块池 ID: {sBlockPoolId}{Environment.NewLine}集群 ID: {sClusterId}{Environment.NewLine}正在运行的数据节点: {iLiveNodes}";
                            TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Pass;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = "请求超时。";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Fail;
                        hasFails = true;
                    }
                    catch (Exception ex)
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = $"错误: {ex.Message}";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Fail;
                        hasFails = true;
                    }
                }

                await Task.Delay(50);

                // 4. YARN conn
                {
                    int entryIndex = 4;
                    try
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = "正在连接...";
                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        using (var response = await SharedHttpClient.GetAsync($"http://{_yarnEndpoint}/"))
                        {
                            response.EnsureSuccessStatusCode();
                        }
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = $"连接正常（{sw.ElapsedMilliseconds} ms）";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Pass;
                    }
                    catch (OperationCanceledException)
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = "请求超时。";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Fail;
                        hasFails = true;
                    }
                    catch (Exception ex)
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = $"错误: {ex.Message}";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Fail;
                        hasFails = true;
                    }
                }

                await Task.Delay(50);

                // 5. YARN data
                {
                    int entryIndex = 5;
                    try
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = "正在连接...";
                        // The ResourceManager bean lists node managers instead of the NameNode's
                        // data nodes.
                        using (var response = await SharedHttpClient.GetAsync($"http://{_yarnEndpoint}/jmx?qry=Hadoop:service=ResourceManager,name=RMNMInfo"))
                        {
                            response.EnsureSuccessStatusCode();
                            var bytes = await response.Content.ReadAsByteArrayAsync();
                            string content = Encoding.UTF8.GetString(bytes);
                            var beans = JObject.Parse(content)["beans"]?.Children().First();
                            // LiveNodeManagers is a JSON array held in a string, so it is parsed
                            // again and its length used; when absent, "[]" gives 0, which fails
                            // the threshold below.
                            int iLiveNodeManagers = JArray.Parse(beans?["LiveNodeManagers"]?.ToString() ?? "[]").Count;
                            if (iLiveNodeManagers < 3)
                            {
                                throw new Exception($"连接成功，但未发现 3 个及以上 nodemanager 实例（已发现 {iLiveNodeManagers} 个）。");
                            }
                            TypedViewModel.CheckEntries[entryIndex].EntryStatusText = $"正在运行的 nodemanager 实例数量: {iLiveNodeManagers}";
                            TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Pass;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = "请求超时。";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Fail;
                        hasFails = true;
                    }
                    catch (Exception ex)
                    {
                        TypedViewModel.CheckEntries[entryIndex].EntryStatusText = $"错误: {ex.Message}";
                        TypedViewModel.CheckEntries[entryIndex].Status = MainWindowViewModel.Statuses.Fail;
                        hasFails = true;
                    }
                }

                await Task.Delay(50);

                // The overall status is "fail" if any single check failed, even when the rest
                // passed.
                if (hasFails)
                {
                    TypedViewModel.Status = "fail";
                }
                else
                {
                    TypedViewModel.Status = "pass";
                }
            }
            catch (Exception ex)
            {
                if (prematureTermination)
                {
                    TypedViewModel.Status = "fail";
                }
                else
                {
                    // Only an exception that escapes the per-check handlers gets here; the status
                    // becomes "unknown" and the full exception text is shown.
                    TypedViewModel.Status = "unknown";
                    MessageBox.Show($"结果不可用。验证引擎错误：{ex}", "引擎错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // The buttons reappear after every run, including one that ended with an engine error.
            TypedViewModel.OperationButtonsVisibility = Visibility.Visible;
        }

        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The buttons stay hidden until the rerun reaches its last line, which makes them
            // visible again.
            TypedViewModel.OperationButtonsVisibility = Visibility.Collapsed;
            Window_Loaded(this, new RoutedEventArgs());
        }

        private void ButtonEditServers_Click(object sender, RoutedEventArgs e)
        {
            // The existing view model is reused, so the dialog opens filled with the current
            // addresses. Step 1 of the rerun then finds both endpoints set and does not open it
            // again.
            ShowServerAddressDialog(overrideExisting: false);
            TypedViewModel.OperationButtonsVisibility = Visibility.Collapsed;
            Window_Loaded(this, new RoutedEventArgs());
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left button is down, so other buttons are ignored.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void ButtonMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                // The 10-pixel corners and 12-pixel margin come back only in the normal state;
                // when maximized both are zero so the border fills the screen.
                WindowBorder.CornerRadius = new CornerRadius(10);
                WindowBorder.Margin = new Thickness(12);
                this.WindowState = WindowState.Normal;
            }
            else
            {
                WindowBorder.CornerRadius = new CornerRadius(0);
                WindowBorder.Margin = new Thickness(0);
                this.WindowState = WindowState.Maximized;
            }
        }

        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
