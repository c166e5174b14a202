/*
 * Holds the bindable state for a verifier window and a server settings dialog. MainWindowViewModel
 * keeps one overall test status as a Statuses value, exposes it to bindings as an upper-case
 * string, and derives the two gradient colors of a status box from it. CheckEntries holds one
 * CheckEntry per check, and each entry maps its own Statuses value to a glyph string. Each setter
 * stores the new value, then calls the base class's NotifyPropertyChanged for that property and
 * for any property computed from it, so bound derived getters are read again.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace BigDataVerifier.ViewModels
{
    /// <summary>
    /// Helper Type that will holds all check entries
    /// </summary>
    public class CheckEntry : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Status of this check entry.
        /// Shares the same status enumeration as MainWindowViewModel.
        /// </summary>
        private MainWindowViewModel.Statuses _status;

        /// <summary>
        /// Controls status of a particular check entry block.
        /// References _status member variable.
        /// </summary>
        public MainWindowViewModel.Statuses Status
        {
            // A new CheckEntry starts as Pending until Status is assigned, because Pending is the
            // first enum member and so the field's default value.
            get => _status;
            // Notifications are raised on every assignment, even when the value is unchanged.
            set
            {
                _status = value;

                NotifyPropertyChanged(nameof(Status));
                // StatusGlyph has no setter and is computed from Status, so without this second
                // notification a bound glyph would keep showing the old status.
                NotifyPropertyChanged(nameof(StatusGlyph));
            }
        }

        /// <summary>
        /// Returns a unicode-based glyph for binding.
        /// </summary>
        public string StatusGlyph
        {
            get
            {
                // Each named Statuses member maps to its own glyph string, and Unknown shares its
                // glyph with any value outside the four named members.
                switch (Status)
                {
                    case MainWindowViewModel.Statuses.Pending:
                        {
                            return "\xE8B5";
                        }

                    case MainWindowViewModel.Statuses.Fail:
                        {
                            return "\xE001";
                        }

                    case MainWindowViewModel.Statuses.Pass:
                        {
                            return "\xE92D";
                        }

                    case MainWindowViewModel.Statuses.Unknown:
                    // Default also catches integers cast to Statuses that name no member, so the
                    // getter always returns a string.
                    default:
                        {
                            return "\xE8FD";
                        }
                }
            }
        }

        /// <summary>
        /// Name of the entry item.
        /// </summary>
        private string _entryName = string.Empty;

        public string EntryName
        {
            get => _entryName;
            set
            {
                _entryName = value;
                NotifyPropertyChanged(nameof(EntryName));
            }
        }

        /// <summary>
        /// Status of the entry.
        /// </summary>
        private string _entryStatusText = string.Empty;
        /// <summary>
        /// Free text shown for the entry; it is separate from Status and does not change when
        /// Status changes.
        /// </summary>
        public string EntryStatusText
        {
            get => _entryStatusText;
            set
            {
                _entryStatusText = value;
                NotifyPropertyChanged(nameof(EntryStatusText));
            }
        }
    }

    /// <summary>
    /// Its nested Statuses enum is also the type CheckEntry uses, so a new member affects the
    /// switches in both classes, which send unmatched values to their default branches.
    /// </summary>
    public class MainWindowViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// App version
        /// </summary>
        public string Version => $"{App.AppVersion}{(App.IsBeta ? "-beta" : "-rel")}";

        /// <summary>
        /// Determines the status of testing
        /// </summary>
        public enum Statuses
        {
            /// <summary>
            /// Pending has the value zero, so it is the default of any Statuses field that is never
            /// initialized, such as the one in CheckEntry.
            /// </summary>
            Pending,
            Fail,
            Pass,
            Unknown
        }

        /// <summary>
        /// Testing status
        /// </summary>
        private Statuses _status = Statuses.Unknown;
        /// <summary>
        /// The enum is exposed as a string: the getter returns the stored value in upper case, and
        /// the setter parses text case-insensitively, so setting "Pass" or "pass" both read back as
        /// "PASS".
        /// </summary>
        public string Status
        {
            get
            {
                switch (_status)
                {
                    case Statuses.Pending:
                        {
                            return "PENDING";
                        }
                    case Statuses.Fail:
                        {
                            return "FAIL";
                        }
                    case Statuses.Pass:
                        {
                            return "PASS";
                        }
                    default:
                        {
                            return "UNKNOWN";
                        }
                }
            }
            set
            {
                // Any other text, for example "passed" or an empty string, is stored as Unknown,
                // so reading Status then gives "UNKNOWN" rather than the text that was set.
                switch (value.ToLowerInvariant())
                {
                    case "pending":
                        {
                            _status = Statuses.Pending;
                            break;
                        }
                    case "fail":
                        {
                            _status = Statuses.Fail;
                            break;
                        }
                    case "pass":
                        {
                            _status = Statuses.Pass;
                            break;
                        }
                    default:
                        {
                            _status = Statuses.Unknown;
                            break;
                        }
                }

                // Both gradient colors are computed from _status, so they are notified along with
                // Status; without these calls the status box would keep its previous colors.
                NotifyPropertyChanged(nameof(Status));
                NotifyPropertyChanged(nameof(StatusBoxBackgroundGradientStopColor1));
                NotifyPropertyChanged(nameof(StatusBoxBackgroundGradientStopColor2));
            }
        }

        /// <summary>
        /// First gradient stop color of the status box, depending on _status
        /// </summary>
        public Color StatusBoxBackgroundGradientStopColor1
        {
            get
            {
                // Pass, for example, gives DarkGreen here and ForestGreen for the second stop;
                // Unknown and unmatched values give DarkSlateGray and SlateGray.
                switch (_status)
                {
                    case Statuses.Pending:
                        {
                            return Colors.DodgerBlue;
                        }

                    case Statuses.Fail:
                        {
                            return Colors.Maroon;
                        }

                    case Statuses.Pass:
                        {
                            return Colors.DarkGreen;
                        }
                    case Statuses.Unknown:
                    default:
                        {
                            return Colors.DarkSlateGray;
                        }
                }
            }
        }

        /// <summary>
        /// Second stop of the same gradient, switching on the same _status values as the first, so
        /// both switches need a case for any added status.
        /// </summary>
        public Color StatusBoxBackgroundGradientStopColor2
        {
            get
            {
                switch (_status)
                {
                    case Statuses.Pending:
                        {
                            return Colors.DeepSkyBlue;
                        }

                    case Statuses.Fail:
                        {
                            return Colors.Crimson;
                        }

                    case Statuses.Pass:
                        {
                            return Colors.ForestGreen;
                        }
                    case Statuses.Unknown:
                    default:
                        {
                            return Colors.SlateGray;
                        }
                }
            }
        }

        /// <summary>
        /// Holds check entries
        /// </summary>
        private ObservableCollection<CheckEntry> _checkEntries = new ObservableCollection<CheckEntry>();
        public ObservableCollection<CheckEntry> CheckEntries
        {
            get => _checkEntries;
            // This notification covers only replacement of the whole collection; items added to or
            // removed from the existing collection are reported by the ObservableCollection
            // itself.
            set
            {
                _checkEntries = value;
                NotifyPropertyChanged(nameof(CheckEntries));
            }
        }

        /// <summary>
        /// Controls visibility for action buttons (Start, Stop)
        /// </summary>
        private Visibility _operationButtonsVisibility = Visibility.Collapsed;
        /// <summary>
        /// Starts Collapsed, so the buttons take no layout space until a caller sets another
        /// Visibility.
        /// </summary>
        public Visibility OperationButtonsVisibility
        {
            get => _operationButtonsVisibility;
            set
            {
                _operationButtonsVisibility = value;
                NotifyPropertyChanged(nameof(OperationButtonsVisibility));
            }
        }

        /// <summary>
        /// Time stamp text for display
        /// </summary>
        private string _timeStampDisplay = string.Empty;
        /// <summary>
        /// Holds already-formatted text; no time value is formatted in this class.
        /// </summary>
        public string TimeStampDisplay
        {
            get => _timeStampDisplay;
            set
            {
                _timeStampDisplay = value;
                NotifyPropertyChanged(nameof(TimeStampDisplay));
            }
        }
    }

    /// <summary>
    /// Connection settings are kept as strings with preset defaults, so bound text boxes can write
    /// them directly; nothing here checks that an address or port is well formed.
    /// </summary>
    public class ServerAddressInputDialogViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Determines HDFS name node IP address
        /// </summary>
        private string _hdfsNodeIp = "192.168.100.100";
        public string HdfsNodeIp
        {
            get => _hdfsNodeIp;
            set
            {
                _hdfsNodeIp = value;
                NotifyPropertyChanged(nameof(HdfsNodeIp));
            }
        }

        /// <summary>
        /// Determines HDFS name node port number 
        /// </summary>
        private string _hdfsNodePort = "9870";
        public string HdfsNodePort
        {
            get => _hdfsNodePort;
            set
            {
                _hdfsNodePort = value;
                NotifyPropertyChanged(nameof(HdfsNodePort));
            }
        }

        /// <summary>
        /// Determines IP address of YARN's resourcemanager
        /// </summary>
        private string _yarnNodeIp = "192.168.100.101";
        public string YarnNodeIp
        {
            get => _yarnNodeIp;
            set
            {
                _yarnNodeIp = value;
                NotifyPropertyChanged(nameof(YarnNodeIp));
            }
        }

        /// <summary>
        /// Determines port number of YARN's resourcemanager
        /// </summary>
        private string _yarnNodePort = "8088";
        public string YarnNodePort
        {
            get => _yarnNodePort;
            set
            {
                _yarnNodePort = value;
                NotifyPropertyChanged(nameof(YarnNodePort));
            }
        }
    }
}
