/*
 * Fills a read-only panel from one reader check result. Reader ID and baudrate are shown as plain
 * text. Protocol and frequency codes are mapped to fixed labels, with "Unknown" for any other
 * code. Answer byte arrays are shown as space-separated hex, or "---" when null. The baudrate and
 * byte rows are made visible only when Platform.IsMSSComputer is true.
 */
using microsensys.DevTools.Communication.ReaderCheck.Parameters;
using microsensys.DevTools.Converter;
using microsensys.DevTools;
using System.Windows;
using System.Windows.Controls;

namespace jalneLia.HelpControls
{
    /// <summary>
    /// Interaktionslogik für ResultInfoControl.xaml
    /// </summary>
    public partial class ResultInfoControl : UserControl
    {
        /// <summary>
        /// default ctor
        /// </summary>
        public ResultInfoControl()
        {
            // This builds the named labels from the XAML, so it must run before SetResult writes
            // to them.
            InitializeComponent();
        }

        /// <summary>
        /// Set result info data..
        /// </summary>
        public void SetResult(ResultInfo _result)
        {
            // reader id
            this.label_ReaderID.Text = string.Format("{0}", _result.ReaderID);

            // protocol id
            switch (_result.Protocol)
            {
                // Only these five protocol codes get a name. Any other value, such as 5, falls
                // through to default and shows "Unknown".
                case 4097:
                    this.label_Protocol.Text = "CAEN reader protocol";
                    break;
                case 2:
                    this.label_Protocol.Text = "sydaRel 2000 protocol";
                    break;
                case 3:
                    this.label_Protocol.Text = "sydaRel 3000 protocol";
                    break;
                case 4098:
                    this.label_Protocol.Text = "LEGIC direct";
                    break;
                case 4:
                    this.label_Protocol.Text = "Int. protocol v4";
                    break;
                default:
                    this.label_Protocol.Text = "Unknown";
                    break;
            }

            // frequency id
            switch (_result.Frequency)
            {
                // As in the protocol switch, an unlisted frequency is shown as "Unknown".
                case 125:
                    // These frequency codes (125, 1356, 868) are the same ones
                    // MaskControl.SetFrequency switches on to choose its checkbox panel.
                    this.label_Frequency.Text = "LF (125 / 134 kHz)";
                    break;
                case 1356:
                    this.label_Frequency.Text = "HF (13.56 MHz)";
                    break;
                case 868:
                    this.label_Frequency.Text = "UHF (868 / 915 MHz)";
                    break;
                default:
                    this.label_Frequency.Text = "Unknown";
                    break;
            }

            // baudrate
            this.label_Baudrate.Text = string.Format("{0}", _result.Baudrate);

            // reader id bytes
            if (_result.ReaderIdAnswerBytes != null)
            {
                // The hex text uses a single space as the separator between bytes.
                this.label_ReaderIDBytes.Text = HEXString.FromByteArray(_result.ReaderIdAnswerBytes, " ");
            }
            else
            {
                // A null array shows "---", so the field never stays blank or keeps text from an
                // earlier result.
                this.label_ReaderIDBytes.Text = "---";
            }
            // GetHW info bytes
            if (_result.GetHWInfoAnswerBytes != null)
            {
                this.label_HwInfoBytes.Text = HEXString.FromByteArray(_result.GetHWInfoAnswerBytes, " ");
            }
            else
            {
                this.label_HwInfoBytes.Text = "---";
            }

            // show extended info on internal computers only
            if (Platform.IsMSSComputer)
            {
                // This block only ever sets rows to Visible. When the check is false, the rows
                // keep whatever visibility the XAML gives them, and later calls never hide them
                // again.
                label_BaudrateTitle.Visibility = Visibility.Visible;
                label_Baudrate.Visibility = Visibility.Visible;

                label_ReaderIDBytesTitle.Visibility = Visibility.Visible;
                label_ReaderIDBytes.Visibility = Visibility.Visible;

                label_HwInfoTitle.Visibility = Visibility.Visible;
                label_HwInfoBytes.Visibility = Visibility.Visible;
            }
        }
    }
}
