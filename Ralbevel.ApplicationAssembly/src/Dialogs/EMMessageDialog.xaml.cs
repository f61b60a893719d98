/*
 * Builds a message window entirely in the constructor. The title is the product title, the image
 * value picks a system icon that is converted to a WPF bitmap, and each flag set in the buttons
 * mask adds one button. Each button's click sets DialogResult, which closes a window shown with
 * ShowDialog and returns that value to the caller. The IntPtr constructor runs the Window one with
 * no owner, then attaches a native owner handle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Ralbevel.ApplicationUtils;

namespace Ralbevel.ApplicationAssembly
{
    /// <summary>
    /// The message with the icon that EMMessageBoxImage names and one button per flag set; Yes, Ok
    /// and Apply give DialogResult true, No and Cancel false.
    /// </summary>
    public partial class EMMessageDialog : Window
    {
        public EMMessageDialog(Window owner, string message, EMApplicationAssembly.EMMessageDialogButtons buttons, EMApplicationAssembly.EMMessageBoxImage image)
        {
            InitializeComponent();
            Owner = owner;
            Title = AppHelper.Instance.ProductTitle;
            txtMessage.Text = message;

            System.Drawing.Icon icon = null;
            switch (image)
            {
                case EMApplicationAssembly.EMMessageBoxImage.Error: icon = System.Drawing.SystemIcons.Error; break;
                case EMApplicationAssembly.EMMessageBoxImage.Question: icon = System.Drawing.SystemIcons.Question; break;
                case EMApplicationAssembly.EMMessageBoxImage.Warning: icon = System.Drawing.SystemIcons.Warning; break;
                case EMApplicationAssembly.EMMessageBoxImage.Information: icon = System.Drawing.SystemIcons.Information; break;
            }
            // Any image value outside the four cases above leaves icon null, so the image control
            // is collapsed rather than left empty.
            if (icon != null)
                imgIcon.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            else
                imgIcon.Visibility = Visibility.Collapsed;

            // Buttons are added in this fixed order (Yes, No, OK, Cancel, Apply), whatever order
            // the flags were combined in. A mask of 0 adds no button.
            AddButton(buttons, EMApplicationAssembly.EMMessageDialogButtons.ButtonYes, "Yes", true);
            AddButton(buttons, EMApplicationAssembly.EMMessageDialogButtons.ButtonNo, "No", false);
            AddButton(buttons, EMApplicationAssembly.EMMessageDialogButtons.ButtonOk, "OK", true);
            AddButton(buttons, EMApplicationAssembly.EMMessageDialogButtons.ButtonCancel, "Cancel", false);
            AddButton(buttons, EMApplicationAssembly.EMMessageDialogButtons.ButtonApply, "Apply", true);
        }

        public EMMessageDialog(IntPtr owner, string message, EMApplicationAssembly.EMMessageDialogButtons buttons, EMApplicationAssembly.EMMessageBoxImage image)
            : this((Window)null, message, buttons, image)
        {
            new WindowInteropHelper(this).Owner = owner;
        }

        private void AddButton(EMApplicationAssembly.EMMessageDialogButtons buttons, EMApplicationAssembly.EMMessageDialogButtons flag, string text, bool result)
        {
            // A flag counts as present when its bits overlap the mask. For example, the mask
            // ButtonYes|ButtonNo with the flag ButtonOk gives 0, so no OK button is added.
            if ((buttons & flag) == 0)
                return;
            Button button = new Button();
            button.Content = text;
            button.MinWidth = 80;
            button.Margin = new Thickness(6, 0, 0, 0);
            // The anonymous delegate captures this call's result parameter, so each button returns
            // its own true or false.
            button.Click += delegate { DialogResult = result; };
            panelButtons.Children.Add(button);
        }
    }
}
