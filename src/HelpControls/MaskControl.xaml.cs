using System;
using System.Windows;
using System.Windows.Controls;

namespace jalneLia.HelpControls
{
    /// <summary>
    /// Interaktionslogik für MaskControl.xaml
    /// </summary>
    public partial class MaskControl : UserControl
    {
        /// <summary>
        /// Mask Changed event signature
        /// </summary>
        /// <param name="_newValue">new mask value</param>
        public delegate void MaskChangedEventHandler(uint _newValue);
        /// <summary>
        /// Mask Changed event. Fires every time the mask is changed by a user input.
        /// </summary>
        public event MaskChangedEventHandler MaskChanged;

        /// <summary>
        /// default ctor
        /// </summary>
        public MaskControl()
        {
            InitializeComponent();
        }

        #region CHECK_BOX_IDs - the pico and the sydarelG must be mutually exclusive items

        /// <summary>
        /// sydarelG checkbox, used to disable exclusive behaviors (pico/sydarelG), when user clear / check any item
        /// </summary>
        CheckBox sydarelG = null;
        /// <summary>
        /// pico checkbox, used to disable exclusive behaviors (pico/sydarelG) when user clear / check any item
        /// </summary>
        CheckBox pico = null;

        #endregion

        /// <summary>
        /// Clear all checkboxes except of the HF sub menu
        /// </summary>
        private void ClearPanel()
        {
            // sydarelG and pico are non-null only while the HF panel is shown. Only HF checkboxes
            // carry the exclusive handlers that dereference them.
            sydarelG = null;
            pico = null;
            // clear checkboxes
            stackPanel.Children.Clear();
        }
        /// <summary>
        /// Set system mask for given frequency
        /// </summary>
        /// <param name="_freq">selected frequency</param>
        public void SetFrequency(short _freq)
        {
            // The codes are 125 for LF, 1356 for HF and 868 for UHF, as ResultInfoControl also
            // uses. Any other value leaves the current panel and its checkboxes unchanged.
            switch (_freq)
            {
                case 125:
                    Set_LF();
                    break;
                case 1356:
                    Set_HF();
                    break;
                case 868:
                    Set_UHF();
                    break;
            }
        }
        /// <summary>
        /// Set system mask for given frequency
        /// </summary>
        public void Set_LF()
        {
            // clear cb controls
            ClearPanel();

            // UNIQUE
            CheckBox lf_cb = new CheckBox();
            lf_cb.Content = "Unique"; 
            // Each Tag holds one system bit as a boxed uint. GetMask and SetMask unbox it as uint,
            // so an int Tag would throw there.
            lf_cb.Tag = 1u;
            // IsChecked is set before the handlers are attached, so building a panel raises no
            // MaskChanged. The LF default mask is 1.
            lf_cb.IsChecked = true; // checked by default
            lf_cb.Checked += new RoutedEventHandler(cb_Checked);
            lf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(lf_cb);

            // TITAN
            lf_cb = new CheckBox();
            lf_cb.Content = "Titan";
            lf_cb.Tag = 2u;
            lf_cb.Checked += new RoutedEventHandler(cb_Checked);
            lf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(lf_cb);
            
            // PSK
            lf_cb = new CheckBox();
            lf_cb.Content = "PSK";
            lf_cb.Tag = 4u;
            lf_cb.Checked += new RoutedEventHandler(cb_Checked);
            lf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
                        // add to panel
            this.stackPanel.Children.Add(lf_cb);

            // FDX_B
            lf_cb = new CheckBox();
            lf_cb.Content = "FDX-B";
            lf_cb.Tag = 16u;
            lf_cb.Checked += new RoutedEventHandler(cb_Checked);
            lf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(lf_cb);
        }

