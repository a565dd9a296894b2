/*
 * Exercises the main window's unit management against a fresh temporary root folder: adding units,
 * renaming them from the status strip, deleting through the ListPCU dialog, and refusing to quit
 * while a unit runs. Each test builds a MainForm on its own root and drives it through its click
 * handlers. It uses the UI helpers to reach private members and to answer modal dialogs from a
 * timer. Several tests then open a second MainForm on the same root to check that what was written
 * to disk is read back. ClearErrors is called before each form is disposed or closed, so the error
 * icons' blink timers are stopped.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ProcessMonitor;
using Xunit;
using PCU = ProcessControlUnit.ProcessControlUnit;

namespace Tests
{
    public class MainFormTests
    {
        static string NewRoot()
        {
            // The GUID in "N" format is 32 hex digits with no hyphens, so every call gives a
            // distinct empty folder and no test sees another's units.
            string root = Path.Combine(Path.GetTempPath(), "pm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return root;
        }

        [Fact]
        public void NewUnitsAreSavedAndComeBackAtTheNextStartInLite()
        {
            string root = NewRoot();
            using (MainForm main = new MainForm(root))
            {
                // The handler is called directly with null sender and arguments; as the asserts
                // show, the first call adds "Autoclave 1" and the second "Autoclave 2", each with
                // its own folder holding setup.xml.
                main.tsbNew_Click(null, null);
                main.tsbNew_Click(null, null);
                Assert.True(File.Exists(Path.Combine(root, "Autoclave 1", "setup.xml")));
                Assert.True(File.Exists(Path.Combine(root, "Autoclave 2", "setup.xml")));
                UI.ClearErrors(main);
            }
            // A second MainForm on the same root acts as the next start, so its units can only
            // come from the setup.xml files saved above.
            using (MainForm main = new MainForm(root))
            {
                Assert.Equal(new[] { "Autoclave 1", "Autoclave 2" }, main.Units.ConvertAll(u => u.ToString()).ToArray());
                // ProgramMode is private, so it is read by reflection; a unit loaded this way is
                // expected to be in LITE mode.
                Assert.Equal(SECURITY.Security.PROGRAMMODE.LITE, UI.Get<SECURITY.Security.PROGRAMMODE>(main.Units[0], "ProgramMode"));
                Assert.True(Directory.Exists(Path.Combine(root, MainForm.CertificateFolder)));
                UI.ClearErrors(main);
            }
        }

        /// <summary>
        /// A double-click on the unit's name, as its status strip takes it from the mouse, then
        /// the name typed and Enter pressed in the box that opens.
        /// </summary>
        static ToolStripTextBox Rename(PCU unit, string name)
        {
            // Items[1] is the unit's name item; the three mouse events are sent at its centre with
            // a click count of 2, after which the same slot must hold a ToolStripTextBox or the
            // cast throws.
            StatusStrip strip = UI.Get<StatusStrip>(unit, "ssStatus");
            Rectangle bounds = strip.Items[1].Bounds;
            foreach (string step in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
                UI.Call(strip, step, new MouseEventArgs(MouseButtons.Left, 2, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2, 0));
            ToolStripTextBox box = (ToolStripTextBox)strip.Items[1];
            box.Text = name;
            // No real keyboard exists here, so Enter is delivered by calling OnKeyDown on the text
            // box's hosted control.
            UI.Call(box.Control, "OnKeyDown", new KeyEventArgs(Keys.Return));
            return box;
        }

        [Fact]
        public void RenameMovesTheFolderAndRefusesABadName()
        {
            string root = NewRoot();
            using (MainForm main = new MainForm(root))
            {
                main.tsbNew_Click(null, null);
                main.tsbNew_Click(null, null);
                // The form is shown so the status strip has laid-out item bounds for the mouse
                // events in Rename.
                main.Show();
                PCU unit = main.Units[0];
                // Renaming to the current name is accepted: the edit box is disposed and the
                // folder stays where it was.
                ToolStripTextBox box = Rename(unit, "Autoclave 1");
                Assert.True(box.IsDisposed);
                Assert.True(Directory.Exists(Path.Combine(root, "Autoclave 1")));
                // "Autoclave 2" clashes with the other unit and "Bad." ends in a dot, and each
                // must be refused with "Name Not Valid". The box text is then set back to the
                // current name and Enter pressed again, which ends the edit before the next
                // attempt.
                foreach (string name in new[] { "Autoclave 2", "Bad." })
                {
                    box = Rename(unit, name);
                    Assert.Equal("Name Not Valid", UI.Get<ErrorProvider>(unit, "errorProvider1").GetError(box.Control));
                    box.Text = unit.ToString();
                    UI.Call(box.Control, "OnKeyDown", new KeyEventArgs(Keys.Return));
                }
                // A valid new name moves the unit's folder: the old folder is gone and setup.xml
                // now sits under "Retort".
                Rename(unit, "Retort");
                Assert.False(Directory.Exists(Path.Combine(root, "Autoclave 1")));
                Assert.True(File.Exists(Path.Combine(root, "Retort", "setup.xml")));
                main.Hide();
                UI.ClearErrors(main);
            }
            using (MainForm main = new MainForm(root))
            {
                Assert.Contains(main.Units, u => u.ToString() == "Retort");
                UI.ClearErrors(main);
            }
        }

        [Fact]
        public void DeleteErasesTheChosenUnitAndCancelKeepsIt()
        {
            string root = NewRoot();
            using (MainForm main = new MainForm(root))
            {
                main.tsbNew_Click(null, null);
                main.tsbNew_Click(null, null);
                main.Show();
                // ListPCU opens modally, so tsbDelete_Click blocks until this timer-driven answer
                // sets Cancel and closes it; both units must remain.
                UI.WhenShown("ListPCU", f => f.DialogResult = DialogResult.Cancel);
                main.tsbDelete_Click(null, null);
                Assert.Equal(2, main.Units.Count);

                // Index 1 is "Autoclave 2". The Yes answer is queued before bDelete_Click runs,
                // because that call opens a confirmation box and blocks until the box is answered.
                UI.WhenShown("ListPCU", f =>
                {
                    ((ListPCU)f).lbPCU.SelectedIndex = 1;
                    UI.AnswerYes();
                    UI.Call(f, "bDelete_Click");
                });
                main.tsbDelete_Click(null, null);
                Assert.Single(main.Units);
                // Only the chosen unit's folder is removed; the other one stays on disk.
                Assert.False(Directory.Exists(Path.Combine(root, "Autoclave 2")));
                Assert.True(Directory.Exists(Path.Combine(root, "Autoclave 1")));
                main.Hide();
                UI.ClearErrors(main);
            }
        }

        [Fact]
        public void QuitIsRefusedWhileAUnitRuns()
        {
            string root = NewRoot();
            // No using block here, because the test must see whether Close disposed the form.
            MainForm main = new MainForm(root);
            main.tsbNew_Click(null, null);
            main.Show();
            PCU unit = main.Units[0];
            // Status is a private field whose enum type is not named here, so RUNNING is parsed
            // from the field's own runtime type.
            UI.Set(unit, "Status", Enum.Parse(UI.Get<object>(unit, "Status").GetType(), "RUNNING"));
            main.Close();
            // With a unit running, Close is refused and the form is not disposed.
            Assert.False(main.IsDisposed);
            UI.Set(unit, "Status", Enum.Parse(UI.Get<object>(unit, "Status").GetType(), "STOPPED"));
            UI.ClearErrors(main);
            main.Close();
            // Once the unit is STOPPED, the same Close goes through and disposes the shown form.
            Assert.True(main.IsDisposed);
        }
    }
}
