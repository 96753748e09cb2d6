/*
 * Keeps one MusicPlayer alive across scene loads and starts, resumes, stops or pauses it as this
 * component is enabled and disabled. The static Current property finds a player on first use,
 * moves it to the scene root and marks it DontDestroyOnLoad. Once a player is cached, each later
 * read destroys every other MusicPlayer object. Enable follows the PlaysMusic game setting, and
 * Disable pauses a playing player so that a later Enable resumes it.
 */
using Assets.scripts.Kernel.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;

namespace Assets.scripts
{
    /// <summary>
    /// 배경 음악 관리를 관리합니다.
    /// </summary>
    public class MusicManager : JigsawBehaviour
    {
        /// <summary>
        /// Cached player shared by every MusicManager; it stays null, and each read searches again,
        /// until a MusicPlayer exists in the scene.
        /// </summary>
        private static MusicPlayer _player;

        /// <summary>
        /// 배경음을 관리하는 MusicPlayer Static object, 한개의 Object만 유지하고 있습니다.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Reviewed.")]
        public static MusicPlayer Current
        {
            get
            {
                if (_player == null)
                {
                    _player = FindObjectOfType<MusicPlayer>();
                    if(_player != null)
                    {
                        // DontDestroyOnLoad only keeps root objects, so the player is detached
                        // from its parent first.
                        _player.gameObject.transform.parent = null;
                        DontDestroyOnLoad(_player.gameObject);
                    }
                }
                else
                {
                    // Other players, such as one brought in by a newly loaded scene, are destroyed
                    // so that only the cached one plays.
                    var playerList = FindObjectsOfType<MusicPlayer>().Where(player => player != _player).ToList();
                    if (playerList.Any())
                        playerList.ForEach(player => DestroyImmediate(player.gameObject));
                }

                return _player;
            }
        }

        private void OnEnable()
        {
            Enable();
        }

        private void OnDisable()
        {
            Disable();
        }

        /// <summary>
        /// 배경 음악 사용을 설정합니다.
        /// </summary>
        public void Enable()
        {
            MusicPlayer player = Current;
            if (player == null)
                return;
            
            if (GameSettings.Instance.PlaysMusic)
            {
                // A player that is already playing is left alone; a stopped one starts from its
                // first track and a paused one continues where it stopped.
                if (player.CurrentState == MusicPlayer.State.Stopping)
                    player.Play();
                else if (player.CurrentState == MusicPlayer.State.Pausing)
                    player.Resume();
            }
            else
            {
                player.Stop();
            }
        }

        /// <summary>
        /// 배경 음악의 사용을 해제합니다.
        /// </summary>
        public void Disable()
        {
            MusicPlayer player = Current;
            if (player == null)
                return;

            // Pausing rather than stopping keeps the track position, so re-enabling resumes it.
            if (player.CurrentState == MusicPlayer.State.Playing)
                player.Pause();
        }
    }
}
