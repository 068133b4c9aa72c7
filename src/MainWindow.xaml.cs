/*
 * Lets the user choose how to reach an RFID reader and test or save that choice. The options are
 * serial, Bluetooth, USB, I2C, UDP or TCP, an optional PCan flag, frequency, protocol, auto-off
 * and tag mask. The window's controls are the only live store of these values: CurrentSettings
 * builds a ReaderConnectionSettings from them or writes one back into them, with m_LoadingValues
 * muting change checks while it writes. Checks start through m_ReaderChecker, whose status and
 * result events may arrive on another thread and are re-invoked on the UI thread. A result updates
 * the controls and saves them. Profile state comes from comparing the controls with
 * m_LoadedProfile and is shown by an icon whose Tag holds NEW, MOD or nothing. A background thread
 * fetches the latest version text and makes the info button blink when it is newer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.ReaderCheck;
using microsensys.DevTools.Communication.ReaderCheck.Parameters;
using microsensys.DevTools.Converter;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using jalneLia.HelpControls;
using jalneLia.Utils;

namespace jalneLia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// APP_NAME names the trace log in the constructor; APP_VERSION is traced there and
        /// compared part by part with the online version in GetLatestVersionOnline.
        /// </summary>
        public const string APP_NAME = "sydaRel® CONNECTIONtool";
        public const string APP_VERSION = "1.1.9";

        #region members

        /// <summary>
        /// Created in Window_Loaded rather than in the constructor, and disposed in Window_Closing;
        /// every connection check is started through this object and reports back through its
        /// StatusChanged and ResultChanged events.
        /// </summary>
        private ReaderChecker m_ReaderChecker;
        /// <summary>
        /// Raised only by the IsEditProfileNameActive setter, when name editing ends with text that
        /// differs from the current label; the constructor attaches MainWindow_ProfileNameEdit to
        /// it.
        /// </summary>
        private delegate void ProfileNameEditEventHandler(string _newName);
        private event ProfileNameEditEventHandler ProfileNameEdit;

        /// <summary>
        /// True after the AUTO button and false after Test. It decides whether a result overwrites
        /// the frequency, port and protocol controls, whether a retry passes 255 or the selected
        /// protocol and interface, and whether the overlay offers a new port after failures.
        /// </summary>
        private volatile bool m_IsAutoDetectPressed;

        /// <summary>
        /// Has no control of its own: it is filled from loaded settings or a check result, and
        /// Button_Save_Click may overwrite it before saving.
        /// </summary>
        private UInt32 m_Baudrate;
        /// <summary>
        /// The saved profile that the controls are compared with in CheckModifiedProfile; while it
        /// is null no comparison is made and the status icon keeps whatever state it was given
        /// directly.
        /// </summary>
        private ReaderConnectionSettings m_LoadedProfile;
        /// <summary>
        /// Set for the duration of the CurrentSettings setter. Every control write there can fire a
        /// change handler that calls CheckModifiedProfile, and the flag makes that call return at
        /// once, so a half-written set of values is never compared with the profile.
        /// </summary>
        private volatile bool m_LoadingValues;

        /// <summary>
        /// Set when the window closes; the download loop in GetLatestVersionOnline checks it before
        /// every read and stops without flagging an update.
        /// </summary>
        private bool m_dispose;

        /// <summary>
        /// These three are written by the update-check thread; Button_Information_Click passes the
        /// two texts to the info dialog only when this flag is true.
        /// </summary>
        private bool m_IsUpdateOnlineAvailable;
        private string m_LatestOnlineVersion;
        private string m_LatestOnlineVersion_ReleaseNotes;
        #endregion

        #region constructor/MainWindow-handler

        /// <summary>
        /// Wires UI events, sets the static texts and starts the online version check. Creating the
        /// reader checker and loading the saved settings are left to Window_Loaded.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Collapsed and Expanded share one handler, which branches on the expander's
            // IsExpanded, so both directions must be subscribed.
            this.expander_Advanced.Collapsed += Expander_Advanced_Expanded;
            this.expander_Advanced.Expanded += Expander_Advanced_Expanded;
            this.expander_Settings.Collapsed += Expander_Settings_Expanded;
            this.expander_Settings.Expanded += Expander_Settings_Expanded;


            Tracer.Initialize(APP_NAME);
            Tracer.WriteLine("App version: " + APP_VERSION);
            // NONE clears the status icon's image, tag and tooltip, so the window starts with no
            // profile state shown.
            CurrentProfileStatus = ProfileStatus.NONE;


            this.label_Info.Text = "This software is used to define the connection settings to use with your RFID Reader. Once this are defined, you could use our Software without worrying about this.";
            this.label_InfoAuto.Text = "Using AUTO button, the software will automatically try to detect the configuration for your Contoso RFID Reader.";
            this.label_InfoOptions.Text = "Using Options button, you can choose the different settings, and even save some Profiles, very usefull in case that you have different readers with different connection settings.";

            // Starts hidden; ShowDescription shows it again only while both expanders are
            // collapsed.
            this.label_GeneralInfo.Visibility = System.Windows.Visibility.Collapsed;
            this.label_GeneralInfo.Text = "Using this software you can choose the connection settings of your Contoso RFID Reader, and therefore use this settings with our Software.\n" +
                                          "Once this settings are configured, you would not need this software as long as the connection settings of your Reader are the same";
            this.label_expander_Advanced.Text = "Expanding this section, you can change the communication Protocol, the AutoOff value as well as select the transponder types that the software should try to communicate with";
            this.label_expander_Advanced.FontSize = 12;

            profileEditControl.ProfileNameSelected += ProfileEditControl_ProfileNameSelected;
            maskControl.MaskChanged += MaskControl_MaskChanged;

            ProfileNameEdit += MainWindow_ProfileNameEdit;

            this.button_AutoDetect.Focus();
            Tracer.WriteLine("Main Window initialized");

            // The check runs on its own background thread, so startup does not wait for the
            // network.
            StartUpdateAvailableCheck();
        }

        /// <summary>
        /// The order matters here. The checker and its handlers exist before anything can start a
        /// check. The NIC list is filled before the saved settings are written, so LocalIpAddr can
        /// set the combo box text. The profile state is decided only after the controls hold the
        /// saved values.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_ReaderChecker = new ReaderChecker();
            m_ReaderChecker.StatusChanged += ReaderCheck_StatusChanged;
            m_ReaderChecker.ResultChanged += ReaderCheck_ResultChanged;
            Tracer.WriteLine("ReaderCheck class initialized");

            checkingControl.RetryPressed += CheckingControl_RetryPressed;
            checkingControl.CancelPressed += CheckingControl_CancelPressed;
            Tracer.WriteLine("CheckingControl initialized");

            ReaderConnectionSettings readerSetting = ReaderConnectionSettings.Load();
            Tracer.WriteLine("Settings loaded");

            // The box is enabled only with more than one address, so a single address is used
            // without offering a choice.
            List<IPAddress> allIps = GetAllIPAddresses();
            this.comboBox_IpNIC.Items.Clear();
            foreach (IPAddress ip in allIps)
            {
                this.comboBox_IpNIC.Items.Add(ip.ToString());
            }
            this.comboBox_IpNIC.SelectedIndex = 0;
            this.comboBox_IpNIC.IsEnabled = this.comboBox_IpNIC.Items.Count > 1;

            // Writing the settings replaces any control defaults, including the profile label that
            // ProfileName reads just below.
            this.CurrentSettings = readerSetting;
            Tracer.WriteLine("Updated controls using settings");

            // A saved name that is not among the stored profiles is marked NEW. A name that is
            // stored makes the just-loaded settings the comparison base, and CheckModifiedProfile
            // then sets NONE or MODIFIED.
            if (!String.IsNullOrEmpty(ProfileName))
            {
                if (!GetIsProfileNameUsed(ProfileName))
                {
                    CurrentProfileStatus = ProfileStatus.NEW;
                }
                else
                {
                    m_LoadedProfile = readerSetting;
                }
            }
            CheckModifiedProfile();

            // The Save button, which stores settings without a test, is shown only when
            // Platform.IsMSSComputer is true.
            if (Platform.IsMSSComputer)
            {
                button_Save.Visibility = System.Windows.Visibility.Visible;
                label_Separator.Visibility = System.Windows.Visibility.Visible;
                Tracer.WriteLine("MSSComputer -> Show Save button");
            }

            Tracer.WriteLine("Main Window loaded");
        }

        /// <summary>
        /// Collects the IPv4 unicast addresses of Ethernet and Wi-Fi interfaces that are up.
        /// Interfaces that are down pass the outer test but add nothing, because the inner test
        /// also requires Up. Each address is rebuilt from its bytes. The list keeps the order in
        /// which the interfaces are enumerated and is empty when no interface qualifies.
        /// </summary>
        public static List<IPAddress> GetAllIPAddresses()
        {
            List<IPAddress> allIps = new List<IPAddress>();

            foreach (System.Net.NetworkInformation.NetworkInterface Interface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (Interface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                    Interface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    if (Interface.OperationalStatus == OperationalStatus.Up ||
                        Interface.OperationalStatus == OperationalStatus.Down)
                    {
                        IPInterfaceProperties iPInterfaceProperties = Interface.GetIPProperties();
                        foreach (var ip in iPInterfaceProperties.UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork &&
                                Interface.OperationalStatus == OperationalStatus.Up)
                            {
                                allIps.Add(new IPAddress(ip.Address.GetAddressBytes()));
                            }
                        }
                    }
                }
            }
            return allIps;
        }

        /// <summary>
        /// m_dispose is set before anything is disposed so the download loop can stop. Tracer is
        /// disposed last because the lines above still write to it.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_dispose = true;
            if (m_ReaderChecker != null) m_ReaderChecker.Dispose();
            Tracer.WriteLine("Disposed");
            Tracer.Dispose();
        }

        /// <summary>
        /// Return or Escape ends profile-name editing, and both keep the typed name, because
        /// leaving edit mode raises ProfileNameEdit when the text changed. Escape is also forwarded
        /// to the checking overlay while it is visible.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (IsEditProfileNameActive && (e.Key == Key.Return || e.Key == Key.Escape))
            {
                IsEditProfileNameActive = false;
            }
            if (IsCheckingControlActive && e.Key == Key.Escape)
            {
                checkingControl.PerformEscape();
            }
        }

        /// <summary>
        /// Applies a name typed in the profile box. An empty name clears the profile and sets NONE.
        /// A name that is not stored becomes a NEW profile with no comparison base. A stored name
        /// asks the user what to do. YES loads that profile's settings into the controls and uses
        /// it as the base. NO keeps the controls and only uses it as the base, so
        /// CheckModifiedProfile shows any difference as MODIFIED. CANCEL leaves the previous name.
        /// If the dialog returns false, the name is treated as a new profile.
        /// </summary>
        void MainWindow_ProfileNameEdit(string _newName)
        {
            Tracer.WriteLine("ProfileNameEdit EventHandler");

            if (!String.IsNullOrEmpty(_newName))
            {
                if (GetIsProfileNameUsed(_newName))
                {
                    Tracer.WriteLine("New profile name already exists");
                    // Loaded before the dialog so that both the YES and the NO branches can use
                    // it.
                    ReaderConnectionSettings profile = ReaderConnectionSettings.LoadProfile(_newName);

                    ProfileNameExistsWindow win = new ProfileNameExistsWindow();
                    win.Owner = this;
                    if ((bool)win.ShowDialog())
                    {
                        switch (win.SelectedOption)
                        {
                            case DialogResults.CANCEL:
                                Tracer.WriteLine("Cancel edit");
                                return;

                            case DialogResults.YES:
                                Tracer.WriteLine("Load settings and profile");
                                CurrentSettings = profile;
                                m_LoadedProfile = profile;
                                break;

                            case DialogResults.NO:
                                Tracer.WriteLine("Load only profile");
                                m_LoadedProfile = profile;
                                break;
                        }
                        ProfileName = _newName;
                        CheckModifiedProfile();
                        return;
                    }
                }
                ProfileName = _newName;
                m_LoadedProfile = null;
                CurrentProfileStatus = ProfileStatus.NEW;
                Tracer.WriteLine("New profile name set");
            }
            else
            {
                ProfileName = "";
                m_LoadedProfile = null;
                CurrentProfileStatus = ProfileStatus.NONE;
                Tracer.WriteLine("No profile name selected");
            }
        }

        #endregion

        #region ReaderCheck-events

        /// <summary>
        /// Shows a check result and saves the current settings. A call from another thread
        /// re-invokes this same method synchronously on the UI thread and does nothing else. In
        /// AUTO mode the result's frequency, port type and protocol replace the controls, the
        /// profile is dropped and PCan is cleared. In both modes the controls are then saved as
        /// they stand, with the result's baudrate. Exceptions are only traced.
        /// </summary>
        private void ReaderCheck_ResultChanged(ResultInfo _result)
        {
            // A null result is ignored entirely, on any thread.
            if (_result != null)
            {
                try
                {
                    if (!this.Dispatcher.Thread.Equals(Thread.CurrentThread))
                    {
                        this.Dispatcher.Invoke(new ReaderChecker.ResultChangedEventHandler(ReaderCheck_ResultChanged), _result);
                    }
                    else
                    {
                        Tracer.WriteLine("ResultChanged EventHandler");
                        checkingControl.SetResult(_result);
                        Baudrate = _result.Baudrate;

                        if (m_IsAutoDetectPressed)
                        {
                            Tracer.WriteLine("Autodetect result");

                            // The AutoOff setter selects the combo item whose content is "7" or,
                            // without such an item, types 7 into the box.
                            AutoOff = 0x7;
                            // The InterfaceType setter maps any code other than 125 or 868,
                            // including 0xFF, to the HF radio; the block below then chooses the
                            // frequency from the protocol in that case.
                            InterfaceType = _result.Frequency;
                            PortType = _result.PortType;
                            ProfileName = "";
                            ProtocolType = _result.Protocol;
                            // With frequency 0xFF the protocol decides: 2, 3 and 4098 give 1356,
                            // and anything else gives 868. For example, protocol 3 selects the HF
                            // radio and protocol 4 selects UHF.
                            if (_result.Frequency == 0xFF)
                            {
                                switch (_result.Protocol)
                                {
                                    case 2:
                                    case 3:
                                    case 4098: InterfaceType = 1356; break;
                                    default: InterfaceType = 868; break;
                                }
                            }

                            IsPCanReader = false;
                            m_LoadedProfile = null;
                            CurrentProfileStatus = ProfileStatus.NONE;
                        }// IsAutoDetectPressed

                        // CurrentSettings builds a fresh object from the controls, so this saves
                        // exactly what the window shows, in Test mode as well as AUTO mode.
                        CurrentSettings.Save();
                        CurrentProfileStatus = ProfileStatus.NONE;
                        Tracer.WriteLine("Settings saved");
                    }
                }
                catch (Exception ex)
                {
                    Tracer.WriteLine(ex.ToString());
                    Tracer.WriteLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Updates the checking overlay from checker status. Calls from other threads are
        /// re-invoked on the UI thread. While CHECKING, text appears only once the no-answer
        /// counter reaches 3. FAILED replaces the progress display with the failure text. In AUTO
        /// mode both cases also offer a new port selection. Other statuses are only traced.
        /// </summary>
        private void ReaderCheck_StatusChanged(StatusEventArgs _status)
        {
            try
            {
                if (!this.Dispatcher.Thread.Equals(Thread.CurrentThread))
                {
                    this.Dispatcher.Invoke(new ReaderChecker.StatusEventHandler(ReaderCheck_StatusChanged), _status);
                }
                else
                {
                    Tracer.WriteLine("StatusChanged EventHandler");
                    Tracer.WriteLine(_status.ToString());

                    switch (_status.Status)
                    {
                        case CheckStatus.CHECKING:
                            if (m_ReaderChecker.NoAnswerCounter >= 3)
                            {
                                checkingControl.SetStatusText("No answer received.\nTrying again. Attempt: " + m_ReaderChecker.NoAnswerCounter);
                                if (m_IsAutoDetectPressed)
                                {
                                    checkingControl.ShowNewPortSelection();
                                }
                            }
                            break;

                        case CheckStatus.FAILED:
                            checkingControl.SetStatusText(_status.StatusString);
                            checkingControl.ShowFailedInsteadProgress();
                            if (m_IsAutoDetectPressed)
                            {
                                checkingControl.ShowNewPortSelection();
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Checks for null because the checker exists only after Window_Loaded.
        /// </summary>
        private void CheckingControl_CancelPressed()
        {
            Tracer.WriteLine("CancelPressed EventHandler");
            if (m_ReaderChecker != null) m_ReaderChecker.Cancel();
        }

        /// <summary>
        /// Retries a serial or Bluetooth check on a port chosen in the overlay. The profile is
        /// dropped and the chosen port is written to the controls. A port number that is not a
        /// short stops the control update inside the try, but the check still starts with the raw
        /// prefix and number joined, for example "COM" and "7" give "COM7". AUTO mode passes 255
        /// for protocol and interface, as the AUTO button does; Test mode passes the selected
        /// radios.
        /// </summary>
        private void CheckingControl_RetryPressed(string _portPrefix, string _portNumber, bool _isBT)
        {
            Tracer.WriteLine("RetryPressed EventHandler");

            try
            {
                ProfileName = "";
                m_LoadedProfile = null;
                CurrentProfileStatus = ProfileStatus.NONE;

                PortPrefix = _portPrefix;
                PortNumber = Int16.Parse(_portNumber);
            }
            catch { }

            if (m_IsAutoDetectPressed)
            {
                m_ReaderChecker.StartCheckingSER(255, 255, _portPrefix + _portNumber, _isBT);
            }
            else
            {
                m_ReaderChecker.StartCheckingSER(ProtocolType,
                                                 InterfaceType,
                                                 _portPrefix + _portNumber,
                                                 _isBT);
            }
            Tracer.WriteLine("Start checking");
        }

        #endregion

        #region connection properties

        /// <summary>
        /// The getter builds a new object on every read, so changing the returned object never
        /// touches the controls. Each value passes through its property's parsing and defaults: an
        /// unreadable auto-off reads 0, port number 1, ports 65535, I2C address 0xC0 and PCan
        /// addresses 0.
        /// </summary>
        public ReaderConnectionSettings CurrentSettings
        {
            get
            {
                ReaderConnectionSettings settings = new ReaderConnectionSettings();

                settings.AutoOff = this.AutoOff;
                settings.Baudrate = this.Baudrate;
                settings.InterfaceType = this.InterfaceType;
                settings.PortNumber = this.PortNumber;
                settings.PortPrefix = this.PortPrefix;
                settings.PortType = this.PortType;
                settings.ProfileName = this.ProfileName;
                settings.ProtocolType = this.ProtocolType;
                settings.TagSystem = this.SystemMask;
                settings.IsPCanReader = this.IsPCanReader;
                settings.LocalPCanAddr = this.LocalPCanAddr;
                settings.RemotePCanAddr = this.RemotePCanAddr;
                settings.IsUdpReader = this.IsUdpReader;
                settings.IsTcpReader = this.IsTcpReader;
                settings.LocalIpAddr = this.LocalIpAddr;
                settings.LocalPort = this.LocalPort;
                settings.RemoteIpAddr = this.RemoteIpAddr;
                settings.RemotePort = this.RemotePort;
                settings.I2C_Address = this.I2C_Address;

                return settings;
            }
            // Writes a settings object into the controls. InterfaceType is written before
            // ProtocolType because a frequency change runs SelectDefaultProtocol, and the later
            // write restores the stored protocol. PortType comes before IsPCanReader because the
            // port-type handler sets or clears the PCan box. PortPrefix comes before PortNumber
            // because a prefix change rebuilds the number list.
            set
            {
                m_LoadingValues = true;

                this.AutoOff = value.AutoOff;
                this.Baudrate = value.Baudrate;
                this.InterfaceType = value.InterfaceType;
                // A prefix that contains digits carries the port number itself, and
                // value.PortNumber is then ignored. For example "COM12" has its digits removed to
                // give "COM", which selects that item, and replacing "COM" in "COM12" leaves 12.
                // An empty prefix falls back to COM1.
                if (value.PortPrefix.Length > 0)
                {
                    Regex digits = new Regex(@"[\d]+");
                    if (digits.IsMatch(value.PortPrefix))
                    {
                        this.PortPrefix = digits.Replace(value.PortPrefix, "");
                        // The prefix read back here is the one the combo box actually selected,
                        // which is the first item when no item matched the stripped text.
                        this.PortNumber = Int16.Parse(value.PortPrefix.Replace(this.PortPrefix, ""));
                    }
                    else
                    {
                        this.PortPrefix = value.PortPrefix;
                        this.PortNumber = value.PortNumber;
                    }
                }
                else
                {
                    this.PortPrefix = "COM";
                    this.PortNumber = 1;
                }
                this.PortType = value.PortType;
                this.ProfileName = value.ProfileName;
                this.ProtocolType = value.ProtocolType;
                this.SystemMask = value.TagSystem;
                this.IsPCanReader = value.IsPCanReader;
                this.LocalPCanAddr = value.LocalPCanAddr;
                this.RemotePCanAddr = value.RemotePCanAddr;
                this.IsUdpReader = value.IsUdpReader;
                this.IsTcpReader = value.IsTcpReader;
                this.LocalPort = value.LocalPort;
                this.LocalIpAddr = value.LocalIpAddr;
                this.RemoteIpAddr = value.RemoteIpAddr;
                this.RemotePort = value.RemotePort;
                this.I2C_Address = value.I2C_Address;

                m_LoadingValues = false;
            }
        }

        /// <summary>
        /// The getter parses the combo text as a byte and reads 0 when that fails. In the setter,
        /// 0xFF selects the last item. Any other value selects the item whose text equals it, or is
        /// typed into the box when no item matches.
        /// </summary>
        byte AutoOff
        {
            get
            {
                byte value = 0;
                Byte.TryParse(this.comboBox_AutoOff.Text, out value);
                return value;
            }
            set
            {
                if (value == 0xFF)
                {
                    this.comboBox_AutoOff.SelectedIndex = this.comboBox_AutoOff.Items.Count - 1;
                    return;
                }

                foreach (var item in this.comboBox_AutoOff.Items)
                {
                    if ((string)(item as ComboBoxItem).Content == String.Format("{0}", value))
                    {
                        this.comboBox_AutoOff.SelectedItem = item;
                        return;
                    }
                }
                this.comboBox_AutoOff.Text = String.Format("{0}", value);
            }
        }

        /// <summary>
        /// Plain wrapper over m_Baudrate; no control shows this value.
        /// </summary>
        uint Baudrate
        {
            get { return m_Baudrate; }
            set
            {
                m_Baudrate = value;
            }
        }

        /// <summary>
        /// Reads 125 for LF, 868 for UHF and 1356 otherwise. The setter maps any unknown code to
        /// the HF radio, so reading back after writing, for example, 0xFF gives 1356.
        /// </summary>
        short InterfaceType
        {
            get
            {
                if (this.radioButton_Frequency_LF.IsChecked.Value) return 125;
                if (this.radioButton_Frequency_UHF.IsChecked.Value) return 868;
                return 1356;
            }
            set
            {
                switch (value)
                {
                    case 125:
                        this.radioButton_Frequency_LF.IsChecked = true;
                        break;
                    case 1356:
                    default:
                        this.radioButton_Frequency_HF.IsChecked = true;
                        break;
                    case 868:
                        this.radioButton_Frequency_UHF.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads 1 whenever the combo text is not a valid short. The setter writes "1" for negative
        /// values. It selects the matching item, or else types the number, so a port absent from
        /// the list, such as 12, still shows as "12".
        /// </summary>
        short PortNumber
        {
            get
            {
                short value = 0;
                if (Int16.TryParse(this.comboBox_PortNumber.Text, out value)) return value; else return 1;
            }
            set
            {
                if (value >= 0)
                {
                    foreach (var item in comboBox_PortNumber.Items)
                    {
                        if ((string)(item as ComboBoxItem).Content == String.Format("{0}", value))
                        {
                            this.comboBox_PortNumber.SelectedItem = item;
                            return;
                        }
                    }
                    this.comboBox_PortNumber.Text = String.Format("{0}", value);
                }
                else
                {
                    this.comboBox_PortNumber.Text = "1";
                }
            }
        }

        /// <summary>
        /// Reads "" when nothing is selected. The setter selects the item with exactly the given
        /// text, or else the first item, so an unknown prefix never leaves the box empty while it
        /// has items.
        /// </summary>
        string PortPrefix
        {
            get
            {
                if (this.comboBox_PortPrefix.SelectedIndex == -1)
                    return "";
                else
                    return (this.comboBox_PortPrefix.SelectedItem as ComboBoxItem).Content.ToString();
            }
            set
            {
                foreach (var item in this.comboBox_PortPrefix.Items)
                {
                    if ((string)(item as ComboBoxItem).Content == value)
                    {
                        this.comboBox_PortPrefix.SelectedItem = item;
                        return;
                    }
                }
                this.comboBox_PortPrefix.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reads 0 for serial, 2 for Bluetooth and 16 for I2C, and otherwise 4. That means UDP and
        /// TCP also read 4 here, since they are carried by IsUdpReader and IsTcpReader. The setter
        /// maps unknown codes to the USB radio.
        /// </summary>
        short PortType
        {
            get
            {
                if (this.radioButton_PortType_Serial.IsChecked.Value) return 0;
                if (this.radioButton_PortType_Bluetooth.IsChecked.Value) return 2;
                if (this.radioButton_PortType_i2c.IsChecked.Value) return 16;
                return 4;
            }
            set
            {
                switch (value)
                {
                    case 0:
                        this.radioButton_PortType_Serial.IsChecked = true;
                        break;
                    case 2:
                        this.radioButton_PortType_Bluetooth.IsChecked = true;
                        break;
                    case 4:
                    default:
                        this.radioButton_PortType_USB.IsChecked = true;
                        break;
                    case 16:
                        this.radioButton_PortType_i2c.IsChecked = true;
                        break;
                }
            }
        }

        string ProfileName
        {
            get { return this.label_ProfileName.Text; }
            set { this.label_ProfileName.Text = value; }
        }

        /// <summary>
        /// Each of the four named radios reads as its own code: 2, 3, 4097 or 4098. When none of
        /// them is checked the value is 4. The setter maps unknown codes to the radio for 4.
        /// </summary>
        short ProtocolType
        {
            get
            {
                if (this.radioButton_Prot2000.IsChecked.Value) return 2;
                if (this.radioButton_Prot3000.IsChecked.Value) return 3;
                if (this.radioButton_ProtCAEN.IsChecked.Value) return 4097;
                if (this.radioButton_ProtLEGIC.IsChecked.Value) return 4098;
                return 4;
            }
            set
            {
                switch (value)
                {
                    case 4097:
                        this.radioButton_ProtCAEN.IsChecked = true;
                        break;
                    case 2:
                        this.radioButton_Prot2000.IsChecked = true;
                        break;
                    case 3:
                        this.radioButton_Prot3000.IsChecked = true;
                        break;
                    case 4098:
                        this.radioButton_ProtLEGIC.IsChecked = true;
                        break;
                    case 4:
                    default:
                        this.radioButton_Protv4.IsChecked = true;
                        break;

                }
            }
        }

        /// <summary>
        /// The mask is held entirely by maskControl, whose range also follows the frequency through
        /// RadioButton_Frequency_Checked.
        /// </summary>
        uint SystemMask
        {
            get { return this.maskControl.GetMask(); }
            set { this.maskControl.SetMask(value); }
        }

        bool IsPCanReader
        {
            get { return this.checkBox_PortType_PCan.IsChecked.Value; }
            set { this.checkBox_PortType_PCan.IsChecked = value; }
        }

        /// <summary>
        /// The text is read as hex bytes, most significant first, and must give at least four
        /// bytes. For example, 00 00 01 2C gives 0x12C = 300. Other text reads as 0, the value the
        /// XAML puts in the box. The setter writes the same byte order back.
        /// </summary>
        uint LocalPCanAddr
        {
            get
            {
                try
                {
                    byte[] value = HEXString.ToByteArray(textBox_LocalPCanAddr.Text);

                    return value[0] * 0x1000000u +
                           value[1] * 0x10000u +
                           value[2] * 0x100u +
                           value[3];
                }
                catch { return 0; }
            }
            set
            {
                byte[] value_b = new byte[4];
                value_b[0] = (byte)((value & 0xFF000000) >> 24);
                value_b[1] = (byte)((value & 0xFF0000) >> 16);
                value_b[2] = (byte)((value & 0xFF00) >> 8);
                value_b[3] = (byte)(value & 0xFF);
                textBox_LocalPCanAddr.Text = HEXString.FromByteArray(value_b);
            }
        }

        /// <summary>
        /// Uses the same text format and byte order as LocalPCanAddr. The value is passed to every
        /// UDP, TCP and PCan check started from Button_Test_Click.
        /// </summary>
        uint RemotePCanAddr
        {
            get
            {
                try
                {
                    byte[] value = HEXString.ToByteArray(textBox_RemotePCanAddr.Text);

                    return value[0] * 0x1000000u +
                           value[1] * 0x10000u +
                           value[2] * 0x100u +
                           value[3];
                }
                catch { return 0; }
            }
            set
            {
                byte[] value_b = new byte[4];
                value_b[0] = (byte)((value & 0xFF000000) >> 24);
                value_b[1] = (byte)((value & 0xFF0000) >> 16);
                value_b[2] = (byte)((value & 0xFF00) >> 8);
                value_b[3] = (byte)(value & 0xFF);
                textBox_RemotePCanAddr.Text = HEXString.FromByteArray(value_b);
            }
        }

        public bool IsUdpReader
        {
            get { return this.radioButton_PortType_Udp.IsChecked.Value; }
            set { this.radioButton_PortType_Udp.IsChecked = value; }
        }

        public bool IsTcpReader
        {
            get { return this.radioButton_PortType_Tcp.IsChecked.Value; }
            set { this.radioButton_PortType_Tcp.IsChecked = value; }
        }

        /// <summary>
        /// An empty value is ignored, so loading settings without an address keeps the NIC selected
        /// in Window_Loaded.
        /// </summary>
        public string LocalIpAddr
        {
            get { return comboBox_IpNIC.Text; }
            set { if (value != "") comboBox_IpNIC.Text = value; }
        }

        /// <summary>
        /// Text that is not an integer reads as 65535; RemotePort below uses the same fallback.
        /// </summary>
        public int LocalPort
        {
            get
            {
                int val = 65535;
                if (Int32.TryParse(this.textBox_LocalPort.Text, out val)) return val; else return 65535;
            }
            set
            {
                this.textBox_LocalPort.Text = String.Format("{0}", value);
            }
        }

        public string RemoteIpAddr
        {
            get { return textBox_IPAddress.Text; }
            set { textBox_IPAddress.Text = value; }
        }

        public int RemotePort
        {
            get
            {
                int val = 65535;
                if (Int32.TryParse(this.textBox_RemotePort.Text, out val)) return val; else return 65535;
            }
            set
            {
                this.textBox_RemotePort.Text = String.Format("{0}", value);
            }
        }

        /// <summary>
        /// Text that HEXString.ToByte cannot parse reads as 0xC0 instead of failing.
        /// </summary>
        public byte I2C_Address
        {
            get
            {
                byte val = 0xC0;
                try
                {
                    val = HEXString.ToByte(this.textBox_i2cAdress.Text);
                }
                catch { }

                return val;
            }
            set
            {
                this.textBox_i2cAdress.Text = HEXString.FromByte(value);
            }
        }

        #endregion

        #region TopButtonGrid-actions

        /// <summary>
        /// AUTO mode first tries USB with 0xFF and 255 for protocol and interface. The overlay is
        /// given the current serial port so that Retry can move the search to a serial or Bluetooth
        /// port. The result handler then fills in whatever the reader reported.
        /// </summary>
        private void Button_AutoDetect_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("AutoDetect pressed");
            m_IsAutoDetectPressed = true;
            m_ReaderChecker.StartCheckingUSB(0xFF, 255);
            Tracer.WriteLine("Start checking");

            checkingControl.SetCurrent(PortPrefix, String.Format("{0}", PortNumber), this.radioButton_PortType_Bluetooth.IsChecked.Value);
            checkingControl.ShowIn();
            Tracer.WriteLine("Showing CheckingControl");
        }

        /// <summary>
        /// Tests the connection type the radios describe without changing them from the result. The
        /// branches are tried in order: UDP or TCP first, then PCan, then USB, then I2C, and serial
        /// or Bluetooth last. UDP and TCP force the PCan box on, so they must come before the PCan
        /// branch. PCan over USB passes no port name; otherwise, for example, prefix "COM" and
        /// number 3 give "COM3".
        /// </summary>
        private void Button_Test_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Test pressed");
            m_IsAutoDetectPressed = false;
            if (this.radioButton_PortType_Udp.IsChecked.Value || this.radioButton_PortType_Tcp.IsChecked.Value)
            {
                try
                {
                    if (this.radioButton_PortType_Udp.IsChecked.Value)
                    {
                        // IPAddress.Parse throws FormatException for empty or malformed text,
                        // which the catch below turns into a message.
                        m_ReaderChecker.StartCheckingUDP(ProtocolType, InterfaceType,
                            new IPEndPoint(IPAddress.Parse(LocalIpAddr), LocalPort), new IPEndPoint(IPAddress.Parse(RemoteIpAddr),
                            RemotePort), RemotePCanAddr);
                    }
                    if (this.radioButton_PortType_Tcp.IsChecked.Value)
                    {
                        m_ReaderChecker.StartCheckingTCP(ProtocolType, InterfaceType,
                            LocalIpAddr, new IPEndPoint(IPAddress.Parse(RemoteIpAddr), RemotePort), RemotePCanAddr);
                    }
                }
                catch (FormatException)
                {
                    // An empty or malformed IP address starts no check and shows no overlay.
                    MessageBox.Show(this, "Invalid IP address");
                    return;
                }
            }
            else if (this.checkBox_PortType_PCan.IsChecked.Value)
            {
                if (this.radioButton_PortType_USB.IsChecked.Value)
                {
                    m_ReaderChecker.StartCheckingPCan(ProtocolType,
                                                      InterfaceType,
                                                      null,
                                                      RemotePCanAddr);

                }
                else
                {
                    m_ReaderChecker.StartCheckingPCan(ProtocolType,
                                                      InterfaceType,
                                                      this.PortPrefix + this.PortNumber.ToString(),
                                                      RemotePCanAddr);
                }
            }
            else if (this.radioButton_PortType_USB.IsChecked.Value)
            {
                m_ReaderChecker.StartCheckingUSB(ProtocolType,
                                                 InterfaceType);
            }
            else if (this.radioButton_PortType_i2c.IsChecked.Value)
            {
                m_ReaderChecker.StartCheckingI2C(ProtocolType,
                                                 InterfaceType,
                                                 this.I2C_Address);
            }
            else
            {
                m_ReaderChecker.StartCheckingSER(ProtocolType,
                                                 InterfaceType,
                                                 this.PortPrefix + this.PortNumber.ToString(),
                                                 this.radioButton_PortType_Bluetooth.IsChecked.Value);
            }
            Tracer.WriteLine("Start checking");

            checkingControl.SetCurrent(PortPrefix, String.Format("{0}", PortNumber), this.radioButton_PortType_Bluetooth.IsChecked.Value);
            checkingControl.ShowIn();
            Tracer.WriteLine("Showing CheckingControl");
        }

        /// <summary>
        /// Saves the controls without testing. With protocol 4098 a baudrate other than 115200 is
        /// offered to be changed to 115200, and the user may keep it. Every other protocol forces
        /// 57600, for example protocol 3 saves 57600 whatever was loaded. The profile state is then
        /// cleared.
        /// </summary>
        private void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Save pressed");

            if (ProtocolType == 4098)
            {
                if (this.Baudrate != 115200u)
                {
                    if(MessageBox.Show("Baudrate = " + CurrentSettings.Baudrate.ToString() + "\n\nSet to 115200?", "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        this.Baudrate = 115200u;
                }
            }
            else
            {
                this.Baudrate = 57600u;
            }

            CurrentSettings.Save();
            CurrentProfileStatus = ProfileStatus.NONE;
            MessageBox.Show(this, "Settings saved without testing");
        }

        /// <summary>
        /// Returns from the options view to the AUTO view and ends any name editing, which keeps
        /// the typed name.
        /// </summary>
        private void Button_ShowAuto_Click(object sender, RoutedEventArgs e)
        {
            grid_Buttons.Visibility = System.Windows.Visibility.Visible;
            grid_Secondary.Visibility = System.Windows.Visibility.Hidden;
            button_ShowAuto.Visibility = System.Windows.Visibility.Collapsed;
            label_Info.Visibility = System.Windows.Visibility.Visible;

            if (IsEditProfileNameActive)
            {
                IsEditProfileNameActive = false;
            }
        }

        /// <summary>
        /// Swaps in the options grid; Button_ShowAuto_Click reverses each of these three visibility
        /// changes.
        /// </summary>
        private void Button_ShowOptions_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("ShowOptions pressed");
            grid_Buttons.Visibility = System.Windows.Visibility.Hidden;
            grid_Secondary.Visibility = System.Windows.Visibility.Visible;
            button_ShowAuto.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// The online version and release notes are shown only when the background check found a
        /// newer version.
        /// </summary>
        private void Button_Information_Click(object sender, RoutedEventArgs e)
        {
            InfoWindow win = new InfoWindow();
            win.Owner = this;
            if (m_IsUpdateOnlineAvailable)
            {
                win.StringOnlineVersion = m_LatestOnlineVersion;
                win.StringOnlineReleaseNotes = m_LatestOnlineVersion_ReleaseNotes;
            }
            win.ShowDialog();
        }

        #endregion

        #region ProfileEdit-events

        /// <summary>
        /// Toggles the profile panel. Opening it refreshes the stored profile list and marks the
        /// current name. Closing it marks the current name NEW when that name is not stored and is
        /// not NEW already.
        /// </summary>
        private void Button_ShowProfileEdit_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("ShowProfileEdit pressed");

            if (!ShowingEditProfileControl)
            {
                Tracer.WriteLine("Update profile list and set current");
                profileEditControl.UpdateProfileList();
                profileEditControl.SetCurrentProfileName(this.label_ProfileName.Text);
            }
            else if (CurrentProfileStatus != ProfileStatus.NEW && !String.IsNullOrEmpty(ProfileName) && !GetIsProfileNameUsed(ProfileName))
            {
                CurrentProfileStatus = ProfileStatus.NEW;
            }
            ShowingEditProfileControl = !ShowingEditProfileControl;
        }

        /// <summary>
        /// Loads a profile chosen in the panel. It becomes the comparison base, its values are
        /// written into the controls, and CheckModifiedProfile then recomputes the state from NONE.
        /// The panel closes afterwards.
        /// </summary>
        private void ProfileEditControl_ProfileNameSelected(ReaderConnectionSettings _profile)
        {
            Tracer.WriteLine("ProfileNameSelected EventHandler");

            m_LoadedProfile = _profile;
            CurrentSettings = _profile;
            Tracer.WriteLine("Settings and profile loaded");

            CurrentProfileStatus = ProfileStatus.NONE;
            CheckModifiedProfile();
            ShowingEditProfileControl = false;
        }

        /// <summary>
        /// The toggle drives edit mode; IsEditProfileNameActive writes the toggle back only when it
        /// differs, which keeps the two from feeding each other.
        /// </summary>
        private void ToggleButton_EditProfileName_Checked(object sender, RoutedEventArgs e)
        {
            IsEditProfileNameActive = (sender as ToggleButton).IsChecked.Value;
        }

        #endregion

        #region connectionSettings-events

        /// <summary>
        /// Port prefix and number are editable only for Bluetooth and serial. UDP and TCP show
        /// their parameter grid and force PCan on without letting it change. Bluetooth and I2C turn
        /// PCan off and lock it. Serial and USB unlock PCan but also clear it, so every port-type
        /// change resets the PCan choice.
        /// </summary>
        private void RadioButton_PortType_Checked(object sender, RoutedEventArgs e)
        {
            this.comboBox_PortPrefix.IsEnabled = (this.radioButton_PortType_Bluetooth.IsChecked.Value || this.radioButton_PortType_Serial.IsChecked.Value);
            this.comboBox_PortNumber.IsEnabled = (this.radioButton_PortType_Bluetooth.IsChecked.Value || this.radioButton_PortType_Serial.IsChecked.Value);

            if (this.radioButton_PortType_Udp.IsChecked.Value || this.radioButton_PortType_Tcp.IsChecked.Value)
            {
                this.grid_UdpTcpParams.Visibility = System.Windows.Visibility.Visible;
                this.checkBox_PortType_PCan.IsEnabled = false;
                this.checkBox_PortType_PCan.IsChecked = true;
            }
            else
            {
                this.grid_UdpTcpParams.Visibility = System.Windows.Visibility.Collapsed;

                if (sender == this.radioButton_PortType_Bluetooth || sender == this.radioButton_PortType_i2c)
                {
                    this.checkBox_PortType_PCan.IsEnabled = false;
                    this.checkBox_PortType_PCan.IsChecked = false;
                }
                else
                {
                    this.checkBox_PortType_PCan.IsEnabled = true;
                    this.checkBox_PortType_PCan.IsChecked = false;
                }
            }

            CheckModifiedProfile();
        }

        /// <summary>
        /// Rebuilds the port-number list from the system's serial ports that contain the selected
        /// prefix. The prefix is stripped and the rest parsed as a number; names that do not parse
        /// are skipped. The numbers are sorted as integers, so COM1, COM10 and COM3 give 1, 3, 10.
        /// Any failure is traced and leaves the list as far as it got.
        /// </summary>
        private void ComboBox_PortPrefix_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("PortPrefix changed -> Update port number ComboBox");

                string[] ports = SerialPort.GetPortNames();

                string prefix = ((sender as ComboBox).SelectedItem as ComboBoxItem).Content.ToString();

                List<string> portNames = new List<string>();
                foreach (string port in ports)
                {
                    if (port.IndexOf(prefix) >= 0)
                    {
                        portNames.Add(port);
                    }
                }

                for (int i = 0; i < portNames.Count; i++)
                {
                    portNames[i] = portNames[i].Replace(prefix, "");
                }

                List<int> numbers = new List<int>();
                foreach (string portNumber in portNames)
                {
                    try
                    {
                        numbers.Add(Int32.Parse(portNumber));
                    }
                    catch { }
                }
                numbers.Sort();

                comboBox_PortNumber.Items.Clear();
                foreach (int number in numbers)
                {
                    ComboBoxItem temp = new ComboBoxItem();
                    temp.Content = String.Format("{0}", number);
                    comboBox_PortNumber.Items.Add(temp);
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }

            CheckModifiedProfile();
        }

        /// <summary>
        /// Gives the mask control the new frequency and picks that frequency's default protocol.
        /// Failures are swallowed so the profile check below still runs.
        /// </summary>
        private void RadioButton_Frequency_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Frequency changed -> Update mask control");
                this.maskControl.SetFrequency(InterfaceType);
                SelectDefaultProtocol(InterfaceType);
            }
            catch { }

            CheckModifiedProfile();
        }

        private void CheckBox_PortType_PCan_Checked(object sender, RoutedEventArgs e)
        {
            CheckModifiedProfile();
        }

        private void RadioButton_Protocol_Checked(object sender, RoutedEventArgs e)
        {
            CheckModifiedProfile();
        }

        private void MaskControl_MaskChanged(uint _newValue)
        {
            CheckModifiedProfile();
        }
        #endregion

        #region GUI-gebastel

        /// <summary>
        /// label_Info is hidden while the sending text block is visible and shown again when it is
        /// not, so only one of the two texts appears at a time.
        /// </summary>
        private void Label_InfoExtra_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as TextBlock).Visibility == System.Windows.Visibility.Visible)
                this.label_Info.Visibility = System.Windows.Visibility.Collapsed;
            else
                this.label_Info.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Handles both Expanded and Collapsed. The header shows a short title while open and a
        /// long explanation while closed, and the general description is updated afterwards.
        /// </summary>
        private void Expander_Advanced_Expanded(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Advanced Expanded changed");
            try
            {
                if ((sender as Expander).IsExpanded)
                {
                    this.label_expander_Advanced.Text = "Advanced";
                    this.label_expander_Advanced.FontSize = 18;
                }
                else
                {
                    this.label_expander_Advanced.Text = "Expanding this section, you can change the communication Protocol, the AutoOff value as well as select the transponder types that the software should try to communicate with";
                    this.label_expander_Advanced.FontSize = 12;
                }
                ShowDescription();
            }
            catch { }
        }

        /// <summary>
        /// Same pattern as Expander_Advanced_Expanded, for the settings expander.
        /// </summary>
        private void Expander_Settings_Expanded(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Settings Expanded changed");
            try
            {
                if ((sender as Expander).IsExpanded)
                {
                    this.label_expander_Settings.Text = "Settings";
                    this.label_expander_Settings.FontSize = 18;
                }
                else
                {
                    this.label_expander_Settings.Text = "Expanding this section, you can change the communication type and the frequency used by your RFID reader";
                    this.label_expander_Settings.FontSize = 12;
                }
                ShowDescription();
            }
            catch { }
        }
        #endregion

        #region visibility-states

        /// <summary>
        /// The checking overlay counts as active exactly while it is visible; Escape is routed to
        /// it only then.
        /// </summary>
        bool IsCheckingControlActive
        {
            get { return this.checkingControl.Visibility == System.Windows.Visibility.Visible; }
        }

        /// <summary>
        /// Edit mode is identified by the name text box being visible. Entering copies the current
        /// name into the box, focuses it and disables the expanders, Test, Save and the profile
        /// button. Leaving raises ProfileNameEdit only for changed text, before restoring the label
        /// and the buttons. The visibility checks make a repeated call with the same value do
        /// nothing.
        /// </summary>
        bool IsEditProfileNameActive
        {
            get { return (this.textbox_ProfileName.Visibility == System.Windows.Visibility.Visible); }
            set
            {
                Tracer.WriteLine("Setting IsEditProfileNameActive = " + value.ToString());
                // Syncing the toggle may run ToggleButton_EditProfileName_Checked, which calls
                // this setter again. The visibility test below keeps the editing steps from
                // running twice.
                if (this.toggleButton_EditProfileName.IsChecked.Value != value)
                {
                    this.toggleButton_EditProfileName.IsChecked = value;
                }
                if (value)//IsEditing
                {
                    if (this.textbox_ProfileName.Visibility != System.Windows.Visibility.Visible)
                    {
                        this.textbox_ProfileName.Text = this.ProfileName;
                        this.textbox_ProfileName.Visibility = System.Windows.Visibility.Visible;
                        this.textbox_ProfileName.SelectAll();
                        this.textbox_ProfileName.Focus();
                        this.label_ProfileName.Visibility = Visibility.Collapsed;

                        this.expander_Settings.IsEnabled = false;
                        this.expander_Advanced.IsEnabled = false;
                        this.button_ShowProfileEdit.IsEnabled = false;
                        this.button_Test.IsEnabled = false;
                        this.button_Save.IsEnabled = false;
                    }
                }
                else//NotEditing
                {
                    if (this.textbox_ProfileName.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (this.textbox_ProfileName.Text != this.ProfileName)
                            ProfileNameEdit(this.textbox_ProfileName.Text);

                        this.textbox_ProfileName.Visibility = System.Windows.Visibility.Collapsed;
                        this.label_ProfileName.Visibility = System.Windows.Visibility.Visible;

                        this.expander_Settings.IsEnabled = true;
                        this.expander_Advanced.IsEnabled = true;
                        this.button_ShowProfileEdit.IsEnabled = true;
                        this.button_Test.IsEnabled = true;
                        this.button_Save.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Read from grid_Profiles' left margin, which the storyboards animate, so the value is
        /// true only when the slide-in has placed the panel at 0. The name toggle is disabled while
        /// the panel is shown.
        /// </summary>
        bool ShowingEditProfileControl
        {
            get { return (this.grid_Profiles.Margin.Left == 0); }
            set
            {
                Tracer.WriteLine("Setting ShowingEditProfileControl = " + value.ToString());
                if (value)
                {
                    SetProfileAddClearEnabled(false);
                    this.label_button_ShowProfile.Text = ">";
                    (this.FindResource("sb_gridLeftInAnimation") as Storyboard).Begin(this.grid_Profiles);
                    (this.FindResource("sb_gridRightOutAnimation") as Storyboard).Begin(this.grid_Options);
                }
                else
                {
                    SetProfileAddClearEnabled(true);
                    this.label_button_ShowProfile.Text = "<";
                    (this.FindResource("sb_gridLeftOutAnimation") as Storyboard).Begin(this.grid_Profiles);
                    (this.FindResource("sb_gridRightInAnimation") as Storyboard).Begin(this.grid_Options);
                }
            }
        }

        void SetProfileAddClearEnabled(bool value)
        {
            Tracer.WriteLine("Setting ProfileAddClearEnabled = " + value.ToString());
            this.toggleButton_EditProfileName.IsEnabled = value;
        }

        /// <summary>
        /// The state lives in the icon's Tag: "NEW", "MOD", or null or anything else for NONE.
        /// MODIFIED is applied only from NONE, so a NEW profile stays NEW when settings change. NEW
        /// is applied only when the state is not already NEW. NONE always clears the image, tag and
        /// tooltip.
        /// </summary>
        ProfileStatus CurrentProfileStatus
        {
            get
            {
                if (image_ProfileStatus.Tag == null)
                    return ProfileStatus.NONE;

                switch ((string)image_ProfileStatus.Tag)
                {
                    case "NEW":
                        return ProfileStatus.NEW;
                    case "MOD":
                        return ProfileStatus.MODIFIED;
                    default:
                        return ProfileStatus.NONE;
                }
            }
            set
            {
                switch (value)
                {
                    case ProfileStatus.MODIFIED:
                        if (CurrentProfileStatus == ProfileStatus.NONE)
                        {
                            image_ProfileStatus.Source = (ImageSource)this.FindResource("mod");
                            image_ProfileStatus.Tag = "MOD";
                            image_ProfileStatus.ToolTip = "The Profile has been modified and will be updated after saving.";
                        }
                        break;

                    case ProfileStatus.NEW:
                        if (CurrentProfileStatus != ProfileStatus.NEW)
                        {
                            image_ProfileStatus.Source = (ImageSource)this.FindResource("add");
                            image_ProfileStatus.Tag = "NEW";
                            image_ProfileStatus.ToolTip = "The Profile does not exist yet. It will be saved when this configuration is saved.";
                        }
                        break;

                    case ProfileStatus.NONE:
                        image_ProfileStatus.Source = null;
                        image_ProfileStatus.Tag = "";
                        image_ProfileStatus.ToolTip = null;
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Sets MODIFIED or NONE by comparing the current controls with the loaded profile. It does
        /// nothing while CurrentSettings is writing controls and nothing when no profile is loaded.
        /// Every settings-related change handler ends by calling this.
        /// </summary>
        void CheckModifiedProfile()
        {
            if (m_LoadingValues) return;

            if (m_LoadedProfile == null)
                return;

            if (!ReaderConnectionSettings.Equal(CurrentSettings, m_LoadedProfile))
            {
                CurrentProfileStatus = ProfileStatus.MODIFIED;
            }
            else
            {
                CurrentProfileStatus = ProfileStatus.NONE;
            }
        }

        #region gui-stuff

        /// <summary>
        /// The general description is shown only when both expanders are collapsed; the visibility
        /// is assigned only when it actually changes.
        /// </summary>
        void ShowDescription()
        {
            if (expander_Advanced != null && expander_Settings != null)
            {
                if (!expander_Advanced.IsExpanded & !expander_Settings.IsExpanded)
                {
                    if (this.label_GeneralInfo.Visibility != Visibility.Visible)
                        this.label_GeneralInfo.Visibility = Visibility.Visible;
                }
                else
                {
                    if (this.label_GeneralInfo.Visibility != Visibility.Collapsed)
                        this.label_GeneralInfo.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Checks the name against the stored profile names with an exact, case-sensitive
        /// comparison; null or empty is never counted as used.
        /// </summary>
        bool GetIsProfileNameUsed(string _profileName)
        {
            if (!String.IsNullOrEmpty(_profileName))
            {
                foreach (string profileName in ReaderConnectionSettings.GetProfileNames().ToArray())
                {
                    if (profileName == _profileName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// LF and HF default to the radio for protocol 3, and UHF to the radio for protocol 4. A
        /// radio is set only when it is not already checked, and any other code leaves the protocol
        /// unchanged.
        /// </summary>
        void SelectDefaultProtocol(short _interfaceType)
        {
            switch (_interfaceType)
            {
                case 125://LF
                    if (!this.radioButton_Prot3000.IsChecked.Value)
                        this.radioButton_Prot3000.IsChecked = true;
                    break;

                case 1356://HF
                    if (!this.radioButton_Prot3000.IsChecked.Value)
                        this.radioButton_Prot3000.IsChecked = true;
                    break;

                case 868://UHF
                    if (!this.radioButton_Protv4.IsChecked.Value)
                        this.radioButton_Protv4.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// A background thread lets the process exit while the request is still pending; if the
        /// thread cannot be started, no update check happens.
        /// </summary>
        void StartUpdateAvailableCheck()
        {
            try
            {
                Thread thread = new Thread(() =>
                {
                    GetLatestVersionOnline();
                });
                // A pending request does not keep the process alive after the window closes.
                thread.IsBackground = true;
                thread.Start();
            }
            catch { }
        }

        /// <summary>
        /// Runs on the background thread. It downloads a text whose first line is the latest
        /// version and whose rest is the release notes. The numeric parts are compared left to
        /// right, and the first part that is higher online flags an update. For example app 2.3.9
        /// against online 2.4.0 flags one, while online 2.2.15 stops at the lower second part. Any
        /// exception is swallowed. An update is shown on the UI thread.
        /// </summary>
        void GetLatestVersionOnline()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://downloads.example/SW_Install/CONNECTIONtool/latest_version.txt");
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                string fileString;
                using (Stream stream = response.GetResponseStream())
                {
                    Byte[] buffer = new Byte[1024];
                    StringBuilder sb = new StringBuilder();
                    int count = 0;
                    do
                    {
                        // Checked before every chunk; closing the window makes the method return
                        // here, before any flag is set.
                        if (m_dispose) return;
                        count = stream.Read(buffer, 0, buffer.Length);
                        if (count != 0)
                        {
                            string tempString = Encoding.UTF8.GetString(buffer, 0, count);
                            if (tempString != null)
                            {
                                sb.Append(tempString);
                            }
                        }
                    }
                    while (count > 0);

                    fileString = sb.ToString();
                }

                if (!String.IsNullOrEmpty(fileString))
                {
                    // Everything before the first newline is the version; the notes keep that
                    // newline as their first character.
                    m_LatestOnlineVersion = fileString.Substring(0, fileString.IndexOf('\n'));
                    m_LatestOnlineVersion_ReleaseNotes = fileString.Substring(fileString.IndexOf('\n'));
                }

                Match versionApp = Regex.Match(APP_VERSION, @"([0-9]+).([0-9]+).([0-9]+)");
                Match versionOnline = Regex.Match(m_LatestOnlineVersion, @"([0-9]+).([0-9]+).([0-9]+)");
                if (versionApp.Success && versionOnline.Success)
                {
                    string appVersion = versionApp.Value;
                    string onlineVersion = versionOnline.Value;

                    string[] temp_app = appVersion.Split(new char[] { '.' });
                    string[] temp_online = onlineVersion.Split(new char[] { '.' });

                    for (int i = 0; i < temp_app.Length; i++)
                    {
                        if (temp_online.Length < i)
                        {
                            break;
                        }

                        // The parts are compared as integers, so 10 counts as higher than 9 even
                        // though it sorts lower as text.
                        if (Int32.Parse(temp_online[i]) < Int32.Parse(temp_app[i]))
                        {
                            break;
                        }
                        else if (Int32.Parse(temp_online[i]) > Int32.Parse(temp_app[i]))
                        {
                            m_IsUpdateOnlineAvailable = true;
                            break;
                        }
                    }
                }
            }
            catch { }
            // The flag is tested outside the try, so a failure after it was set still shows the
            // update. Dispatcher.Invoke moves the UI work to the UI thread. If the blink
            // storyboard cannot be found or started, the info button gets a fixed blue background
            // instead.
            if (m_IsUpdateOnlineAvailable)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        (this.FindResource("sb_BackgroundBlinkBlue") as Storyboard).Begin(this.grid_InfoButton);
                    }
                    catch
                    {
                        this.grid_InfoButton.Background = new SolidColorBrush(Color.FromRgb(0, 129, 201));
                    }
                }));
            }
        }


        #endregion



    }
}
