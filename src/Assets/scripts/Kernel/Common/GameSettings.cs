/*
 * Holds the player's settings in a lazily loaded single instance that is read from a JSON file and
 * rewritten in full on every property change. Each setter stores its field, saves, then raises
 * Changed with the property's name; setting User also raises AuthenticationChanged. Hint flags
 * live in a nested object whose setters save through the same instance. Loading covers a missing
 * file, a null hint object and a missing installation id, and saves once when the id is new.
 */
using System;
using System.IO;
using Assets.scripts.Kernel.Persistence;
using Newtonsoft.Json;

namespace Assets.scripts.Kernel.Common
{
    /// <summary>
    /// The player's settings, kept as JSON in the data folder: read on first use and written on
    /// every change. Each change raises Changed with the setting's name; a new user also raises
    /// AuthenticationChanged. Music, sounds, ads and every hint are on until the player turns them
    /// off; the installation id is made once and kept.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GameSettings : IGameSettings
    {
        private static GameSettings _instance;

        /// <summary>
        /// Only fields marked JsonProperty are serialized; Json.NET writes them directly on load,
        /// so no setter runs and nothing is saved while reading.
        /// </summary>
        [JsonProperty]
        private User _user;

        /// <summary>
        /// The initializers are the defaults for a new file and for any field the JSON lacks, since
        /// Json.NET starts from a constructed object.
        /// </summary>
        [JsonProperty]
        private bool _playsMusic = true;

        [JsonProperty]
        private bool _playSounds = true;

        [JsonProperty]
        private bool _displaysAds = true;

        [JsonProperty]
        private int _gameSolvedCount;

        /// <summary>
        /// Nullable so that Load can tell a file that has no id yet.
        /// </summary>
        [JsonProperty]
        private Guid? _installationId;

        [JsonProperty]
        private bool _appRated;

        /// <summary>
        /// Can come back null from JSON that holds null; Load replaces it.
        /// </summary>
        [JsonProperty]
        private HintSettings _displayHints = new HintSettings();

        public event EventHandler<ChangedEventArgs> Changed;

        public event EventHandler<AuthenticationEventArgs> AuthenticationChanged;

        public static GameSettings Instance
        {
            get { return _instance ?? (_instance = Load()); }
        }

        public User User
        {
            get { return _user; }
            // Saves and notifies even when the same user is set again; Changed runs before
            // AuthenticationChanged.
            set
            {
                _user = value;
                OnChanged(nameof(User));
                var authenticationChanged = AuthenticationChanged;
                if (authenticationChanged != null)
                {
                    authenticationChanged(this, new AuthenticationEventArgs(value));
                }
            }
        }

        public bool PlaysMusic
        {
            get { return _playsMusic; }
            set
            {
                _playsMusic = value;
                OnChanged(nameof(PlaysMusic));
            }
        }

        public bool PlaySounds
        {
            get { return _playSounds; }
            set
            {
                _playSounds = value;
                OnChanged(nameof(PlaySounds));
            }
        }

        public bool DisplaysAds
        {
            get { return _displaysAds; }
            set
            {
                _displaysAds = value;
                OnChanged(nameof(DisplaysAds));
            }
        }

        /// <summary>
        /// A plain setter: callers compute the new count, and nothing here increments it.
        /// </summary>
        public int GameSolvedCount
        {
            get { return _gameSolvedCount; }
            set
            {
                _gameSolvedCount = value;
                OnChanged(nameof(GameSolvedCount));
            }
        }

        public Guid? InstallationId
        {
            get { return _installationId; }
            set
            {
                _installationId = value;
                OnChanged(nameof(InstallationId));
            }
        }

        public bool AppRated
        {
            get { return _appRated; }
            set
            {
                _appRated = value;
                OnChanged(nameof(AppRated));
            }
        }

        /// <summary>
        /// Has no setter; hint changes go through the HintSettings properties, which save on their
        /// own.
        /// </summary>
        public HintSettings DisplayHints
        {
            get { return _displayHints; }
        }

        private static GameSettings Load()
        {
            var path = LocalRepositoryPath.GetGameSettingsFilePath();
            // A missing file, or JSON that deserializes to null, yields a fresh object with the
            // defaults.
            var settings = (File.Exists(path) ? JsonConvert.DeserializeObject<GameSettings>(File.ReadAllText(path)) : null)
                           ?? new GameSettings();
            settings._displayHints = settings._displayHints ?? new HintSettings();
            // A new id is saved at once so it stays the same on the next start even if nothing
            // else changes.
            if (settings._installationId == null)
            {
                settings._installationId = Guid.NewGuid();
                settings.Save();
            }
            return settings;
        }

        private void Save()
        {
            // Writes the whole object, not just the changed setting.
            File.WriteAllText(LocalRepositoryPath.GetGameSettingsFilePath(), JsonConvert.SerializeObject(this));
        }

        private void OnChanged(string settingName)
        {
            // Saved before listeners run, so a listener that throws cannot stop the write.
            Save();
            var changed = Changed;
            if (changed != null)
            {
                changed(this, new ChangedEventArgs(settingName));
            }
        }

        /// <summary>
        /// Which hints are still shown; each is turned off once the player has used its gesture.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class HintSettings
        {
            [JsonProperty]
            private bool _displayZoomHintForPhotoEditor = true;

            [JsonProperty]
            private bool _displayMoveHintForPhotoEditor = true;

            [JsonProperty]
            private bool _displayZoomHintForGameplay = true;

            [JsonProperty]
            private bool _displayMoveHintForGameplay = true;

            public bool DisplayZoomHintForPhotoEditor
            {
                get { return _displayZoomHintForPhotoEditor; }
                set
                {
                    _displayZoomHintForPhotoEditor = value;
                    // Goes through Instance, which serializes this object as its DisplayHints, so
                    // the file holds the new flag.
                    Instance.OnChanged(nameof(DisplayZoomHintForPhotoEditor));
                }
            }

            public bool DisplayMoveHintForPhotoEditor
            {
                get { return _displayMoveHintForPhotoEditor; }
                set
                {
                    _displayMoveHintForPhotoEditor = value;
                    Instance.OnChanged(nameof(DisplayMoveHintForPhotoEditor));
                }
            }

            public bool DisplayZoomHintForGameplay
            {
                get { return _displayZoomHintForGameplay; }
                set
                {
                    _displayZoomHintForGameplay = value;
                    Instance.OnChanged(nameof(DisplayZoomHintForGameplay));
                }
            }

            public bool DisplayMoveHintForGameplay
            {
                get { return _displayMoveHintForGameplay; }
                set
                {
                    _displayMoveHintForGameplay = value;
                    Instance.OnChanged(nameof(DisplayMoveHintForGameplay));
                }
            }
        }

        /// <summary>
        /// SettingName is the nameof text, such as "DisplaysAds", which is what NameExtractor
        /// returns for gs =&gt; gs.DisplaysAds.
        /// </summary>
        public class ChangedEventArgs : EventArgs
        {
            public ChangedEventArgs(string settingName)
            {
                SettingName = settingName;
            }

            public string SettingName { get; private set; }
        }

        /// <summary>
        /// Carries the new user, which is null when the user is cleared.
        /// </summary>
        public class AuthenticationEventArgs : EventArgs
        {
            public AuthenticationEventArgs(User authenticatedUser)
            {
                AuthenticatedUser = authenticatedUser;
            }

            public User AuthenticatedUser { get; private set; }
        }
    }
}
