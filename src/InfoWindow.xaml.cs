using System;
using System.Windows;

namespace jalneLia
{
    /// <summary>
    /// Information dialog: name and version of the app and, when found, the newer version online.
    /// </summary>
    public partial class InfoWindow : Window
    {
        /// <summary>
        /// Newer version found online. Empty when there is none.
        /// </summary>
        public string StringOnlineVersion;
        /// <summary>
        /// Release notes of the newer version.
        /// </summary>
        public string StringOnlineReleaseNotes;

        /// <summary>
        /// default ctor
        /// </summary>
        public InfoWindow()
        {
            InitializeComponent();

            this.label_AppName.Text = MainWindow.APP_NAME;
            this.label_Version.Text = "Version " + MainWindow.APP_VERSION;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The fields are set after the ctor, before the dialog opens.
            if (!String.IsNullOrEmpty(StringOnlineVersion))
            {
                this.label_OnlineVersion.Text = "Version " + StringOnlineVersion.Trim() + " is available";
                this.textBox_ReleaseNotes.Text = StringOnlineReleaseNotes.Trim();
                this.stackPanel_OnlineVersion.Visibility = Visibility.Visible;
            }
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