        /// <summary>
        /// Set system mask for given frequency
        /// </summary>
        public void Set_HF()
        {
            // clear cb controls
            ClearPanel();

            // HF_15693
            CheckBox hf_cb = new CheckBox();
            hf_cb.Content = "ISO 15693";
            // HF defaults are 1+2+8+16+256+2048, so GetMask returns 2331 right after Set_HF.
            hf_cb.Tag = 1u;
            hf_cb.IsChecked = true; // checked by default
            hf_cb.Checked += new RoutedEventHandler(cb_Checked);
            hf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(hf_cb);

            // HF_ILO
            hf_cb = new CheckBox();
            hf_cb.Content = "sydaRel-L";
            hf_cb.Tag = 2u;
            hf_cb.IsChecked = true; // checked by default
            hf_cb.Checked += new RoutedEventHandler(cb_Checked);
            hf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(hf_cb);

            // HF_IIDD
            hf_cb = new CheckBox();
            hf_cb.Content = "sydaRel-D";
            hf_cb.Tag = 4u;
            hf_cb.Checked += new RoutedEventHandler(cb_Checked);
            hf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(hf_cb);

            // HF_IIDG - mutually exclusive with pico
            sydarelG = new CheckBox();
            sydarelG.Content = "sydaRel-G";
            sydarelG.Tag = 8u;
            // This must stay before the handlers are attached. pico is still null here, and
            // cb_sydarelG_Checked would dereference it.
            sydarelG.IsChecked = true; // checked by default
            sydarelG.Checked += new RoutedEventHandler(cb_Checked);
            // cb_Checked runs first. Checking sydarelG while pico is on reports a mask with both 8 and
            // 512 set. The pico Unchecked that follows then reports the corrected mask.
            sydarelG.Checked += new RoutedEventHandler(cb_sydarelG_Checked);
            sydarelG.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(sydarelG);

            // HF_ARIO
            hf_cb = new CheckBox();
            hf_cb.Content = "ARIO ReadOnly";
            hf_cb.Tag = 16u;
            hf_cb.IsChecked = true; // checked by default
            hf_cb.Checked += new RoutedEventHandler(cb_Checked);
            hf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(hf_cb);

            // HF_I_CODE_UID
            hf_cb = new CheckBox();
            hf_cb.Content = "I-Code UID";
            hf_cb.Tag = 32u;
            hf_cb.Checked += new RoutedEventHandler(cb_Checked);
            hf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(hf_cb);

            // HF_I_CODE_LEGIC_PRIME_UID
            hf_cb = new CheckBox();
            hf_cb.Content = "LEGIC Prime UID";
            hf_cb.Tag = 64u;
            hf_cb.Checked += new RoutedEventHandler(cb_Checked);
            hf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(hf_cb);

            // HF_I_CODE_1
            hf_cb = new CheckBox();
            hf_cb.Content = "I-Code 1";
            hf_cb.Tag = 128u;
            hf_cb.Checked += new RoutedEventHandler(cb_Checked);
            hf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(hf_cb);

            // HF_ISO_14443a
            hf_cb = new CheckBox();
            hf_cb.Content = "ISO 14443-A";
            hf_cb.Tag = 256u;
            hf_cb.IsChecked = true; // checked by default
            hf_cb.Checked += new RoutedEventHandler(cb_Checked);
            hf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(hf_cb);

            // HF_IPICO - mutually exclusive with HF_IIDG
            pico = new CheckBox();
            pico.Content = "inside Pico-TAG";
            pico.Tag = 512u;
            pico.Checked += new RoutedEventHandler(cb_Checked);
            // This mirrors sydarelG. Listeners briefly see 520 (8|512) before the follow-up
            // MaskChanged clears bit 8.
            pico.Checked += new RoutedEventHandler(cb_pico_Checked);
            pico.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(pico);

            // HF_IIDP
            hf_cb = new CheckBox();
            hf_cb.Content = "sydaRel-P";
            hf_cb.Tag = 1024u;
            hf_cb.Checked += new RoutedEventHandler(cb_Checked);
            hf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(hf_cb);

            // HF_ISO_14443b
            hf_cb = new CheckBox();
            hf_cb.Content = "ISO 14443-B";
            hf_cb.Tag = 2048u;
            hf_cb.IsChecked = true; // checked by default
            hf_cb.Checked += new RoutedEventHandler(cb_Checked);
            hf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(hf_cb);
        }

        /// <summary>
        /// Set system mask for given frequency
        /// </summary>
        public void Set_UHF()
        {
            // clear cb controls
            ClearPanel();

            // UHF
            CheckBox hf_cb = new CheckBox();
            hf_cb.Content = "ISO 18000-6";
            hf_cb.Tag = 1u;
            hf_cb.IsChecked = true; // checked by default
            hf_cb.Checked += new RoutedEventHandler(cb_Checked);
            hf_cb.Unchecked += new RoutedEventHandler(cb_Checked);
            // add to panel
            this.stackPanel.Children.Add(hf_cb);
        }

        /// <summary>
        /// Checkbox selection/deselection signal. Send changed event to handlers
        /// </summary>
        /// <param name="sender">check box</param>
        /// <param name="e">unused</param>
        private void cb_Checked(object sender, RoutedEventArgs e)
        {
            // This runs for both Checked and Unchecked. During SetMask it fires once for every
            // checkbox whose state changes, not once per call.
            if (MaskChanged != null)
            {
                MaskChanged(GetMask());
            }
        }

        /// <summary>
        /// sydarelG checked signal. Disable pico chekbox
        /// </summary>
        /// <param name="sender">check box</param>
        /// <param name="e">unused</param>
        private void cb_sydarelG_Checked(object sender, RoutedEventArgs e)
        {
            // Only sydarelG carries this handler, and only on HF, so pico is set. Unchecking pico
            // raises a second MaskChanged.
            pico.IsChecked = false;
        }
        /// <summary>
        /// pico checked signal. Disable iidg chekbox
        /// </summary>
        /// <param name="sender">check box</param>
        /// <param name="e">unused</param>
        private void cb_pico_Checked(object sender, RoutedEventArgs e)
        {
            sydarelG.IsChecked = false;
        }
        /// <summary>
        /// Clear all selected options
        /// </summary>
        private void ClearCheckBoxes()
        {
            // clear all selected checkboxes
            foreach (CheckBox cb in this.stackPanel.Children)
            {
                // Each box that changes here raises MaskChanged with an intermediate mask.
                cb.IsChecked = false;
            }
        }

        /// <summary>
        /// Set current system mask value.
        /// </summary>
        public void SetMask(uint _systemMask)
        {
            // Clearing first unchecks every bit missing from _systemMask. Bits with no checkbox in
            // the current panel are ignored. If both 8 and 512 are set, sydarelG is checked first and
            // pico's handler then unchecks it, so pico wins and the panel shows bit 512 only. An
            // exception stops the loop and is swallowed, leaving the later boxes unchecked.
            try
            {
                ClearCheckBoxes();

                foreach (CheckBox cb in this.stackPanel.Children)
                {
                    if (((uint)(cb.Tag) & _systemMask) != 0)
                    {
                        cb.IsChecked = true;
                    }
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Get current system mask value.
        /// </summary>
        /// <returns></returns>
        public uint GetMask()
        {
            // An empty panel yields 0.
            uint _panel_mask = 0;

            try
            {
                foreach (CheckBox cb in this.stackPanel.Children)
                {
                    // A null IsChecked throws here. The catch then returns only the bits gathered
                    // so far.
                    if (cb.IsChecked.Value)
                    {
                        _panel_mask |= (UInt32)cb.Tag;
                    }
                }
            }
            catch
            { }

            return _panel_mask;
        }
    }
}
