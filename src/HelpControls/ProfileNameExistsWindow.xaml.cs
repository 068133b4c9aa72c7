using System.Windows;

namespace jalneLia.HelpControls
{
    /// <summary>
    /// source file to profile name exists dialog..
    /// </summary>
    public enum DialogResults
    {
        /// <summary>
        /// YES OPTION
        /// </summary>
        YES,
        /// <summary>
        /// NO OPTION
        /// </summary>
        NO,
        /// <summary>
        /// CANCEL OPTION
        /// </summary>
        CANCEL
    }



    /// <summary>
    /// Profile already exists dialog. Provides standard dialog controls and a read out parameter.
    /// </summary>
    public partial class ProfileNameExistsWindow : Window
    {
        /// <summary>
        /// Selected dialog option
        /// </summary>
        public DialogResults SelectedOption;

        /// <summary>
        /// default ctor
        /// </summary>
        public ProfileNameExistsWindow()
        {
            InitializeComponent();
        }

        private void button_YES_Click(object sender, RoutedEventArgs e)
        {
            // All three buttons set DialogResult to true, so ShowDialog returns true for every
            // choice and callers must read SelectedOption. Setting DialogResult throws unless the
            // window was opened with ShowDialog. If the window is closed any other way,
            // SelectedOption keeps its default, YES, and ShowDialog returns false.
            this.DialogResult = true;
            SelectedOption = DialogResults.YES;
            Close();
        }

        private void button_NO_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            SelectedOption = DialogResults.NO;
            Close();
        }

        private void button_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            SelectedOption = DialogResults.CANCEL;
            Close();
        }
    }
}
