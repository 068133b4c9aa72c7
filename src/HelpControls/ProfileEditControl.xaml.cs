using microsensys.DevTools;
using microsensys.DevTools.Communication;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace jalneLia.HelpControls
{
    /// <summary>
    /// Interaktionslogik für ProfileEditControl.xaml
    /// </summary>
    public partial class ProfileEditControl : UserControl
    {
        /// <summary>
        /// Signature of profile name selected event
        /// </summary>
        /// <param name="_profile">selected profile</param>
        public delegate void ProfileNameSelectedEventHandler(ReaderConnectionSettings _profile);
        /// <summary>
        /// Profile Name Selected event. Fires after user double click or select item with 'Select' option
        /// </summary>
        public event ProfileNameSelectedEventHandler ProfileNameSelected;

        /// <summary>
        /// default ctor
        /// </summary>
        public ProfileEditControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Refreshes list of avilable profiles..
        /// </summary>
        public void UpdateProfileList()
        {
            // clear 
            this.listBox_Profiles.Items.Clear();

            // add
            foreach (string _profileName in ReaderConnectionSettings.GetProfileNames().ToArray())
            {
                // Items are rebuilt on every refresh, so any previous selection is lost. Each new
                // item gets its own double-click handler.
                ListBoxItem item = new ListBoxItem();
                item.Content = _profileName;
                item.MouseDoubleClick += new MouseButtonEventHandler(item_MouseDoubleClick);
                this.listBox_Profiles.Items.Add(item);
            }
        }
        /// <summary>
        /// profile item mouse double click ....
        /// </summary>
        void item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ProfileNameSelected != null)
            {
                // The item's Content is the profile name exactly as GetProfileNames returned it.
                ProfileNameSelected(ReaderConnectionSettings.LoadProfile((sender as ListBoxItem).Content as string));
            }
        }

        /// <summary>
        /// selects the profile with the given name.
        /// </summary>
        public void SetCurrentProfileName(string _profileName)
        {
            // Focus moves even when no item matches. Names compare exactly and case-sensitively.
            // With no match the previous selection stays as it was.
            this.listBox_Profiles.Focus();

            foreach (ListBoxItem item in this.listBox_Profiles.Items)
            {
                if ((item.Content as string) == _profileName)
                {
                    item.IsSelected = true;
                    return;
                }
            }
        }
        /// <summary>
        /// gets the current profile name. Empty of none is selected.
        /// </summary>
        public string GetCurrentProfileName()
        {
            if (this.listBox_Profiles.SelectedItem != null)
            {
                // The callers in this class check SelectedItem first, so they never pass the empty
                // string on.
                return (this.listBox_Profiles.SelectedItem as ListBoxItem).Content.ToString();
            }
            else
            {
                return "";
            }
        }

        #region BUTTON_CLICKs


        private void button_ProfileSelect_Click(object sender, RoutedEventArgs e)
        {
            if (this.listBox_Profiles.SelectedItem != null)
            {
                // Profile selected
                if (ProfileNameSelected != null)
                {
                    ProfileNameSelected(ReaderConnectionSettings.LoadProfile(GetCurrentProfileName()));
                }
            }
        }

        private void button_ProfileDelete_Click(object sender, RoutedEventArgs e)
        {
            if (this.listBox_Profiles.SelectedItem == null)
                return;

            try
            {
                // A failed delete is only traced. The list is still rebuilt, so it shows whatever
                // GetProfileNames returns afterwards.
                ReaderConnectionSettings.DeleteProfile(GetCurrentProfileName());
            }
            catch (Exception _e)
            {
                Tracer.WriteLine(_e.ToString());
                Tracer.WriteLine(_e.Message);
            }

            // refresh list
            UpdateProfileList();
            // set focus
            this.listBox_Profiles.Focus();
        }

        private void button_ProfileDeselect_Click(object sender, RoutedEventArgs e)
        {
            // clear selection
            this.listBox_Profiles.SelectedIndex = -1;
            // set focus
            this.listBox_Profiles.Focus();
        }
        #endregion
    }
}
