/*
 * Runs the PST-to-PST conversion through a MainWindow and checks the written files by comparing
 * folder trees built by Pst.Tree. The cases are: one merged output with a top folder per source;
 * one output per source, with numbered names around a file that is already taken; a cut or
 * unreadable source that is logged and skipped; a move to a numbered file once the current output
 * is past the split size; and a failing write that is retried once and then logged per message.
 * The last two call ReadFolderStructure directly after setting the window's private fields by
 * name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using Xunit;

namespace Tests
{
    public class ConvertTests
    {
        // As a user: the source folder picked in type 0, then type 4, the output typed, Convert.
        static void Convert(Window w, string output)
        {
            // Lists the PST files of the test folder as sources, as picking that folder would.
            w.Call("ListSourceFiles", w.Folder);
            w.Type(4);
            w.Get<TextBox>("txtFile").Text = output;
            w.Click("btnConvert");
            // The window's messages are pumped until a box with this text has been answered; a run
            // that ends any other way fails on the one-minute timeout.
            w.WaitFor(() => w.Said("Migration complete."));
        }

        /// <summary>
        /// Source tree lines without the root line, each put under a top folder: for source a and
        /// prefix \a, "\Inbox [IPF.Note]: a inbox 1, a inbox 2, a inbox 3" becomes "\a\Inbox
        /// [IPF.Note]: a inbox 1, a inbox 2, a inbox 3".
        /// </summary>
        static List<string> Expected(string source, string prefix) =>
            Pst.Tree(source).Skip(1).Select(line => prefix + line).ToList();

        [Fact]
        public void ConvertsIntoOnePstOrOnePerSource()
        {
            using (var w = new Window())
            {
                string a = Pst.Make(w.Folder, "a"), b = Pst.Make(w.Folder, "b");
                string output = Path.Combine(w.Folder, "out", "all.pst");
                Directory.CreateDirectory(Path.GetDirectoryName(output));
                Convert(w, output);
                List<string> tree = Pst.Tree(output);
                // Lines with one backslash are the top folders: one empty IPF.Note folder per
                // source, named after its file.
                Assert.Equal(new[] { "\\a [IPF.Note]: ", "\\b [IPF.Note]: " }, tree.Where(l => l.Count(c => c == '\\') == 1));
                Assert.Equal(Expected(a, "\\a").Concat(Expected(b, "\\b")), tree.Where(l => l.Count(c => c == '\\') > 1));
                // The calendar keeps its container class; it is not reset to IPF.Note.
                Assert.Contains("\\a\\Calendar [IPF.Appointment]: a meeting", tree);

                w.Get<CheckBox>("chxPstPerSource").Checked = true;
                // With all_a.pst already taken, source a must go to the next free name,
                // all_a_0.pst, while b gets all_b.pst; each whole tree, root line included, must
                // match its source.
                File.WriteAllText(Path.Combine(w.Folder, "out", "all_a.pst"), "taken");
                // Cleared so that the wait below sees this run's completion box, not the first
                // run's.
                w.Messages.Clear();
                Convert(w, output);
                Assert.Equal(Pst.Tree(a), Pst.Tree(Path.Combine(w.Folder, "out", "all_a_0.pst")));
                Assert.Equal(Pst.Tree(b), Pst.Tree(Path.Combine(w.Folder, "out", "all_b.pst")));
            }
        }

        [Fact]
        public void SkipsAndLogsAMessageThatCannotBeRead()
        {
            using (var w = new Window())
            {
                string a = Pst.Make(w.Folder, "a");
                // Cutting five bytes shortens the last record Pst.Make writes, the Calendar
                // message "a meeting": the stub still lists it, but extracting it fails.
                using (var file = File.OpenWrite(a))
                    file.SetLength(file.Length - 5);
                // A source that can't be opened at all is skipped and logged too.
                File.WriteAllText(Path.Combine(w.Folder, "b.pst"), "not a PST");
                string output = Path.Combine(w.Folder, "all.pst");
                Convert(w, output);
                Assert.True(w.Said("Some items could not be converted."));
                string log = File.ReadAllText(Path.Combine(w.Folder, "PSTMigratorlog.txt"));
                Assert.Contains("a meeting", log);
                Assert.Contains("Skipped " + w.Folder + "\\b.pst: ", log);
                // The Calendar folder is made but stays empty, while the other folders of a are
                // copied whole.
                Assert.Contains("\\a\\Calendar [IPF.Appointment]: ", Pst.Tree(output));
                Assert.Contains("\\a\\Inbox\\Sub [IPF.Note]: a sub 1, a sub 2", Pst.Tree(output));
            }
        }

        [Fact]
        public void MovesToANumberedFilePastTheSplitSize()
        {
            using (var w = new Window())
            {
                string a = Pst.Make(w.Folder, "a"), output = Path.Combine(w.Folder, "all.pst"), full = Path.Combine(w.Folder, "full.pst");
                // A file just over 2 GiB (2^31 + 1 bytes) is set as the current output, so the
                // first size check finds it past the limit.
                using (var file = File.Create(full))
                    file.SetLength(2147483648L + 1);
                w.Get<CheckBox>("chxSplit").Checked = true;
                var storage = PersonalStorage.Create(output, FileFormatVersion.Unicode);
                // These fields stand for a run already under way, in place of clicking Convert.
                w.Set("outputPst", storage);
                w.Set("outputPstPath", output);
                w.Set("currentOutputPstPath", full);
                w.Set("outputDisplayName", "all");
                w.Set("currentSourcePath", w.Folder + "\\a.pst");
                using (var source = PersonalStorage.FromFile(a))
                    w.Call("ReadFolderStructure", 0, source.RootFolder, source, storage.RootFolder.AddSubFolder("a"), "", a, "", null, null, null, null, null);
                // Read back from the window, since the move may have put the numbered file's
                // storage there; it is closed so that file can be read.
                w.Get<PersonalStorage>("outputPst").Dispose();

                // Skip(2) drops the root and \a lines of all_1.pst: the whole copy of a must land
                // there under \a.
                Assert.Equal(Expected(a, "\\a"), Pst.Tree(Path.Combine(w.Folder, "all_1.pst")).Skip(2));
                // The first file keeps only what was made before the move, \a and an empty
                // \a\Inbox, so the switch must come before Inbox's first message.
                Assert.Equal(new[] { " [IPF.Note]: ", "\\a [IPF.Note]: ", "\\a\\Inbox [IPF.Note]: " }, Pst.Tree(output));
            }
        }

        [Fact]
        public void AFailingWriteStartsOnceMoreAndThenSkipsTheMessage()
        {
            using (var w = new Window())
            {
                string a = Pst.Make(w.Folder, "a");
                // Disposing closes the stream, so each message later appended under top throws,
                // while the folders stay listed and can still be found by name.
                var broken = PersonalStorage.Create(Path.Combine(w.Folder, "all.pst"), FileFormatVersion.Unicode);
                FolderInfo top = broken.RootFolder.AddSubFolder("a");
                top.AddSubFolder("Inbox").AddSubFolder("Sub");
                top.AddSubFolder("Calendar");
                broken.Dispose();
                using (var source = PersonalStorage.FromFile(a))
                {
                    w.Call("ReadFolderStructure", 0, source.RootFolder, source, top, "", a, "", null, null, null, null, null);
                    // The first failure asks for a rerun and writes no log yet.
                    Assert.True(w.Get<bool>("rerunRequired"));
                    Assert.False(File.Exists(Path.Combine(w.Folder, "PSTMigratorlog.txt")));

                    w.Set("rerunRequired", false);
                    w.Set("isRerun", true);
                    w.Call("ReadFolderStructure", 0, source.RootFolder, source, top, "", a, "", null, null, null, null, null);
                }
                Assert.False(w.Get<bool>("rerunRequired"));
                Assert.True(w.Get<bool>("itemsSkipped"));
                // On the rerun each of the six messages (Inbox 3, Sub 2, Calendar 1) is skipped
                // and logged, one line apiece.
                Assert.Equal(6, File.ReadAllLines(Path.Combine(w.Folder, "PSTMigratorlog.txt")).Length);
            }
        }
    }
}
