/*
 * Builds the full paths of the app's JSON data files inside Unity's persistent data folder. Play
 * history lives in one shared file, while statistics are kept in a separate file for each user id.
 */
namespace Assets.scripts.Kernel.Persistence
{
    using System.IO;
    using UnityEngine;

    public static class LocalRepositoryPath
    {
        private const string RawDataFile = "PlayHistories.json";
        private const string StatDataFile = "PlayStatistics.json";
        private const string GameSettingsPath = "GameSettings.json";
        private const string StillSettingsPath = "StillSettings.json";

        public static string GetRawDataFilePath()
        {
            return Path.Combine(Application.persistentDataPath, RawDataFile);
        }

        public static string GetStatDataFilePathByUserId(int? userId)
        {
            // A user id prefixes the file name: user 42 gives "42_PlayStatistics.json", and a null
            // id uses the plain "PlayStatistics.json".
            var dataFile = userId != null ? userId + "_" + StatDataFile : StatDataFile;
            return Path.Combine(Application.persistentDataPath, dataFile);
        }

        public static string GetGameSettingsFilePath()
        {
            return Path.Combine(Application.persistentDataPath, GameSettingsPath);
        }

        public static string GetHintSettingsFilePath()
        {
            return Path.Combine(Application.persistentDataPath, GameSettingsPath);
        }

        public static string GetStillSettingsFilePath()
        {
            return Path.Combine(Application.persistentDataPath, StillSettingsPath);
        }
    }
}
