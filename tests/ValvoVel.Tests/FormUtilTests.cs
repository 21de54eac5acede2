/*
 * Drives FormUtil's dialogs, combo box fillers, select-all handling, link helpers and check
 * helpers against real WinForms controls. A modal dialog is answered by a polling timer that is
 * set up before the call that opens it. The timer ticks on the dialog's own message loop, finds
 * the window by its title, and sets its result or clicks a button, which closes the dialog and
 * lets the call return. Find and FindNode search control and node trees depth first. Xdotool sends
 * real X key events so that a held Ctrl key is seen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ValvoVel.Tests
{
    /// <summary>
    /// Runs in a real window under Xvfb (xvfb-run -a dotnet test).
    /// </summary>
    public class FormUtilTests
    {
        /// <summary>
        /// Starts a timer that waits for the open form with the given title and hands it to act.
        /// </summary>
        static Timer WhenFormOpens(string title, Action<Form> act)
        {
            // This is the WinForms timer, so its ticks run on the UI thread and only while a
            // message loop is pumping, such as the loop inside a modal dialog.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // The open forms are copied before searching so the collection is not read while
                // it changes. A form matches only on its exact title, and until one appears each
                // tick just returns.
                Form form = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.Text == title);
                if (form == null) return;
                // Stopping before act ensures the handler runs once even if the dialog is still
                // open on the next tick.
                timer.Stop();
                act(form);
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Each control is tested before its children, so the result is the first match in
        /// depth-first order, or null if nothing matches.
        /// </summary>
        static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                // Controls of other types give null here; they are not returned but are still
                // searched into.
                T found = control as T;
                if (found != null && match(found)) return found;
                found = Find(control, match);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Same depth-first search as Find, but over tree nodes, matching the exact text.
        /// </summary>
        static TreeNode FindNode(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Text == text) return node;
                TreeNode found = FindNode(node.Nodes, text);
                if (found != null) return found;
            }
            return null;
        }

        [Fact]
        public void ConfirmAndErrorMessage()
        {
            // Setting DialogResult closes the modal form, so Confirm returns: Yes maps to true and
            // No to false.
            WhenFormOpens("Confirm!", f => f.DialogResult = DialogResult.Yes);
            Assert.True(FormUtil.Confirm("Go on?"));
            WhenFormOpens("Confirm!", f => f.DialogResult = DialogResult.No);
            Assert.False(FormUtil.Confirm("Go on?"));

            bool shown = false;
            // The flag proves that a dialog titled "Error" was actually shown before
            // ShowErrorMessage returned.
            WhenFormOpens("Error", f => { shown = true; f.DialogResult = DialogResult.OK; });
            FormUtil.ShowErrorMessage("Broken");
            Assert.True(shown);
        }

        [Fact]
        public void FillComboBoxes()
        {
            ComboBox cbx = new ComboBox();
            // The range 5 to 9 is inclusive, which gives five items. The items are ints, and 7 is
            // selected by value.
            FormUtil.FillComboxBoxNumber(cbx, 5, 9, 7, false);
            Assert.Equal(new object[] { 5, 6, 7, 8, 9 }, cbx.Items.Cast<object>().ToArray());
            Assert.Equal(7, cbx.SelectedItem);

            // With the flag set, "All" becomes the first item while 7 stays selected.
            FormUtil.FillComboxBoxNumber(cbx, 5, 9, 7, true);
            Assert.Equal("All", cbx.Items[0]);
            Assert.Equal(7, cbx.SelectedItem);

            // With both flags on, the month filler holds 13 items and selects today's month as an
            // int.
            FormUtil.FillComboxBoxMonth(cbx, true, true);
            Assert.Equal(13, cbx.Items.Count);
            Assert.Equal(DateTime.Today.Month, cbx.SelectedItem);
        }

        /// <summary>
        /// Runs xdotool and waits for it to exit. It then pumps messages five times, 50 ms apart,
        /// so the X events reach the form before the test goes on.
        /// </summary>
        static void Xdotool(string args)
        {
            using (Process process = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
                process.WaitForExit();
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        [Fact]
        public void HandleControlASelectsAllOnlyWithCtrl()
        {
            using (Form form = new Form())
            {
                TextBox txt = new TextBox { Text = "some text" };
                ComboBox cbx = new ComboBox { Text = "combo text", Top = 40 };
                form.Controls.Add(txt);
                form.Controls.Add(cbx);
                form.Show();
                Application.DoEvents();
                txt.Select(0, 0);
                cbx.Select(0, 0);

                // Selection starts empty from Select(0, 0), and a plain A must leave it empty.
                FormUtil.HandleControlA(txt, new KeyEventArgs(Keys.A));
                FormUtil.HandleControlA(cbx, new KeyEventArgs(Keys.A));
                Assert.Equal(0, txt.SelectionLength);
                Assert.Equal(0, cbx.SelectionLength);

                // The KeyEventArgs carry only Keys.A, yet selection changes while Ctrl is held. So
                // HandleControlA reads the modifier state from the keyboard, which is why a real
                // key press is needed here.
                Xdotool("keydown --window " + form.Handle + " ctrl");
                try
                {
                    FormUtil.HandleControlA(txt, new KeyEventArgs(Keys.A));
                    FormUtil.HandleControlA(cbx, new KeyEventArgs(Keys.A));
                }
                finally
                {
                    // Releasing Ctrl in finally stops a held key from leaking into later tests on
                    // the shared display.
                    Xdotool("keyup --window " + form.Handle + " ctrl");
                }
                Assert.Equal(txt.Text.Length, txt.SelectionLength);
                Assert.Equal(cbx.Text.Length, cbx.SelectionLength);
            }
        }

        [Fact]
        public void ShowFolderBrowserWritesTheChosenFolder()
        {
            TextBox txt = new TextBox { Text = "unchanged" };
            // Cancel must leave the text box unchanged.
            WhenFormOpens("Browse For Folder", f => Find<Button>(f, b => b.Text == "Cancel").PerformClick());
            FormUtil.ShowFolderBrowser(txt);
            Assert.Equal("unchanged", txt.Text);

            WhenFormOpens("Browse For Folder", f =>
            {
                // The first TreeView in the dialog is its folder tree. Selecting "Personal" and
                // clicking OK must write that folder's full path into the text box.
                TreeView tree = Find<TreeView>(f, t => true);
                tree.SelectedNode = FindNode(tree.Nodes, "Personal");
                Find<Button>(f, b => b.Text == "OK").PerformClick();
            });
            FormUtil.ShowFolderBrowser(txt);
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), txt.Text);
        }

        [Fact]
        public void SetLinkThenOpenLinkStartsTheLinkData()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // When run, the script creates the mark file, which lets the test see that OpenLink
            // started the link's target.
            string script = Path.Combine(folder, "open.sh"), mark = Path.Combine(folder, "opened");
            File.WriteAllText(script, "#!/bin/sh\ntouch '" + mark + "'\n");
            // The execute bit lets the script be started directly as a process.
            Process.Start(new ProcessStartInfo("chmod", "+x " + script) { UseShellExecute = false }).WaitForExit();

            LinkLabel label = new LinkLabel { Text = "open it" };
            // Setting a link twice leaves a single link. It covers the whole label text, and its
            // LinkData is the last target.
            FormUtil.SetLink(label, "http://example.invalid/");
            FormUtil.SetLink(label, script);
            Assert.Single(label.Links);
            Assert.Equal(0, label.Links[0].Start);
            Assert.Equal(label.Text.Length, label.Links[0].Length);
            Assert.Equal(script, label.Links[0].LinkData);

            // The started process runs on its own, so the test polls for the mark up to 50 times,
            // 100 ms apart, about 5 seconds in all.
            FormUtil.OpenLink(label.Links[0]);
            for (int i = 0; i < 50 && !File.Exists(mark); i++)
                System.Threading.Thread.Sleep(100);
            Assert.True(File.Exists(mark));

            // Opening an empty link target must not throw; the test passes just by getting past
            // these calls.
            FormUtil.SetLink(label, "");
            FormUtil.OpenLink(label.Links[0]);
        }

        [Fact]
        public void SetLabelTextAndEnableControl()
        {
            Label label = new Label();
            FormUtil.SetLabelText(label, "done");
            Assert.Equal("done", label.Text);
            FormUtil.EnableControl(label, false);
            Assert.False(label.Enabled);
            FormUtil.EnableControl(label, true);
            Assert.True(label.Enabled);
        }

        [Fact]
        public void CheckAllAndUncheckAll()
        {
            CheckedListBox box = new CheckedListBox();
            box.Items.AddRange(new object[] { "a", "b", "c" });
            // Item b starts checked, so CheckAll has to handle a mixed state.
            box.SetItemChecked(1, true);

            FormUtil.CheckAll(box);
            Assert.Equal(3, box.CheckedItems.Count);
            FormUtil.UncheckAll(box);
            Assert.Empty(box.CheckedItems);
            // Given a bool, CheckAll sets every item to that value, so false acts like UncheckAll.
            FormUtil.CheckAll(box, true);
            Assert.Equal(3, box.CheckedItems.Count);
            FormUtil.CheckAll(box, false);
            Assert.Empty(box.CheckedItems);
        }
    }
}
