/*
 * Runs a fixed series of checks against PAccess.IsPomeraDrive and prints the outcome of each. Each
 * check passes one drive string and compares the returned PomeraDriveStatus with the value
 * expected for that input. It then prints the case number with OK on a match or NG otherwise.
 * Results depend on which drives exist on the machine running it.
 */
using System;
using PomeraAccesser;

namespace PomeraAccesserTest
{
    class PomeraAccesserTest
    {
        /// <summary>
        /// No check stops the run, so every case prints a result before the closing prompt.
        /// </summary>
        static void Main(string[] args)
        {
            // Disk #1
            var ret = PAccess.IsPomeraDrive("A:\\");
            // These first three cases expect DriveNameFormatError for a trailing backslash, a
            // missing colon and a lower-case letter. So "A:\\", "A" and "a:" are each treated as
            // malformed, while later cases pass an upper-case letter and a colon.
            if (ret == PAccess.PomeraDriveStatus.DriveNameFormatError) { Console.WriteLine("1:OK"); } else { Console.WriteLine("1:NG"); }
            // Disk #1-2
            ret = PAccess.IsPomeraDrive("A");
            if (ret == PAccess.PomeraDriveStatus.DriveNameFormatError) { Console.WriteLine("2:OK"); } else { Console.WriteLine("2:NG"); }
            // Disk #1-3
            ret = PAccess.IsPomeraDrive("a:");
            if (ret == PAccess.PomeraDriveStatus.DriveNameFormatError) { Console.WriteLine("3:OK"); } else { Console.WriteLine("3:NG"); }
            // Disk #2
            ret = PAccess.IsPomeraDrive("G:");
            // NotDriveFound is expected wherever the letter is not mapped to any drive.
            if (ret == PAccess.PomeraDriveStatus.NotDriveFound) { Console.WriteLine("4:OK"); } else { Console.WriteLine("4:NG"); }
            // Disk #3
            ret = PAccess.IsPomeraDrive("K:");
            if (ret == PAccess.PomeraDriveStatus.NotDriveFound) { Console.WriteLine("5:OK"); } else { Console.WriteLine("5:NG"); }
            // Disk #4
            ret = PAccess.IsPomeraDrive("L:");
            if (ret == PAccess.PomeraDriveStatus.NotDriveFound) { Console.WriteLine("6:OK"); } else { Console.WriteLine("6:NG"); }
            // Disk #5
            ret = PAccess.IsPomeraDrive("C:");
            // These letters are expected to name existing drives that the check reports as not
            // removable.
            if (ret == PAccess.PomeraDriveStatus.NotRemovable) { Console.WriteLine("7:OK"); } else { Console.WriteLine("7:NG"); }
            // Disk #6
            ret = PAccess.IsPomeraDrive("E:");
            if (ret == PAccess.PomeraDriveStatus.NotRemovable) { Console.WriteLine("8:OK"); } else { Console.WriteLine("8:NG"); }
            // Disk #7
            ret = PAccess.IsPomeraDrive("F:");
            if (ret == PAccess.PomeraDriveStatus.NotRemovable) { Console.WriteLine("9:OK"); } else { Console.WriteLine("9:NG"); }
            // Disk #8
            ret = PAccess.IsPomeraDrive("I:");
            if (ret == PAccess.PomeraDriveStatus.NotRemovable) { Console.WriteLine("10:OK"); } else { Console.WriteLine("10:NG"); }
            // Disk #9
            ret = PAccess.IsPomeraDrive("D:");
            // NotPomeraDrive and PomeraDrive are the expected results for drives that pass the
            // earlier checks.
            if (ret == PAccess.PomeraDriveStatus.NotPomeraDrive) { Console.WriteLine("11:OK"); } else { Console.WriteLine("11:NG"); }
            // Disk #10
            ret = PAccess.IsPomeraDrive("H:");
            if (ret == PAccess.PomeraDriveStatus.NotPomeraDrive) { Console.WriteLine("12:OK"); } else { Console.WriteLine("12:NG"); }
            // Disk #11
            ret = PAccess.IsPomeraDrive("H:");
            if (ret == PAccess.PomeraDriveStatus.PomeraDrive) { Console.WriteLine("13:OK"); } else { Console.WriteLine("13:NG"); }
            // Disk #12
            ret = PAccess.IsPomeraDrive("K:");
            if (ret == PAccess.PomeraDriveStatus.NotPomeraDrive) { Console.WriteLine("14:OK"); } else { Console.WriteLine("14:NG"); }
            // exit
            Console.WriteLine("---------------------------PomeraAccesserTest End. Press any key.");
            // ReadKey keeps the console window open until a key is pressed.
            Console.ReadKey();   // await key
        }
    }
}
