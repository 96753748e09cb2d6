/*
 * Plays an ordered list of AudioSourceSilo tracks one after another and cross-fades between them.
 * While the player is Playing, Update adjusts the current track's volume each frame. When that
 * track stops, Update moves to the following one, and it stops the player at the end of the list
 * unless IsLooped is set. It also starts the following track early, so that its fade-in overlaps
 * the current track's fade-out. Each silo times itself with a Stopwatch, sets its volume from that
 * elapsed time and stops itself at the clip's length. Stop, Pause and Resume act on both the
 * current and the next silo and do nothing unless the player is in the state they leave.
 */
using Assets.scripts.Kernel.Common;
using System.Linq;
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Debug = UnityEngine.Debug;

namespace Assets.scripts
{
    /// <summary>
    /// 개별 배경음을 관리합니다.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
    public class MusicPlayer : JigsawBehaviour
    {
        /// <summary>
        /// 배경 음악의 인스턴스를 순서대로 저장합니다.
        /// </summary>
        public AudioSourceSilo[] AudioSources;

        /// <summary>
        /// 배경 음악의 반복 여부를 지정합니다.
        /// </summary>
        public bool IsLooped;

        /// <summary>
        /// Index into AudioSources of the track now playing; Next always refers to the following
        /// index, wrapping to 0.
        /// </summary>
        private int _currentTrackIndex;

        /// <summary>
        /// 게임 내 배경음의 상태입니다.
        /// </summary>
        public enum State
        {
            Stopping,   // 정지
            Playing,    // 재생 중
            Pausing     // 일시 정지 중
        }
        /// <summary>
        /// Set only by Play, Stop, Pause and Resume; Update does nothing unless this is Playing.
        /// </summary>
        [HideInInspector]
        public State CurrentState { get; private set; }  

        private void Update()
        {
            if (AudioSources == null || !AudioSources.Any() || CurrentState != State.Playing)
                return;

            // AutoAdjust stops the silo once its stopwatch passes the clip length, which is how
            // the check below detects the end of a track.
            Current.AutoAdjust();

            if (Current.CurrentState == State.Stopping)
            {
                // Example: with 3 tracks, when track 2 ends the index wraps to 0, and without
                // looping the whole player stops.
                _currentTrackIndex = GetNextIndex();
                if (!IsLooped && _currentTrackIndex == 0)
                {
                    Stop();
                    return;
                }

                // If this track was already started during the overlap, Play returns at once and
                // the fading-in track keeps playing.
                Current.Play();
            }

            // The next track is prepared only if one follows: always when looped, otherwise only
            // while the current track is not the last one. With a single looped track, Next is the
            // same silo as Current.
            if (IsLooped || GetNextIndex() != 0)
            {
                // Example: with 2.5 s left on the current clip and a 3 s fade-in on the next, the
                // next track starts now and fades in while the current one fades out.
                if (Current.RemainingTimeInSeconds <= Next.FadeInTimeInSeconds)
                {
                    if (Next.CurrentState == State.Stopping)
                        Next.Play();

                    Next.AutoAdjust();
                }
            }
        }

        /// <summary>
        /// 배경 음악을 재생합니다.
        /// </summary>
        public void Play()
        {
            // This has no state guard of its own; the current silo ignores Play while it is
            // already playing.
            if (AudioSources != null && AudioSources.Any())
            {
                Current.Play();
                CurrentState = State.Playing;
            }
        }

        /// <summary>
        /// 배경 음악을 정지합니다.
        /// </summary>
        public void Stop()
        {
            if (CurrentState == State.Stopping)
                return;

            Current.Stop();
            // The next silo may already be fading in during an overlap, so it is stopped as well.
            Next.Stop();
            // Resetting to track 0 makes the next Play start from the beginning of the list.
            _currentTrackIndex = 0;
            CurrentState = State.Stopping;
        }

        /// <summary>
        /// 배경 음악을 일시정지 시킵니다.
        /// </summary>
        public void Pause()
        {
            if (CurrentState != State.Playing)
                return;

            Current.Pause();
            // Next is paused too because it may be overlapping; a silo that is not playing ignores
            // the call.
            Next.Pause();
            CurrentState = State.Pausing;
        }

