// Stand-in for System.IO.DriveInfo off Windows, where there are no drive letters: the drives
// are those of the disk table drives.txt in the current directory, one a line,
// "<letter>: <DriveType> <model>"; a drive's files are the folder "X:" in the current directory.
namespace System.IO
{
    internal class DriveInfo
    {
        public DriveInfo(string driveName)
        {
            Name = driveName.Remove(2) + "\\";
            DriveType = DriveType.NoRootDirectory;
            foreach (string line in Table())
            {
                if (line.StartsWith(driveName.Remove(2) + " "))
                    DriveType = Enum.Parse<DriveType>(line.Split(' ')[1]);
            }
        }

        public string Name { get; }

        public DriveType DriveType { get; }

        public static DriveInfo[] GetDrives()
        {
            return Array.ConvertAll(Table(), line => new DriveInfo(line));
        }

        private static string[] Table()
        {
            return File.Exists("drives.txt") ? File.ReadAllLines("drives.txt") : new string[0];
        }
    }
}
