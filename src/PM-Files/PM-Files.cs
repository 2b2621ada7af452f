using System;
using System.IO;

namespace PM_Files
{
	public class PM_Files
	{
		/// <summary>
		/// Mirrors every connected Pomera drive whole into
		/// Documents\pomera\&lt;yyyyMMdd&gt;&lt;letter&gt;, one folder per drive. It does nothing
		/// if any of those folders already exists.
		/// </summary>
		static void Main(string[] args) {
			Console.Title="PomeraMirror-Files";
			Console.WriteLine("---------------------------PomeraMirror-Files Start.");
			Console.WriteLine("Serching Pomera Drives...");
			
			var pomeradrives = new System.Collections.ArrayList();
			var drives = System.IO.DriveInfo.GetDrives();
			foreach(var drive in drives){
				var letter = drive.Name;
				// Name is like "P:\"; IsPomeraDrive accepts only the two-character form "P:".
				letter = letter.Remove(2);
				Console.WriteLine("  drive　{0}",letter);
				
				var status = PomeraAccesser.PAccess.IsPomeraDrive(letter);
				if(status==PomeraAccesser.PAccess.PomeraDriveStatus.PomeraDrive){
					pomeradrives.Add(letter);
				}
			}
			if(pomeradrives.Count == 0){
				Console.ForegroundColor = ConsoleColor.Yellow;
				Console.WriteLine("Warning: ポメラが接続されていません");
				Console.ForegroundColor = ConsoleColor.Gray;
			}else{
				Console.WriteLine("Checking Destination Directories...");
				var documentspath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				var destdir = System.IO.Path.Combine(documentspath, @"pomera");
				var date = DateTime.Now;
				var datestr = date.ToString(@"yyyyMMdd");
				destdir = System.IO.Path.Combine(destdir,datestr);
				// All destinations are checked before anything is copied, so one existing folder
				// stops the run with nothing written.
				foreach(string pdrive in pomeradrives){
					var pdriveletter = pdrive.Remove(1);
					// The letter is appended to the folder name, not added as a subfolder:
					// 20240102 and P give ...\pomera\20240102P.
					var _dest = destdir + pdriveletter;
					if(System.IO.Directory.Exists(_dest)){
						Console.ForegroundColor = ConsoleColor.Yellow;
						Console.WriteLine("Warning:");
						Console.WriteLine("    出力先ディレクトリが既に存在しています "+_dest);
						Console.WriteLine("    ディレクトリを削除してから再実行してください。");
						Console.ForegroundColor = ConsoleColor.Gray;
						goto FINISH;
					}
				}
				Console.WriteLine("Mirroring Files...");
				foreach(string pdrive in pomeradrives){
					var pdriveletter = pdrive.Remove(1);
					var _dest = destdir + pdriveletter;
					Console.WriteLine("processing: {0}",pdrive);
					try{
						DirectoryCopy(pdrive,_dest,true);
						Console.WriteLine("   mirroring done.");
						Console.WriteLine("    src: {0}",pdrive);
						Console.WriteLine("    dst: {0}",_dest);
					}
					catch(Exception ex){
						Console.ForegroundColor=ConsoleColor.Red;
						Console.WriteLine("Error:ファイルコピー中に例外が発生しました");
						Console.WriteLine(ex.ToString());
						// The first failure skips the remaining drives; files already copied stay.
						goto FINISH;
					}
				}
			}
			FINISH:
			Console.ForegroundColor=ConsoleColor.Gray;
			Console.WriteLine("--------------PomeraMirror-Files End. Press any key.");
			
			Console.ReadKey();
		}
		
		/// <summary>
		/// Copies recursively and never overwrites: an existing target file makes CopyTo throw
		/// IOException.
		/// </summary>
		static void DirectoryCopy(string sourceDirName,string destDirName,bool copySubDirs){
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);
			System.IO.DirectoryInfo[] dirs = dir.GetDirectories();
			System.IO.FileInfo[] files;

			if (dir.Exists == false)
			{
				throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
			}

			// If the destination directory doesn't exist, create it.
			if (System.IO.Directory.Exists(destDirName) == false)
			{
				System.IO.Directory.CreateDirectory(destDirName);
			}

			// Get the file contents of the directory to copy.
			files = dir.GetFiles();

			foreach (FileInfo file in files)
			{
				string temppath = System.IO.Path.Combine(destDirName, file.Name);
				file.CopyTo(temppath, false);
			}

			// If copying subdirectories, copy them and their contents to new location.
			if (copySubDirs == true)
			{
				foreach (DirectoryInfo subdir in dirs)
				{
					string temppath = Path.Combine(destDirName, subdir.Name);

					// Copy the subdirectories.
					DirectoryCopy(subdir.FullName, temppath, copySubDirs);
				}
			}
		}
	}
}