        /// <summary>
        /// 배경 음악을 다시 시작 합니다.
        /// </summary>
        public void Resume()
        {
            if (CurrentState != State.Pausing)
                return;

            Current.Resume();
            Next.Resume();
            CurrentState = State.Playing;
        }

        private AudioSourceSilo Current
        {
            get { return AudioSources[_currentTrackIndex]; }
        }

        private AudioSourceSilo Next
        {
            get { return AudioSources[GetNextIndex()]; }
        }

        private int GetNextIndex()
        {
            // Example: with Length 3 and index 2, the next index is 3, which wraps to 0.
            int nextIndex = _currentTrackIndex + 1;
            if (nextIndex >= AudioSources.Length)
                nextIndex = 0;
            return nextIndex;
        }

        /// <summary>
        /// 개별 배경 음악의 상태와 시간 등을 관리합니다.
        /// </summary>
        [Serializable]
        public class AudioSourceSilo
        {
            /// <summary>
            /// Upper volume for fades and normal play.
            /// </summary>
            private const float MaxVolume = .7f;
            private const float MinVolume = 0f;

            /// <summary>
            /// 배경 음악을 재생할 Unity의 AudioSource variable component입니다.
            /// </summary>
            public AudioSource Source;
            /// <summary>
            /// 배경 음악을 시작해서 최대 볼륨에 이르는 시간 입니다.
            /// </summary>
            public float FadeInTimeInSeconds = 3;
            /// <summary>
            /// 최대 볼륨에서 최소 볼륨으로 변경해서 배경 음악을 종료하는 시간입니다.
            /// </summary>
            public float FadeOutTimeInSeconds = 3f;

            [XmlIgnore, HideInInspector]
            public AudioClip Clip { get { return Source.clip; } }
            [HideInInspector, XmlIgnore]
            public float ClipLengthInSeconds { get { return Clip.length; } }
            [XmlIgnore, HideInInspector]
            public float PlayedTimeInSeconds { get { return Source.time; } }
            /// <summary>
            /// Example: a 120 s clip at time 117 s has 3 s remaining.
            /// </summary>
            [XmlIgnore, HideInInspector]
            public float RemainingTimeInSeconds { get { return ClipLengthInSeconds - PlayedTimeInSeconds; } }
            /// <summary>
            /// These phase checks read Source.time, while the volume values computed in AutoAdjust
            /// use the stopwatch.
            /// </summary>
            [XmlIgnore, HideInInspector]
            public bool InFadeIn { get { return PlayedTimeInSeconds <= FadeInTimeInSeconds; } }
            [XmlIgnore, HideInInspector]
            public bool InFadeOut { get { return (ClipLengthInSeconds - PlayedTimeInSeconds) <= FadeOutTimeInSeconds; } }
            /// <summary>
            /// If a clip is shorter than its fade-in and fade-out together, both phases can hold at
            /// once; AutoAdjust tests InFadeIn first.
            /// </summary>
            [XmlIgnore, HideInInspector]
            public bool InNormal { get { return !InFadeIn && !InFadeOut;} }
            [XmlIgnore, HideInInspector]
            public MusicPlayer.State CurrentState { get; private set; }

            /// <summary>
            /// Measures time since Play, excluding paused spans, because Pause stops it and Resume
            /// restarts it without a reset.
            /// </summary>
            private readonly Stopwatch _stopWatch = new Stopwatch();

            /// <summary>
            /// 지정한 배경 음악을 재생합니다.
            /// </summary>
            public void Play()
            {
                if (CurrentState == State.Playing)
                    return;
                
                Source.Play();
                AutoAdjust();
                // Reset then Start so that the elapsed time counts from this Play, not from an
                // earlier run.
                _stopWatch.Reset();
                _stopWatch.Start();
                CurrentState = State.Playing;
            }

