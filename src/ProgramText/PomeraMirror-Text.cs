/*
 * Copies every .txt file from each drive that PomeraAccesser reports as a Pomera into a folder
 * named for today's date under the user's Personal folder. Main builds that destination, stops if
 * it already exists, then scans all drives and collects the matching drive letters. It passes each
 * letter, with the same destination, to MirrorTextFiles. Files from all subfolders and all drives
 * land flat in one folder, so name clashes are settled by last-write time. A clash with equal
 * times throws, which Main reports and which stops any remaining drives.
 */
using System;
using System.Collections;
using System.IO;
using PomeraAccesser;

namespace PM_Text
{
    public class PM_Text
    {
        private static void Main(string[] args)
        {
            System.Console.Title = "PomeraMirror-Text";
            System.Console.WriteLine("---------------------------PomeraMirror-Text Start.");
            System.Console.WriteLine("Checking Destination Directories...");

            //- コピー先
            // Personalディレクトリ以下に pomera ディレクトリを作成
            // YYYYMMDD ディレクトリを作成
            //  \YYYYMMDD\..
            string dt_path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string dstDir = Path.Combine(dt_path, "pomera");
            DateTime dt = System.DateTime.Now;
            // Eight digits, year then month then day, so every run on the same day maps to the
            // same folder.
            string dateDir = dt.ToString("yyyyMMdd");
            dstDir = Path.Combine(dstDir, dateDir);

            // An existing folder means an earlier run today; nothing is copied rather than mixing
            // into its contents.
            if (Directory.Exists(dstDir))
            {
                System.Console.ForegroundColor = ConsoleColor.Yellow;
                System.Console.WriteLine("Warning:");
                System.Console.WriteLine("    出力先ディレクトリが既に存在しています {0}", dstDir);
                System.Console.WriteLine("    ディレクトリを削除してから再実行してください。");
                System.Console.ForegroundColor = ConsoleColor.Gray;
            }
            else
            {
                //- 出力ディレクトリ初期化
                Directory.CreateDirectory(dstDir);
                //-

                System.Console.WriteLine("Serching Pomera Drives...");
                ArrayList pomeraDrives = new ArrayList();
                //-
                System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
                foreach (System.IO.DriveInfo drv in drives)
                {
                    string DriveLetter = drv.Name;
                    // drv.Name has the form "E:\"; Remove(2) keeps "E:", the form handed to
                    // IsPomeraDrive and later to the file search.
                    DriveLetter = DriveLetter.Remove(2);
                    System.Console.WriteLine("  drive　{0}", DriveLetter);
                    PomeraAccesser.PAccess.PomeraDriveStatus pomDrvStatus = PomeraAccesser.PAccess.IsPomeraDrive(DriveLetter);
                    if (pomDrvStatus == PomeraAccesser.PAccess.PomeraDriveStatus.PomeraDrive)
                    {
                        pomeraDrives.Add(DriveLetter);
                    }
                }
                // With no match, the empty date folder created above is left behind, so the next
                // run today stops at the existence check.
                if (pomeraDrives.Count == 0)
                {
                    System.Console.ForegroundColor = ConsoleColor.Yellow;
                    System.Console.WriteLine("Warning: ポメラが接続されていません");
                    System.Console.ForegroundColor = ConsoleColor.Gray;
                }
                else
                {
                    // One try covers the whole loop, so an exception on one drive skips the drives
                    // after it, while files already copied stay in place.
                    try
                    {
                        System.Console.WriteLine("Mirroring Files...");
                        foreach (string pomeraDrive in pomeraDrives)
                        {
                            System.Console.WriteLine(" {0}", pomeraDrive);
                            MirrorTextFiles(pomeraDrive, dstDir);
                        }

                    }
                    catch (Exception ex)
                    {
                        System.Console.ForegroundColor = ConsoleColor.Red;
                        System.Console.WriteLine("Error:テキストファイルコピー中に例外が発生しました");
                        System.Console.WriteLine(ex.ToString());
                    }
                }
            }
            // Restores gray after the red error path, which does not reset it.
            System.Console.ForegroundColor = ConsoleColor.Gray;
            System.Console.WriteLine("--------------PomeraMirror-Text End. Press any key.");
            Console.ReadKey();
        }

        /// <summary>
        /// Searches the drive root and all its subfolders for .txt files and copies each into
        /// dstDir under its bare file name, dropping the folder structure.
        /// </summary>
        static void MirrorTextFiles(string pomeraDrive, string dstDir)
        {
            //- 対象ファイル
            string[] texts = Directory.GetFiles(pomeraDrive, "*.txt", SearchOption.AllDirectories);
            foreach (string txt in texts)
            {
                string fnm = Path.GetFileName(txt);
                string wk_path = Path.Combine(dstDir, fnm);

                // 同名ファイルチェック
                if (File.Exists(wk_path))
                {
                    DateTime srcTime = File.GetLastWriteTime(txt);
                    DateTime dstTime = File.GetLastWriteTime(wk_path);
                    System.Console.ForegroundColor = ConsoleColor.Yellow;
                    System.Console.WriteLine("Warning: 同名のファイルが存在します。{0}", fnm);
                    System.Console.ForegroundColor = ConsoleColor.Gray;
                    // A negative result means the source is older, so the existing copy is kept; a
                    // positive result means the source is newer, so it overwrites; equal times
                    // throw.
                    int t_result = DateTime.Compare(srcTime, dstTime);
                    if (t_result < 0)
                        continue;
                    else if (t_result > 0) {
                        System.IO.File.Copy(txt, wk_path, true);
                    }
                    else
                    {
                        System.Console.ForegroundColor = ConsoleColor.Red;
                        string msg = "Error:同名・同時刻のファイルが存在します。" + fnm;
                        System.Console.WriteLine(msg);
                        throw new System.Exception(msg);
                    }
                }
                else
                {
                    /* 個別ファイルコピー */
                    System.Console.WriteLine("   {0}", fnm);
                    // Copy without overwrite, which is valid only because the File.Exists check
                    // above found no file at this name.
                    System.IO.File.Copy(txt, wk_path);
                }
            }
        }
    }
}
