/*
 * Checks PAccess.IsPomeraDrive and three programs' Main methods against fake machines whose drives
 * come from the disk lines given to Machine. Each test builds its own machine, writes files into
 * the drive folders and runs a program through Machine.Run, which also checks that the run reached
 * its final prompt. The tests then compare today's destination folder and the captured console
 * output with what the drive table should produce.
 */
using System;
using System.IO;
using System.Linq;
using PomeraAccesser;
using Xunit;
using Status = PomeraAccesser.PAccess.PomeraDriveStatus;

namespace PomeraMirror.Tests
{
    public class PomeraMirrorTests
    {
        [Fact]
        public void IsPomeraDrive_ClassifiesEachDrive()
        {
            // the disk without a model comes last: the Win32_DiskDrive loop reads each Model before its Name
            using var machine = new Machine("C: Fixed Samsung SSD", "D: Removable USB Flash Disk", "P: Removable DM10 USB Device",
                "Q: Removable DM20 USB Device", "R: Removable DM5 USB Device", "U: Removable");

            // These three break the letter-colon form of the table's drives: one has no colon, one
            // is lower case, and one has a trailing backslash.
            Assert.Equal(Status.DriveNameFormatError, PAccess.IsPomeraDrive("A"));
            Assert.Equal(Status.DriveNameFormatError, PAccess.IsPomeraDrive("a:"));
            Assert.Equal(Status.DriveNameFormatError, PAccess.IsPomeraDrive("A:\\"));
            // G: is on no line of the disk table.
            Assert.Equal(Status.NotDriveFound, PAccess.IsPomeraDrive("G:"));
            // C: is listed as Fixed, so it fails before its model matters.
            Assert.Equal(Status.NotRemovable, PAccess.IsPomeraDrive("C:"));
            // D: is removable, but its model carries no DM name.
            Assert.Equal(Status.NotPomeraDrive, PAccess.IsPomeraDrive("D:"));
            // The models DM10, DM20 and DM5 all count as a Pomera.
            Assert.Equal(Status.PomeraDrive, PAccess.IsPomeraDrive("P:"));
            Assert.Equal(Status.PomeraDrive, PAccess.IsPomeraDrive("Q:"));
            Assert.Equal(Status.PomeraDrive, PAccess.IsPomeraDrive("R:"));
            // U: has no model field, so the stub's Win32_DiskDrive object gives Model as null, and
            // the call ends as ExceptionOccured.
            Assert.Equal(Status.ExceptionOccured, PAccess.IsPomeraDrive("U:"));
        }

