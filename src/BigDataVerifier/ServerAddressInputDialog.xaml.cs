/*
 * Collects the HDFS and YARN node addresses and ports into the view model set as DataContext,
 * which the caller reads after ShowDialog returns. A timer fades the OK button's label through a
 * list of words for "confirm" every 4 seconds. The window refuses every close request until
 * Button_Click has checked both ports and set the close flag. After that the fade-out plays and
 * the window closes.
 */
using BigDataVerifier.ViewModels;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace BigDataVerifier
{
    /// <summary>
    /// ServerAddressInputDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ServerAddressInputDialog : Window
    {
        public ServerAddressInputDialog()
        {
            InitializeComponent();

            // The first word shows at once; the timer's first tick, 4 s later, moves on to index
            // 1.
            OkButtonTextBlock.Text = OkMessages[0].Item1;
            OkButtonTextBlock.FontFamily = new FontFamily(OkMessages[0].Item2);

            DispatcherTimer ot = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(4) };
            ot.Tick += async (_, e) =>
            {
                // There are 21 entries, so index 20 wraps to (20 + 1) % 21 = 0.
                _okMessageIndex = (_okMessageIndex + 1) % OkMessages.Length;

                Dispatcher.Invoke(() => ((Storyboard)Resources["OkButtonTextFadeOutStoryboard"]).Begin());
                // The fade-out gets 750 ms before the label is swapped.
                await System.Threading.Tasks.Task.Delay(750);

                Dispatcher.Invoke(() =>
                {
                    OkButtonTextBlock.Visibility = Visibility.Hidden;
                    OkButtonTextBlock.Text = OkMessages[_okMessageIndex].Item1;
                    OkButtonTextBlock.FontFamily = new FontFamily(OkMessages[_okMessageIndex].Item2);
                    OkButtonTextBlock.Visibility = Visibility.Visible;
                    ((Storyboard)Resources["OkButtonTextFadeInStoryboard"]).Begin();
                });
            };
            ot.Start();
            // The timer would otherwise keep ticking on the closed dialog and keep it alive.
            Closed += (_, _) => ot.Stop();
        }

        /// <summary>
        /// Window_Closing reads this flag. Only Button_Click sets it, after both ports pass, so any
        /// other close request is cancelled.
        /// </summary>
        private bool _allowWindowClose = false;
        private int _okMessageIndex = 0;

        private readonly (string, string)[] OkMessages = [
            ("OK", "Segoe UI"),
            ("确定", "Microsoft YaHei UI"),
            ("確認", "Microsoft JhengHei UI"),
            ("完了", "Yu Gothic UI"),
            ("확인", "Malgun Gothic"),
            ("ยืนยัน", "Leelawadee UI"),
            // EU
            ("Confirmer", "Segoe UI"),
            ("Bestätigen", "Segoe UI"),
            ("Conferma", "Segoe UI"),
            ("Confirme", "Segoe UI"),
            ("Επιβεβαίωση", "Segoe UI"),
            ("Bekräfta", "Segoe UI"),
            ("Bekræft", "Segoe UI"),
            ("Potvrdiť", "Segoe UI"),
            ("Подтвердить", "Segoe UI"),
            ("Підтвердити", "Segoe UI"),
            ("Баталгаажуулах", "Segoe UI"),
            // Others
            ("تأكيد", "Segoe UI"),
            ("جەزملەشتۈرۈش", "Segoe UI"),
            ("पुष्टि करें", "Nirmala UI"),
            ("אישור", "Segoe UI")
            ];

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Without the expected view model the click does nothing, and the dialog stays open.
            if (!(DataContext is ServerAddressInputDialogViewModel vm))
            {
                return;
            }
            // A port must parse as an int from 1 to 65534: "8088" passes, while "0", "70000" or
            // "abc" shake the button and keep the dialog open. The YARN port is checked only after
            // the HDFS port passes.
            if (!int.TryParse(vm.HdfsNodePort, out int hdfsPortInt) || hdfsPortInt <= 0 || hdfsPortInt >= 65535)
            {
                (Resources["ButtonShakeStoryboard"] as Storyboard)?.Begin();
                return;
            }
            if (!int.TryParse(vm.YarnNodePort, out int yarnPortInt) || yarnPortInt <= 0 || yarnPortInt >= 65535)
            {
                (Resources["ButtonShakeStoryboard"] as Storyboard)?.Begin();
                return;
            }
            // The flag is set before Close so that Window_Closing lets this close through.
            _allowWindowClose = true;
            if (Resources["WindowFadeOutStoryboard"] is Storyboard animation)
            {
                // When the storyboard exists, Close waits for the fade-out to complete; otherwise
                // the window closes at once.
                animation.Completed += (_, _) => Close();
                animation.Begin();
            }
            else
            {
                Close();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_allowWindowClose)
            {
                e.Cancel = true;
            }
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
