/*
 * Wraps common WinForms chores: message boxes, filling a combo box with a numeric range, Ctrl+A
 * selection, folder picking, link labels and bulk checking of a CheckedListBox. Each helper acts
 * directly on the control passed in and keeps no state of its own.
 */
using System.Windows.Forms;
using System.Diagnostics;

namespace ValvoVel
{
    public static class FormUtil
    {
        public static bool Confirm(string message)
        {
            // True only when the user answers Yes.
            return MessageBox.Show(message, "Confirm!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// Fills 1 to 12 and, when asked, selects today's month.
        /// </summary>
        public static void FillComboxBoxMonth(ComboBox cbx, bool addItemAll, bool selectCurrentMonth)
        {
            object defaultValue = null;
            if (selectCurrentMonth)
                defaultValue = System.DateTime.Today.Month;

            FillComboxBoxNumber(cbx, 1, 12, defaultValue, addItemAll);
        }

        /// <summary>
        /// Adds minValue to maxValue inclusive as int items, after an optional "All" item at index
        /// 0. defaultValue must be null or a boxed int, since it is unboxed to int; on a match the
        /// item just added is selected, so with "All" present the value 3 lands at index 3.
        /// </summary>
        public static void FillComboxBoxNumber(ComboBox cbx, int minValue, int maxValue, object defaultValue, bool addItemAll)
        {
            cbx.Items.Clear();

            if (addItemAll) cbx.Items.Add("All");

            for (int i = minValue; i <= maxValue; i++)
            {
                cbx.Items.Add(i);
                if (defaultValue != null && (int)defaultValue == i)
                {
                    cbx.SelectedIndex = cbx.Items.Count - 1;
                }
            }
        }

        public static void ShowErrorMessage(string errorMessage)
        {
            MessageBox.Show(errorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void HandleControlA(TextBoxBase textBoxBase, KeyEventArgs e)
        {
            // ModifierKeys must equal Control exactly, so Ctrl+Shift+A does not select all.
            if (Control.ModifierKeys == Keys.Control)
            {
                if (e.KeyCode == Keys.A)
                {
                    textBoxBase.SelectAll();
                }
            }
        }

        /// <summary>
        /// Same Ctrl+A rule, applied to a combo box's editable text.
        /// </summary>
        public static void HandleControlA(ComboBox comboBox, KeyEventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control)
            {
                if (e.KeyCode == Keys.A)
                {
                    comboBox.SelectAll();
                }
            }
        }

        public static void ShowFolderBrowser(TextBox txtFolder)
        {
            // The dialog starts at the desktop; the text box changes only when the user confirms
            // with OK.
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            folderDialog.RootFolder = System.Environment.SpecialFolder.Desktop;

            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                txtFolder.Text = folderDialog.SelectedPath;
            }
        }

        public static void SetLink(LinkLabel linkLabel, string url)
        {
            // Only the first existing link is removed, then one link spanning the whole label text
            // is added with url as its data.
            if (linkLabel.Links.Count > 0) linkLabel.Links.Remove(linkLabel.Links[0]);
            linkLabel.Links.Add(0, linkLabel.Text.Length, url);
        }

        public static void OpenLink(LinkLabel.Link link)
        {
            // Hands the link data to Process.Start; an empty string starts nothing.
            if (!string.IsNullOrEmpty(link.LinkData.ToString()))
            {
                ProcessStartInfo processStartInfo =
                    new ProcessStartInfo(link.LinkData.ToString());
                Process.Start(processStartInfo);
            }
        }

        public static void SetLabelText(Label label, string text)
        {
            label.Text = text;
        }

        public static void EnableControl(Control control, bool enabled)
        {
            control.Enabled = enabled;
        }

        public static void CheckAll(CheckedListBox checkListBox)
        {
            CheckAll(checkListBox, true);
        }

        public static void UncheckAll(CheckedListBox checkListBox)
        {
            CheckAll(checkListBox, false);
        }

        /// <summary>
        /// Skips the work when the list is already all checked or all unchecked. BeginUpdate and
        /// EndUpdate hold back repainting while every item is set.
        /// </summary>
        public static void CheckAll(CheckedListBox checkListBox, bool value)
        {
            if (value)
            {
                if (checkListBox.CheckedItems.Count != checkListBox.Items.Count)
                {
                    checkListBox.BeginUpdate();
                    for (int i = 0; i < checkListBox.Items.Count; i++)
                        checkListBox.SetItemChecked(i, true);
                    checkListBox.EndUpdate();
                }
            }
            else
            {
                if (checkListBox.CheckedItems.Count != 0)
                {
                    checkListBox.BeginUpdate();
                    for (int i = 0; i < checkListBox.Items.Count; i++)
                        checkListBox.SetItemChecked(i, false);
                    checkListBox.EndUpdate();
                }
            }
        }
    }
}
