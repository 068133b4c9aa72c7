using microsensys.DevTools.Communication.ReaderCheck.Parameters;
using System.Windows;
using System.Windows.Controls;

namespace jalneLia.HelpControls
{
    /// <summary>
    /// Interaktionslogik für CheckingControl.xaml. Overlay shown while a reader check runs.
    /// </summary>
    public partial class CheckingControl : UserControl
    {
        /// <summary>
        /// Retry pressed event signature
        /// </summary>
        /// <param name="_portPrefix">selected port prefix</param>
        /// <param name="_portNumber">port number as typed</param>
        /// <param name="_isBT">Bluetooth port</param>
        public delegate void RetryPressedEventHandler(string _portPrefix, string _portNumber, bool _isBT);
        /// <summary>
        /// Retry Pressed event. Fires when the user retries on the selected port.
        /// </summary>
        public event RetryPressedEventHandler RetryPressed;

        /// <summary>
        /// Cancel pressed event signature
        /// </summary>
        public delegate void CancelPressedEventHandler();
        /// <summary>
        /// Cancel Pressed event. Fires when the overlay is closed by its button or Escape.
        /// </summary>
        public event CancelPressedEventHandler CancelPressed;

        /// <summary>
        /// default ctor
        /// </summary>
        public CheckingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the overlay in the checking state.
        /// </summary>
        public void ShowIn()
        {
            ShowChecking();
            this.stackPanel_PortSelection.Visibility = Visibility.Collapsed;
            this.resultInfoControl.Visibility = Visibility.Collapsed;
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Puts the given port into the port selection.
        /// </summary>
        public void SetCurrent(string _portPrefix, string _portNumber, bool _isBT)
        {
            this.comboBox_PortPrefix.SelectedIndex = 0;
            foreach (ComboBoxItem item in this.comboBox_PortPrefix.Items)
            {
                if ((item.Content as string) == _portPrefix)
                {
                    this.comboBox_PortPrefix.SelectedItem = item;
                }
            }
            this.textBox_PortNumber.Text = _portNumber;
            this.checkBox_Bluetooth.IsChecked = _isBT;
        }

        /// <summary>
        /// Set status text..
        /// </summary>
        public void SetStatusText(string _text)
        {
            this.label_Status.Text = _text;
        }

        /// <summary>
        /// Shows the failed mark where the progress bar was.
        /// </summary>
        public void ShowFailedInsteadProgress()
        {
            this.progressBar_Checking.Visibility = Visibility.Collapsed;
            this.label_Failed.Visibility = Visibility.Visible;
            this.button_Cancel.Content = "Close";
        }

        /// <summary>
        /// Shows the port selection, so that the user can retry on another port.
        /// </summary>
        public void ShowNewPortSelection()
        {
            this.stackPanel_PortSelection.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the result of the check.
        /// </summary>
        public void SetResult(ResultInfo _result)
        {
            this.progressBar_Checking.Visibility = Visibility.Collapsed;
            this.label_Failed.Visibility = Visibility.Collapsed;
            this.stackPanel_PortSelection.Visibility = Visibility.Collapsed;

            this.resultInfoControl.SetResult(_result);
            this.resultInfoControl.Visibility = Visibility.Visible;
            this.label_Status.Text = "Reader found";
            this.button_Cancel.Content = "Close";
        }

        /// <summary>
        /// Escape key: same as the cancel button.
        /// </summary>
        public void PerformEscape()
        {
            Cancel();
        }

        /// <summary>
        /// Back to the checking state: status text, progress bar and the Cancel button.
        /// </summary>
        private void ShowChecking()
        {
            this.label_Status.Text = "Checking...";
            this.progressBar_Checking.Visibility = Visibility.Visible;
            this.label_Failed.Visibility = Visibility.Collapsed;
            this.button_Cancel.Content = "Cancel";
        }

        private void Cancel()
        {
            if (CancelPressed != null)
            {
                CancelPressed();
            }
            this.Visibility = Visibility.Collapsed;
        }

        #region BUTTON_CLICKs

        private void button_Retry_Click(object sender, RoutedEventArgs e)
        {
            this.stackPanel_PortSelection.Visibility = Visibility.Collapsed;
            ShowChecking();

            if (RetryPressed != null)
            {
                RetryPressed((this.comboBox_PortPrefix.SelectedItem as ComboBoxItem).Content.ToString(),
                             this.textBox_PortNumber.Text,
                             this.checkBox_Bluetooth.IsChecked.Value);
            }
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        #endregion
    }
}