        [Fact]
        public void PomeraMirrorText_CopiesThePomerasTextFilesFlat()
        {
            using var machine = new Machine("D: Removable USB Flash Disk", "P: Removable DM10 USB Device");
            machine.Write("D:/other.txt", "not a pomera");
            machine.Write("P:/memo.txt", "memo");
            machine.Write("P:/novel/chapter1.txt", "chapter 1");
            machine.Write("P:/novel/cover.bmp", "BM");

            // Only P: is a Pomera, so D:/other.txt stays behind; cover.bmp is skipped for not
            // being .txt, and chapter1.txt from a subfolder lands at the top level.
            Machine.Run("ProgramText", "PM_Text.PM_Text");

            // Order() sorts the names, so the program's copy order does not affect the result.
            Assert.Equal(new[] { "chapter1.txt", "memo.txt" }, Directory.GetFileSystemEntries(machine.Destination).Select(Path.GetFileName).Order());
            Assert.Equal("chapter 1", File.ReadAllText(Path.Combine(machine.Destination, "chapter1.txt")));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PomeraMirrorText_SameNameKeepsTheNewer(bool newerFoundFirst)
        {
            using var machine = new Machine("P: Removable DM10 USB Device");
            // the files of a folder are found before those of its subfolders
            machine.Write("P:/memo.txt", newerFoundFirst ? "newer" : "older", new DateTime(2024, 1, newerFoundFirst ? 2 : 1));
            machine.Write("P:/old/memo.txt", newerFoundFirst ? "older" : "newer", new DateTime(2024, 1, newerFoundFirst ? 1 : 2));

            string output = Machine.Run("ProgramText", "PM_Text.PM_Text");

            Assert.Contains("Warning: 同名のファイルが存在します。memo.txt", output);
            Assert.Equal("newer", File.ReadAllText(Path.Combine(machine.Destination, "memo.txt")));
        }

        [Fact]
        public void PomeraMirrorText_SameNameAndTimeStopsTheCopying()
        {
            using var machine = new Machine("P: Removable DM10 USB Device");
            machine.Write("P:/memo.txt", "one", new DateTime(2024, 1, 1));
            machine.Write("P:/a/memo.txt", "two", new DateTime(2024, 1, 1));
            machine.Write("P:/a/b/later.txt", "later");

            string output = Machine.Run("ProgramText", "PM_Text.PM_Text");

            // Both memo.txt files carry the same time, which counts as an error and aborts the
            // copy.
            Assert.Contains("Error:同名・同時刻のファイルが存在します。memo.txt", output);
            Assert.Contains("Error:テキストファイルコピー中に例外が発生しました", output);
            // later.txt sits two levels down, so it is found after the clash and is never copied.
            Assert.False(File.Exists(Path.Combine(machine.Destination, "later.txt")));
        }

        [Fact]
        public void PomeraMirrorText_ExistingDestinationIsNotTouched()
        {
            using var machine = new Machine("P: Removable DM10 USB Device");
            machine.Write("P:/memo.txt", "memo");
            // Today's folder already exists before the run.
            Directory.CreateDirectory(machine.Destination);

            string output = Machine.Run("ProgramText", "PM_Text.PM_Text");

            Assert.Contains("出力先ディレクトリが既に存在しています " + machine.Destination, output);
            // The existing folder stays empty, so the program copies nothing into it.
            Assert.Empty(Directory.GetFileSystemEntries(machine.Destination));
        }

        [Fact]
        public void PomeraMirrorText_WarnsWithoutPomera()
        {
            using var machine = new Machine("C: Fixed Samsung SSD", "D: Removable USB Flash Disk");
            machine.Write("D:/memo.txt", "memo");

            string output = Machine.Run("ProgramText", "PM_Text.PM_Text");

            Assert.Contains("Warning: ポメラが接続されていません", output);
            // GetFileSystemEntries throws on a missing folder, so this also requires that the run
            // created today's folder even though nothing was copied.
            Assert.Empty(Directory.GetFileSystemEntries(machine.Destination));
        }

        [Fact]
        public void PomeraMirrorFiles_MirrorsTheWholeTreeOnce()
        {
            using var machine = new Machine("C: Fixed Samsung SSD", "P: Removable DM10 USB Device");
            machine.Write("C:/system.txt", "not a pomera");
            machine.Write("P:/memo.txt", "memo");
            machine.Write("P:/novel/draft/cover.bmp", "BM");
            // The mirror folder is today's yyyyMMdd name followed by the Pomera's drive letter.
            string mirror = machine.Destination + "P";

            Machine.Run("PM-Files", "PM_Files.PM_Files");

            // The relative paths use '/', which matches off Windows, where these stubs run;
            // directories are listed alongside files.
            Assert.Equal(new[] { "memo.txt", "novel", "novel/draft", "novel/draft/cover.bmp" },
                Directory.GetFileSystemEntries(mirror, "*", SearchOption.AllDirectories).Select(entry => Path.GetRelativePath(mirror, entry)).Order());
            Assert.Equal("BM", File.ReadAllText(Path.Combine(mirror, "novel/draft/cover.bmp")));

            machine.Write("P:/second.txt", "second");
            // A second run on the same day finds the mirror folder already there, reports it, and
            // leaves second.txt uncopied.
            string output = Machine.Run("PM-Files", "PM_Files.PM_Files");

            Assert.Contains("出力先ディレクトリが既に存在しています " + mirror, output);
            Assert.False(File.Exists(Path.Combine(mirror, "second.txt")));
        }

        [Fact]
        public void PomeraAccesserTest_PrintsItsCases()
        {
            using var machine = new Machine("C: Fixed Samsung SSD", "H: Removable DM10 USB Device");

            string[] lines = Machine.Run("PomeraAccesserTest", "PomeraAccesserTest.PomeraAccesserTest").Split(Environment.NewLine);

            // Splitting on NewLine leaves an empty element after the final newline, so there are
            // 15 printed lines.
            Assert.Equal(15, lines.Length - 1);
            // The first argument is the superset, so each listed result must appear among the
            // output lines.
            Assert.Subset(lines.ToHashSet(), new[] { "1:OK", "2:OK", "3:OK", "4:OK", "7:OK", "13:OK", "12:NG" }.ToHashSet());
        }
    }
}