            /// <summary>
            /// 재생 시간에 따라 배경 음악의 볼륨을 조정합니다.
            /// </summary>
            [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "float", Justification = "Reviewed. Suppression is OK here.")]
            public void AutoAdjust()
            {
                double passedTime = GetPassedTime().TotalSeconds;

                // Zero elapsed time, as right after a reset, leaves the volume unchanged.
                if (passedTime == 0)
                    return;

                // Once the elapsed time reaches the clip length the silo stops itself;
                // MusicPlayer.Update treats that as the end of the track.
                if (passedTime < ClipLengthInSeconds)
                {
                    if (InFadeIn)
                    {
                        // Example: with a 3 s fade-in and 1.5 s elapsed, the volume is 0.7 / 3000
                        // per ms × 1500 ms = 0.35.
                        SetVolume(CalculateIncreasingVolume(TimeSpan.FromSeconds(FadeInTimeInSeconds)));
                    }
                    else if (InNormal)
                    {
                        SetVolume(MaxVolume);
                    }
                    else if (InFadeOut)
                    {
                        // Example: with a 120 s clip, a 3 s fade-out and 118.5 s elapsed, 1.5 s of
                        // the fade remains, giving 0.7 / 3000 × 1500 = 0.35.
                        SetVolume(CalculateDecreasingVolume(TimeSpan.FromSeconds(FadeOutTimeInSeconds), TimeSpan.FromSeconds(ClipLengthInSeconds)));
                    }
                }
                else
                {
                    Stop();
                }
            }

            /// <summary>
            /// 지정한 배경 음악을 정지합니다.
            /// </summary>
            public void Stop()
            {
                if (CurrentState == State.Stopping)
                    return;

                Source.Stop();
                _stopWatch.Stop();
                _stopWatch.Reset();
                CurrentState = State.Stopping;
            }

            /// <summary>
            /// 지정한 배경 음악을 일시정지 시킵니다.
            /// </summary>
            public void Pause()
            {
                if (CurrentState != State.Playing)
                    return;

                Source.Pause();
                _stopWatch.Stop();
                CurrentState = State.Pausing;
            }

            /// <summary>
            /// 지정한 배경 음악을 다시 시작 합니다.
            /// </summary>
            public void Resume()
            {
                if (CurrentState != State.Pausing)
                    return;

                Source.UnPause();
                _stopWatch.Start();
                CurrentState = State.Playing;
            }

            private void SetVolume(float volume)
            {
                // The volume is assigned only when it changes.
                if (volume != Source.volume)
                    Source.volume = volume;
            }

            /// <summary>
            /// 배경음의 볼륨이 증가 시킵니다.
            /// 배경 음악의 재생 시간을 이용하여 배경 음악의 볼륨을 결정.
            /// </summary>
            /// <param name="fadingDuration">볼륨 증가시키는 시간</param>
            /// <returns>증가된 볼륨</returns>
            private float CalculateIncreasingVolume(TimeSpan fadingDuration)
            {
                double volumeIncrementAmount = CalculateVolumeIncrement(fadingDuration);
                TimeSpan passedTime = GetPassedTime();
                // Linear ramp from 0, reaching MaxVolume when the elapsed time equals the fade
                // duration.
                return (float)(volumeIncrementAmount * passedTime.TotalMilliseconds);
            }

            /// <summary>
            /// 배경음의 볼륨을 감소시킵니다.
            /// 재생되고 있는 배경 음악의 시간을 이용하여 배경음의 볼륨을 결정.
            /// </summary>
            /// <param name="fadingDuration">볼륨 감소시키는 시간</param>
            /// <param name="totalDuration">배경음의 전체 시간</param>
            /// <returns>감소된 볼륨</returns>
            [SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", MessageId = "UnityEngine.AudioSource.PlayOneShot(UnityEngine.AudioClip)", Justification = "Reviewed. Suppression is OK here.")]
            private float CalculateDecreasingVolume(TimeSpan fadingDuration, TimeSpan totalDuration)
            {
                double volumeIncrementAmount = CalculateVolumeIncrement(fadingDuration);
                // Moves the elapsed time to the start of the fade-out window; the next line turns
                // that into the time left in the window.
                TimeSpan passedTime = GetPassedTime() - (totalDuration - fadingDuration);
                passedTime = fadingDuration - passedTime;
                return (float)(volumeIncrementAmount * passedTime.TotalMilliseconds);
            }

            private static double CalculateVolumeIncrement(TimeSpan fadingDuration)
            {
                // Volume change per millisecond of fade; for example, a 3 s fade gives 0.7 / 3000
                // ≈ 0.000233.
                return MaxVolume / fadingDuration.TotalMilliseconds;
            }

            private TimeSpan GetPassedTime()
            {
                // Truncated to whole milliseconds.
                return TimeSpan.FromMilliseconds(_stopWatch.ElapsedMilliseconds);
            }
        }
    }
}
