/*
 * Builds a panel of toggle buttons, one for each XML profile file in the application data
 * Profiles/Video folder, grouped under letter headings with separators between groups, and selects
 * the button whose position is stored in the registry. Clicking a button loads that file into the
 * sliders, combo boxes and check boxes for video bitrate, screen size, fit and enhance modes,
 * frame rate, audio bitrate, channels and sample rate. Saving writes those controls back into the
 * same XML file, stores the checked button's position in the registry, and slides the main window
 * to its input list. Each button's Tag holds its file path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Xml;
using System.IO;
using System.Windows.Interop;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Ralbevel.ApplicationUtils;
using Path = System.IO.Path;


namespace MobileVideo4
{
    public partial class ucOutputFormat : UserControl
    {
		#region variables
		/// <summary>
		/// Main window taken from Application.Current with an 'as' cast, so it is null if that
		/// window is of another type; used only to slide to ctrlInputList after saving.
		/// </summary>
		MainWindow mainWindow;

        /// <summary>
        /// Path last passed to LoadVideoProfile. It is set before the XML is parsed, so it keeps
        /// the path even if parsing then throws.
        /// </summary>
        public string currentProfile;
        public string currentFormat;

        /// <summary>
        /// True when the folder held at least one .xml file, even if none of them produced a
        /// button; stays false if the folder lookup threw.
        /// </summary>
        public bool hasProfiles;
		#endregion

        #region initialization
		public ucOutputFormat()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;

            // The list must exist before the stored index is read, because that index addresses
            // panelVideoProfiles.Children directly.
            FillVideoProfileList();

            // The stored value is a position among all panel children, headings and separators
            // included, not a count of buttons. The default 1 is the first button, since child 0
            // is always the first heading. Example: children [heading A, button, separator,
            // heading B, button], so 4 selects the second button.
            int profile = AppHelper.Instance.GetRegistryInt("Output", "iVideoProfile", 1);
            try
            {
                // An index past the end selects nothing. An index that lands on a heading or
                // separator makes the 'as' cast give null, and the resulting exception is traced.
                if (panelVideoProfiles.Children.Count > profile)
                {
                    // The profile is loaded before the button is checked, so if the XML throws,
                    // the button stays unchecked.
                    LoadVideoProfile((string)(panelVideoProfiles.Children[profile] as ToggleButton).Tag);
                    (panelVideoProfiles.Children[profile] as ToggleButton).IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "ucOutputFormat");
            }

            // Registering the secondary GUI brush under the system highlight key makes selected
            // items in child controls use that colour. FindResource throws if the resource is
            // absent.
            SolidColorBrush brushHighlightColor = (SolidColorBrush)this.FindResource("Brush_Gui2ndColor");
            this.Resources.Add(SystemColors.HighlightBrushKey, brushHighlightColor);

        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reads each *.xml file, takes its root sName attribute as the label, and adds controls in
        /// the order GetFiles returns them. A new heading starts whenever a file name's upper-cased
        /// first character differs from the current one, so files sharing a letter group only when
        /// they are adjacent. A file that fails to load or lacks sName is traced and adds no
        /// control.
        /// </summary>
        private void FillVideoProfileList()
        {
            // No file name starts with this value, so the first file that loads always opens a
            // heading.
            string firstChar = "?";
            try
            {
                string profilePath = Path.Combine(AppHelper.Instance.ApplicationDataPath, "Profiles", "Video");
                DirectoryInfo di = new DirectoryInfo(profilePath);

                // Throws if the folder is missing; the outer catch traces that as no profiles.
                FileInfo[] profiles = di.GetFiles("*.xml");
                hasProfiles = profiles != null && profiles.Length > 0;

                int itemIndex = 0;
                foreach (FileInfo fi in profiles)
                {
                    // Full path that is stored in the button's Tag and later handed to
                    // LoadVideoProfile and SaveVideoProfile.
                    string profileFile = Path.Combine(profilePath, fi.Name);
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, external DTDs and entities are not fetched while
                        // loading.
                        doc.XmlResolver = null;
                        doc.Load(profileFile);
                        XmlElement root = doc.DocumentElement;
                        XmlNode node = root.SelectSingleNode("@sName");
                        // node is null when the root lacks sName, so this throws and the file is
                        // skipped before any control is added.
                        string profileName = node.Value;

                        if (!fi.Name.ToUpper().StartsWith(firstChar))
                        {
                            // itemIndex counts buttons added so far, so a separator goes only
                            // between groups, never above the first.
                            if (itemIndex != 0)
                            {
                                Rectangle rectSeparator = new Rectangle();
                                rectSeparator.Fill = Brushes.DarkGray;
                                rectSeparator.Width = 160;
                                rectSeparator.Height = 1;
                                rectSeparator.Margin = new Thickness(8, 0, 8, 0);
                                panelVideoProfiles.Children.Add(rectSeparator);
                            }

                            // Remove(1) keeps just the first character; for example "hd_phone.xml"
                            // gives "H".
                            firstChar = fi.Name.ToUpper().Remove(1);

                            TextBlock txtLetter = new TextBlock();
                            txtLetter.Text = firstChar;
                            txtLetter.Width = 160;
                            txtLetter.Height = 31;
                            txtLetter.FontSize = 18;
                            txtLetter.FontWeight = FontWeights.Medium;
                            txtLetter.Margin = new Thickness(8, 4, 4, 0);
                            if (itemIndex == 0)
                            {
                                // Only the first heading gets one extra pixel of top margin.
                                txtLetter.Margin = new Thickness(8, 5, 4, 0);
                            }
                            panelVideoProfiles.Children.Add(txtLetter);
                        }

                        ToggleButton tbProfile = new ToggleButton();
                        // All profile buttons share this handler, which unchecks the others so
                        // only one stays selected.
                        tbProfile.Click += new RoutedEventHandler(VideoProfileItem_Click);
                        tbProfile.Width = 160;
                        tbProfile.Height = 32;
                        tbProfile.HorizontalContentAlignment = HorizontalAlignment.Left;
                        tbProfile.Margin = new Thickness(4, 2, 4, 2);

                        TextBlock tb = new TextBlock();

                        tb.Text = profileName;
                        tb.Margin = new Thickness(4, 0, 0, 0);

                        tb.TextTrimming = TextTrimming.CharacterEllipsis;

                        // Measures the label in the control's own font. 156 is the button width
                        // 160 less the text block's 4-pixel left margin, so labels that the
                        // ellipsis would cut get their full name as a tooltip.
                        FormattedText descriptionText = new FormattedText(profileName, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                            new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize, Brushes.Black);

                        if (descriptionText.Width >= 156)
                        {
                            tbProfile.ToolTip = profileName;
                        }


                        descriptionText = null;

                        tbProfile.Content = tb;
                        // The Tag is the only link from a button to its file.
                        tbProfile.Tag = profileFile;

                        tbProfile.Style = (Style)this.FindResource("PortalButtonStyle");

                        panelVideoProfiles.Children.Add(tbProfile);
                        itemIndex++;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("Error loading profile: {0}", ex.Message), "MobileVideo4.ucOutputFormat");
                    }

                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("No profiles found: {0}", ex.Message), "MobileVideo4.ucOutputFormat");
            }

        }

        #endregion

        #region event handlers

        #region video
        /// <summary>
        /// Unchecks every toggle button, then re-checks the sender, because a ToggleButton flips
        /// its own state on click and a second click would otherwise leave it unchecked. A sender
        /// of another type leaves path null, and LoadVideoProfile returns at once. Load exceptions
        /// are not caught here.
        /// </summary>
        private void VideoProfileItem_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement ui in panelVideoProfiles.Children)
            {
                if (ui.GetType() == typeof(ToggleButton))
                {
                    (ui as ToggleButton).IsChecked = false;
                }
            }
            string path = null;
            if (sender.GetType() == typeof(ToggleButton))
            {
                (sender as ToggleButton).IsChecked = true;
                path = (string)(sender as ToggleButton).Tag;
            }
            
            LoadVideoProfile(path);

        }
        #endregion

        #endregion

        #region methods

        /// <summary>
        /// Pushes profile values into the controls. Video values come from the first child of the
        /// video vEncoders node, audio values from the first child of the audio one. Missing nodes
        /// for video bitrate, resize, screen sizes or frame rates throw out of the method, leaving
        /// the later controls as they were. The audio reads are mostly wrapped in try blocks, so a
        /// missing node there keeps the default set just before it.
        /// </summary>
        private void LoadVideoProfile(string path)
        {
            if (path == null) return;

            {
                currentProfile = path;

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);
                XmlElement root = doc.DocumentElement;
                XmlNode node = null;

                node = root.SelectSingleNode("m_CmFile/m_CmVideo/vEncoders");
                // Only the first encoder entry is read; any siblings are ignored.
                node = node.FirstChild;

                String minValue = node.SelectSingleNode("iBitrate/@minValue").Value;
                // Base-10 parse; a non-numeric attribute throws FormatException.
                int min = Convert.ToInt32(minValue, 10);
                String maxValue = node.SelectSingleNode("iBitrate/@maxValue").Value;
                int max = Convert.ToInt32(maxValue, 10);
                String curValue = node.SelectSingleNode("iBitrate/@value").Value;
                int val = Convert.ToInt32(curValue, 10);
                // Value is set after Minimum and Maximum, so the slider coerces it into the new
                // range.
                sliderBitrateVideo.Minimum = min;
                sliderBitrateVideo.Maximum = max;
                sliderBitrateVideo.Value = val;

                //Resize Mode
                node = root.SelectSingleNode("m_CmFile/eResizeMode/@dwUserChoice");
                String strResizeMode = node.Value;
                // Zero means resizing is off and greys out the three size combos; any other value
                // enables them. The same attribute is read again below as the fit mode.
                int iResizeMode = Convert.ToInt32(strResizeMode, 10);
                if (iResizeMode == 0)
                {
                    //Screen size unchanged
                    checkChangeScreensize.IsChecked = false;
                    comboScreensize.IsEnabled = false;
                    comboFitScreensize.IsEnabled = false;
                    comboResizeMode.IsEnabled = false;
                }
                else
                {
                    //Resize mode
                    checkChangeScreensize.IsChecked = true;
                    comboScreensize.IsEnabled = true;
                    comboFitScreensize.IsEnabled = true;
                    comboResizeMode.IsEnabled = true;
                }

                node = root.SelectSingleNode("m_CmDevice/vDeviceScreenSizes");
                int screensizes = node.ChildNodes.Count;
                
                try
                {
                    comboScreensize.Items.Clear();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ucOutputFormat");
                }

                // Each child's sName becomes one item in document order, so item positions match
                // the m_lChoice index that SaveVideoProfile writes back.
                for (int i = 0; i < screensizes; i++)
                {
                    XmlNode n = node.ChildNodes[i];
                    string name = n.SelectSingleNode("@sName").Value;
                    comboScreensize.Items.Add(name);
                }
                // The last size is preselected first, then replaced by the stored m_lChoice below.
                comboScreensize.SelectedIndex = screensizes - 1;

                string sScreensize = root.SelectSingleNode("m_CmDevice/vDeviceScreenSizes/@m_lChoice").Value;
                Int32 iScreensize = Convert.ToInt32(sScreensize, 10);
                comboScreensize.SelectedIndex = iScreensize;

                string sFitMode = root.SelectSingleNode("m_CmFile/eResizeMode/@dwUserChoice").Value;
                Int32 iFitMode = Convert.ToInt32(sFitMode, 10);
                // Fit mode is stored 1-based: 1 selects item 0 and 3 selects item 2, while 0 or
                // below also selects item 0. SaveVideoProfile writes SelectedIndex + 1 back.
                if (iFitMode <= 0)
                {
                    comboFitScreensize.SelectedIndex = 0;
                }
                else
                {
                    comboFitScreensize.SelectedIndex = iFitMode - 1;
                }


                // The image enhance mode is shown in comboResizeMode with the same 1-based mapping
                // as the fit mode.
                string sDenoise = root.SelectSingleNode("m_CmFile/eImageEnhanceMode/@dwUserChoice").Value;
                Int32 iDenoise = Convert.ToInt32(sDenoise, 10);
                if (iDenoise <= 0)
                {
                    comboResizeMode.SelectedIndex = 0;
                }
                else
                {
                    comboResizeMode.SelectedIndex = iDenoise - 1;
                }

                string bFramerate = root.SelectSingleNode("m_CmFile/bChangeFrameRate/@value").Value;
                int iFramerate = Convert.ToInt32(bFramerate, 10);
                // Only the exact value 1 turns frame-rate change on.
                if (iFramerate == 1)
                {
                    checkChangeFramerate.IsChecked = true;
                    comboFramerate.IsEnabled = true;
                }
                else
                {
                    checkChangeFramerate.IsChecked = false;
                    comboFramerate.IsEnabled = false;
                }


                string sFrameRates = root.SelectSingleNode("m_CmDevice/vDeviceFrameRate/@vlValues").Value;
                // The pattern takes runs that start with a word character and stop at the next
                // semicolon, so "25000;29970;" yields "25000" and "29970". Rates are stored in
                // thousandths, so these show as 25 and 29.97.
                MatchCollection mc = Regex.Matches(sFrameRates, @"(\w)([^;]*)");

                try
                {
                    comboFramerate.Items.Clear();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ucOutputFormat");
                }

                for (int i = 0; i < mc.Count; i++)
                {
                    string value = mc[i].Value;
                    // Convert.ToInt32 throws on a fractional or non-numeric entry.
                    double dValue = Convert.ToInt32(value, 10);
                    dValue = dValue / 1000.0;
                    comboFramerate.Items.Add(dValue);
                }
                // The last rate is preselected, then replaced by lUserChoice below.
                comboFramerate.SelectedIndex = mc.Count - 1;

                String currentUserFramerate = root.SelectSingleNode("m_CmDevice/vDeviceFrameRate/@lUserChoice").Value;
                int iUserCurrent = Convert.ToInt32(currentUserFramerate, 10);

                comboFramerate.SelectedIndex = iUserCurrent;

                node = root.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
                node = node.FirstChild;

                // Stays null when the vBitrate node is missing, because reading .Value from a null
                // node throws into the catch.
                string vlValues = null;
                try
                {
                    vlValues = node.SelectSingleNode("vBitrate/@vlValues").Value;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ucOutputFormat");
                }

                try
                {
                    // Old ticks are removed so they don't mix with the new profile's.
                    sliderBitrateAudio.Ticks.Clear();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ucOutputFormat");
                }
                if (vlValues != null)
                {
                    MatchCollection m = Regex.Matches(vlValues, @"(\w)([^;]*)");

                    // Each value becomes a tick; the first sets Minimum and the last sets Maximum,
                    // which assumes ascending order. Value follows each tick, so it ends on the
                    // last one unless the user choice below replaces it. Example: "64;128;192;"
                    // gives range 64–192 and value 192.
                    for (int i = 0; i < m.Count; i++)
                    {
                        string value = m[i].Value;
                        int ivalue = Convert.ToInt32(value, 10);
                        sliderBitrateAudio.Ticks.Add(ivalue);

                        if (i == 0)
                        {
                            sliderBitrateAudio.Minimum = ivalue;
                        }

                        if (i == m.Count - 1)
                        {
                            sliderBitrateAudio.Maximum = ivalue;
                        }

                        sliderBitrateAudio.Value = ivalue;
                    }
                }
                else
                {
                    // Without a list, the slider is pinned to one fixed value with no ticks.
                    sliderBitrateAudio.Minimum = 1411;
                    sliderBitrateAudio.Maximum = 1411;
                    sliderBitrateAudio.Value = 1411;
                }

                try
                {
                    String userValue = node.SelectSingleNode("vBitrate/@lUserChoice").Value;
                    int userValueInt = Convert.ToInt32(userValue, 10);

                    // lUserChoice indexes Ticks. In the pinned case Ticks is empty, so the indexer
                    // throws and the trace keeps the fixed value.
                    sliderBitrateAudio.Value = sliderBitrateAudio.Ticks[userValueInt];
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ucOutputFormat");
                }



                node = root.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
                node = node.FirstChild;

                // Item 0 is the default. A stored "3" selects item 0 and any other value selects
                // item 1; saving writes "3" for item 0 and "0" for item 1, so other item-1 values
                // come back as "0".
                comboChannelsAudio.SelectedIndex = 0;
                try
                {
                    string eStereoMode = node.SelectSingleNode("eStereoMode/@dwUserChoice").Value;

                    if (eStereoMode != "3")
                    {
                        comboChannelsAudio.SelectedIndex = 1;
                    }
                    else
                    {
                        comboChannelsAudio.SelectedIndex = 0;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ucOutputFormat");
                }

                node = root.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
                node = node.FirstChild;

                // Default list with one rate, used when the vSampletrate node or attribute is
                // missing.
                string sampleRatesString = "8000;";

                try
                {
                    sampleRatesString = node.SelectSingleNode("vSampletrate/@vlValues").Value;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ucOutputFormat");
                }

                MatchCollection samplerates = Regex.Matches(sampleRatesString, @"(\w)([^;]*)");

                comboSamplerateAudio.Items.Clear();
                // Items are strings, and the selection moves with the loop, so the last rate is
                // selected until lUserChoice replaces it.
                for (int i = 0; i < samplerates.Count; i++)
                {
                    string value = samplerates[i].Value;
                    comboSamplerateAudio.Items.Add(value);
                    comboSamplerateAudio.SelectedIndex = i;
                }

                try
                {
                    String sampleRatesSelected = node.SelectSingleNode("vSampletrate/@lUserChoice").Value;
                    int iSampleRatesSelected = Convert.ToInt32(sampleRatesSelected, 10);

                    comboSamplerateAudio.SelectedIndex = iSampleRatesSelected;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ucOutputFormat");
                }





            }

        }

        /// <summary>
        /// Reopens the file from disk, overwrites only the attributes tied to controls, and saves
        /// over the same path; all other content stays as loaded. Most lookups here are unguarded,
        /// so a missing node or unexpected combo text throws before doc.Save and leaves the file
        /// unchanged.
        /// </summary>
        private void SaveVideoProfile(string path)
        {
            if (path == null) return;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            XmlNode node = root.SelectSingleNode("m_CmFile/m_CmVideo/vEncoders");
            node = node.FirstChild;

            // The slider value is truncated to an int, so 1499.7 saves as 1499.
            node.SelectSingleNode("iBitrate/@value").Value = ((int)sliderBitrateVideo.Value).ToString();

            XmlNode n = root.SelectSingleNode("m_CmFile/eResizeMode/@dwUserChoice");
            if (n != null)
            {
                // Fit mode is written 1-based, matching the mapping in LoadVideoProfile.
                int userChoiceFit = comboFitScreensize.SelectedIndex + 1;
                n.Value = userChoiceFit.ToString();
            }

            // Runs after the fit value, so an unchecked box replaces it with 0, which
            // LoadVideoProfile reads as resizing off.
            XmlNode n2 = root.SelectSingleNode("m_CmFile/eResizeMode/@dwUserChoice");
            if (n2 != null)
            {
                if (checkChangeScreensize.IsChecked == false)
                {
                    n2.Value = "0";
                }
            }

            root.SelectSingleNode("m_CmDevice/vDeviceScreenSizes/@m_lChoice").Value = comboScreensize.SelectedIndex.ToString();

            // The combo text is split at spaces: everything before the first space is the width
            // and everything after the last space is the height, so "640 x 480" gives 640 and 480.
            // Text without a space makes Remove throw.
            string result = comboScreensize.Text;
            string width_string = result.Remove(result.IndexOf(" "));
            int iWidth = Convert.ToInt32(width_string, 10);
            string height_string = result.Remove(0, result.LastIndexOf(" ") + 1);
            int iHeight = Convert.ToInt32(height_string, 10);
            // These values are written under the video encoder node.
            node.SelectSingleNode("iResize_height/@value").Value = iHeight.ToString();
            node.SelectSingleNode("iResize_width/@value").Value = iWidth.ToString();

            XmlNode n3 = root.SelectSingleNode("m_CmFile/eImageEnhanceMode/@dwUserChoice");
            if (n3 != null)
            {
                int userChoiceDenoise = comboResizeMode.SelectedIndex + 1;
                n3.Value = userChoiceDenoise.ToString();
            }

            XmlNode n4 = root.SelectSingleNode("m_CmFile/bChangeFrameRate/@value");
            if (n4 != null)
            {
                if (checkChangeFramerate.IsChecked == false)
                {
                    n4.Value = "0";
                }
                else
                {
                    n4.Value = "1";
                }
            }
            // The frame-rate index is saved even when frame-rate change is unchecked.
            root.SelectSingleNode("m_CmDevice/vDeviceFrameRate/@lUserChoice").Value = comboFramerate.SelectedIndex.ToString();
            
            XmlNode n5 = root.SelectSingleNode("m_CmFile/dFrameRate/@value");

            // Commas become points, so a rate shown as 29,97 under a comma-decimal culture is
            // stored as 29.97.
            string fr_string = comboFramerate.Text;
            n5.Value = fr_string.Replace(",",".");

            
            //Audio
            node = root.SelectSingleNode("m_CmFile/m_CmAudio/vEncoders");
            node = node.FirstChild;

            XmlNode nChannels = node.SelectSingleNode("eStereoMode/@dwUserChoice");

            try
            {
                // Item 0 maps to stereo mode "3" and any other item to "0". If eStereoMode is
                // missing, nChannels is null and the failed write is traced.
                if (comboChannelsAudio.SelectedIndex == 0)
                {
                    nChannels.Value = "3";
                }
                else
                {
                    nChannels.Value = "0";
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "ucOutputFormat");
            }

            XmlNode nSamplerate = node.SelectSingleNode("vSampletrate/@lUserChoice");
            if (nSamplerate != null)
            {
                nSamplerate.Value = comboSamplerateAudio.SelectedIndex.ToString();
            }

            // Finds the tick equal to the slider value; for ticks 64, 128, 192 and value 128 it
            // saves 1. With no exact match the loop ends on the last index, and with no ticks the
            // index stays 0.
            int index = 0;

            for (int i = 0; i < sliderBitrateAudio.Ticks.Count; i++)
            {
                index = i;
                if (sliderBitrateAudio.Ticks[i] == sliderBitrateAudio.Value) break;
            }

            XmlNode nABitrate = node.SelectSingleNode("vBitrate/@lUserChoice");
            if (nABitrate != null)
            {
                nABitrate.Value = index.ToString();
            }

            XmlNode nExt = root.SelectSingleNode("m_CmFile/sFileExt/@defValue");
            string fileExt = nExt.Value;

            doc.Save(path);
        }
        #endregion

  

        #region output button events

        /// <summary>
        /// Records the checked button's position among all panel children, then its Tag path,
        /// saves, and slides back. The counter also advances past headings and separators, matching
        /// how the constructor indexes Children. If no button is checked, the counter ends at the
        /// child count, path stays null, and SaveVideoProfile returns without writing.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {

            int profile = 0;
            foreach (UIElement c in panelVideoProfiles.Children)
            {
                if (c.GetType() == typeof(ToggleButton))
                {
                    if ((c as ToggleButton).IsChecked == true)
                        break;
                }
                profile++;
            }

            AppHelper.Instance.SetRegistryInt("Output", "iVideoProfile", profile);

            string path = null;
            foreach (UIElement c in panelVideoProfiles.Children)
            {
                if (c.GetType() == typeof(ToggleButton))
                {
                    if ((c as ToggleButton).IsChecked == true)
                    {
                        path = (string)(c as ToggleButton).Tag;
                        break;
                    }
                }
            }

            SaveVideoProfile(path);
            mainWindow.SlideTo(mainWindow.ctrlInputList);
        }

        /// <summary>
        /// Runs the save handler with null arguments, which it never reads, so cancelling also
        /// writes the controls to the file and slides to the input list.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            BtnSave_Click(null, null);
        }

        #endregion

        #region GUI logic

        /// <summary>
        /// Uses the same enable rule as LoadVideoProfile. Unchecking only disables the combos;
        /// SaveVideoProfile turns the unchecked state into resize mode 0.
        /// </summary>
        private void checkChangeScreensize_Click(object sender, RoutedEventArgs e)
        {
            if (checkChangeScreensize.IsChecked == false)
            {
                comboScreensize.IsEnabled = false;
                comboFitScreensize.IsEnabled = false;
                comboResizeMode.IsEnabled = false;
            }
            else
            {
                comboScreensize.IsEnabled = true;
                comboFitScreensize.IsEnabled = true;
                comboResizeMode.IsEnabled = true;
            }
        }

        /// <summary>
        /// Using != true treats an indeterminate (null) state as off.
        /// </summary>
        private void checkChangeFramerate_Click(object sender, RoutedEventArgs e)
        {
            if (checkChangeFramerate.IsChecked != true)
            {
                comboFramerate.IsEnabled = false;
            }
            else
            {
                comboFramerate.IsEnabled = true;
 
            }
        }

        /// <summary>
        /// Values of 2000 or more are labelled bit/s and lower ones kbit/s; only the label changes,
        /// not the value, so 128 shows as kbit/s.
        /// </summary>
        private void sliderBitrateAudio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if(sliderBitrateAudio.Value >=2000)
            {
                txtAudioBitrateUnits.Text = "bit/s";
            }
            else
            {
                txtAudioBitrateUnits.Text = "kbit/s";
            }
        }

        #endregion
    }
}
