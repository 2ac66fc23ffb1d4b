/*
 * Saves the Player as JSON in the Godot user data folder and loads it back with fallbacks. Save
 * writes a backup file first and only then replaces the main file with a copy of it, so the main
 * file is touched only after the write has finished. LoadData prefers the main file, then the
 * backup, and keeps a second backup copy of whichever file loaded. If reading fails, it retries
 * the backup and then the second backup, and returns null when none of them works.
 */
using Godot;
using System.IO;
using Newtonsoft.Json;
using Classes;
using File = System.IO.File;

namespace Utils
{
    static public class SaveManager
    {
        /// <summary>
        /// Blocks overlapping saves: a Save call made while a save is running is dropped, not
        /// queued.
        /// </summary>
        static bool saving = false;
        public static void Save(Player data)
        {
            if (!saving)
            {
                saving = true;
                SaveAsync(data);
            }
        }

        /// <summary>
        /// As an async void method, it runs synchronously up to the first await, so the data is
        /// serialized before Save returns. Errors are caught and printed and never reach the
        /// caller.
        /// </summary>
        public static async void SaveAsync(Player data)
        {
            try
            {
                string baseFile = OS.GetUserDataDir();
                string backupFile = baseFile + "/knightBack.json";
                string trueFile = baseFile + "/knight.json";
                var playerData = JsonConvert.SerializeObject(data);
                using (StreamWriter sw = File.CreateText(backupFile))
                {
                    await sw.WriteAsync(playerData);
                }
                if (File.Exists(trueFile))
                {
                    File.Delete(trueFile);
                }
                File.Copy(backupFile, trueFile);
            }
            catch (System.Exception e)
            {
                GD.Print("error saving :" + e);
            }
            // Cleared after the catch as well, so a failed save does not block later ones.
            saving = false;
        }

        public static Player LoadData()
        {
            Player loaded = null;
            string baseFile = OS.GetUserDataDir();
            string trueFile = baseFile + "/knight.json";
            string backupFile = baseFile + "/knightBack.json";
            string secondBackupFile = baseFile + "/knightBack2.json";
            try
            {
                if (File.Exists(trueFile))
                {
                    loaded = JsonConvert.DeserializeObject<Player>(File.ReadAllText(trueFile));
                    // The second backup is refreshed only after the main file has deserialized
                    // without error.
                    if (File.Exists(secondBackupFile))
                    {
                        File.Delete(secondBackupFile);
                    }
                    File.Copy(trueFile, secondBackupFile);
                }
                else if (File.Exists(backupFile))
                {
                    loaded = JsonConvert.DeserializeObject<Player>(File.ReadAllText(backupFile));
                    if (File.Exists(secondBackupFile))
                    {
                        File.Delete(secondBackupFile);
                    }
                    File.Copy(backupFile, secondBackupFile);
                }
            }
            catch (System.Exception e)
            {
                loaded = null;
                GD.Print("error loading :" + e);
                try
                {
                    // If the backup exists but also fails, the nested catch falls back to the
                    // second backup.
                    if (File.Exists(backupFile))
                    {
                        loaded = JsonConvert.DeserializeObject<Player>(File.ReadAllText(backupFile));
                    }
                    else if (File.Exists(secondBackupFile))
                    {
                        loaded = JsonConvert.DeserializeObject<Player>(File.ReadAllText(secondBackupFile));
                    }
                }
                catch (System.Exception e2)
                {
                    loaded = null;
                    GD.Print("error loading backup:" + e2);
                    try
                    {
                        if (File.Exists(secondBackupFile))
                        {
                            loaded = JsonConvert.DeserializeObject<Player>(File.ReadAllText(secondBackupFile));
                        }
                    }
                    catch (System.Exception e3)
                    {
                        loaded = null;
                        GD.Print("error loading backup2 :" + e3);
                    }
                }
            }
            return loaded;
        }
    }
}
