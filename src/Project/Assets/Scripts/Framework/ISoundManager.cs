/*
 * Plays audio through two externally registered AudioSources: a root source for a single track,
 * with play, pause, volume and remaining-time queries, and a second source for one-shot clips.
 * PlayAudioWithTime plays a clip at once and, if the clip is shorter than the requested duration,
 * stores a task that OnUpdate replays on a fixed period until the end time, with all times taken
 * from Tell(). Most methods return quietly while the source they need is unregistered, and
 * registering either source drops all pending tasks.
 */
namespace ZaldaDor
{
    using System.Collections.Generic;
    using UnityEngine;

    public class ISoundManager : ILogicBase
    {
        private bool m_bEnable;
        private AudioSource m_AudioSource;
        private AudioSource m_AudioSourceMidi;
        /// <summary>
        /// Pending repeat tasks, keyed by the index that PlayAudioWithTime returns.
        /// </summary>
        private Dictionary<int, AudioTask> m_AudioTask;
        /// <summary>
        /// Last issued task index; it grows by one per stored task and goes back to zero only in
        /// OnReset.
        /// </summary>
        private int m_TaskIndex;
        /// <summary>
        /// Scratch list of task keys to remove, filled during OnUpdate's scan and emptied
        /// afterwards.
        /// </summary>
        private List<int> m_TaskIlleagal;
        public ISoundManager()
        {
            this.m_AudioSource = null;
            this.m_AudioSourceMidi = null;
            this.m_TaskIlleagal = new List<int>();
            this.m_AudioTask = new Dictionary<int, AudioTask>();
            this.m_TaskIndex = 0;
            this.m_bEnable = true;
            CRoot.GetInstance().AddChild(this);
        }

        /// <summary>
        /// Does nothing when no root source or root clip is set.
        /// </summary>
        public void AutoPlayPause()
        {
            if ((null == this.m_AudioSource) || (null == this.m_AudioSource.clip))
            {
                return;
            }
            if (this.m_AudioSource.isPlaying)
            {
                this.m_AudioSource.Pause();
            }
            else
            {
                this.m_AudioSource.Play();
            }
        }

        /// <summary>
        /// Unlike the toggle above, false stops the root source instead of pausing it.
        /// </summary>
        public void AutoPlayPause( bool bol)
        {
            if ((null == this.m_AudioSource) || (null == this.m_AudioSource.clip))
            {
                return;
            }
            if (bol)
            {
                if (!this.m_AudioSource.isPlaying)
                {
                    this.m_AudioSource.Play();
                }
            }
            else if (this.m_AudioSource.isPlaying)
            {
                this.m_AudioSource.Stop();
            }
        }

        public bool SetVolume( float fVolume)
        {
            if (null == this.m_AudioSource)
            {
                return false;
            }
            this.m_AudioSource.volume = fVolume;
            return true;
        }

        public float GetVolume()
        {
            if (null == this.m_AudioSource)
            {
                // -1 marks an unregistered root source, because a real volume is never negative.
                return -1f;
            }
            return this.m_AudioSource.volume;
        }

        /// <summary>
        /// Returns -1 when the clip is null, fTime is not positive or no one-shot source is
        /// registered. The period is never shorter than the clip, so fPerCircle 1 with a 2 s clip
        /// gives a 2 s period.
        /// </summary>
        public int PlayAudioWithTime( AudioClip clip,  float fTime,  float fPerCircle)
        {
            if ((null == clip) || (0f >= fTime) || (null == this.m_AudioSourceMidi))
            {
                return -1;
            }
             float num = this.Tell();
            AudioTask task = new AudioTask();
            task._clip = clip;
            task._playedTime = num;
            fTime = Mathf.Max((float) 0f, (float) fTime);
            task._timeEnd = num + fTime;
            task._perCircle = Mathf.Max(fPerCircle, clip.length);
            // The first play happens immediately, and a task is stored only when the clip cannot
            // fill fTime by itself; when none is stored, the returned value is the current index,
            // not a new one.
            this.PlayOnce(clip);
            if (clip.length < fTime)
            {
                this.m_TaskIndex++;
                this.m_AudioTask[this.m_TaskIndex] = task;
            }
            return this.m_TaskIndex;
        }

        public bool IsBeatKeyMidiEnable()
        {
            return this.m_bEnable;
        }

        public bool IsRootPlaying()
        {
            if ((null == this.m_AudioSource) || (null == this.m_AudioSource.clip))
            {
                return false;
            }
            return this.m_AudioSource.isPlaying;
        }

        protected override void OnReset()
        {
            this.m_TaskIndex = 0;
            this.m_TaskIlleagal.Clear();
            this.m_AudioTask.Clear();
        }

        protected override void OnUpdate()
        {
            if (this.m_AudioTask.Count == 0)
            {
                return;
            }
            this.m_TaskIlleagal.Clear();
            float num = this.Tell();
            // Keys are collected and removed after the scan because removing from a Dictionary
            // while enumerating it throws.
            Dictionary<int, AudioTask>.Enumerator enumerator = this.m_AudioTask.GetEnumerator();
            while (enumerator.MoveNext())
            {
                AudioTask task = enumerator.Current.Value;
                // Expired tasks are dropped without another play.
                if (task._timeEnd <= num)
                {
                    this.m_TaskIlleagal.Add(enumerator.Current.Key);
                }
                else if ((task._perCircle + task._playedTime) < num)
                {
                    // Example: a 2 s clip, fTime 5, started at 0, plays at 0, just after 2 and
                    // just after 4; after the replay at 4 another period would end past 5, so the
                    // task is removed then.
                    this.PlayOnce(task._clip);
                    // AudioTask is a class, so this updates the stored task in place.
                    task._playedTime = num;
                    if ((task._perCircle + task._playedTime) > task._timeEnd)
                    {
                        this.m_TaskIlleagal.Add(enumerator.Current.Key);
                    }
                }
            }
            foreach (int current in this.m_TaskIlleagal)
            {
                this.m_AudioTask.Remove(current);
            }
            this.m_TaskIlleagal.Clear();
        }

        public bool PlayAsRoot( AudioClip clip)
        {
            return this.PlayAsRoot(clip, false);
        }

        public bool PlayAsRoot( AudioClip clip,  bool bLoop)
        {
            // A null clip stops the root track and reports false.
            if (null == clip)
            {
                if (null != this.m_AudioSource)
                {
                    this.m_AudioSource.Stop();
                }
                return false;
            }
            this.m_AudioSource.loop = bLoop;
            this.m_AudioSource.clip = clip;
            // Restarts from the beginning even if the same clip was already playing.
            this.m_AudioSource.time = 0f;
            this.m_AudioSource.Play();
            return true;
        }

        /// <summary>
        /// Prefers the one-shot source and falls back to the root source; PlayOneShot leaves each
        /// source's assigned clip untouched.
        /// </summary>
        public bool PlayOnce( AudioClip clip)
        {
            if (null == clip)
            {
                return false;
            }
            if (null != this.m_AudioSourceMidi)
            {
                this.m_AudioSourceMidi.PlayOneShot(clip);
                return true;
            }
            if (null != this.m_AudioSource)
            {
                this.m_AudioSource.PlayOneShot(clip);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Swapping the source drops pending tasks but keeps m_TaskIndex, so later task indices
        /// keep counting up.
        /// </summary>
        public void RegisterInstance( AudioSource audioSrc)
        {
            this.m_AudioSource = audioSrc;
            this.m_AudioTask.Clear();
            this.m_TaskIlleagal.Clear();
        }

        public void RegisterInstanceMidi( AudioSource audioSrc)
        {
            this.m_AudioSourceMidi = audioSrc;
            this.m_AudioTask.Clear();
            this.m_TaskIlleagal.Clear();
        }

        public float RootAudioLeftTime()
        {
            if ((null == this.m_AudioSource) || (null == this.m_AudioSource.clip))
            {
                return 0f;
            }
            // Seconds left in the root clip; for example a 30 s clip at time 12 gives 18.
            return (this.m_AudioSource.clip.length - this.m_AudioSource.time);
        }

        public void SetBeatKeyMidiEnable( bool bEnable)
        {
            this.m_bEnable = bEnable;
        }

        /// <summary>
        /// Clearing the clips makes IsRootPlaying and AutoPlayPause treat the sources as empty
        /// afterwards. Pending tasks are kept, so OnUpdate can still replay their clips after this.
        /// </summary>
        public void Stop()
        {
            if (null != this.m_AudioSource)
            {
                this.m_AudioSource.Stop();
                this.m_AudioSource.clip = null;
            }
            if (null != this.m_AudioSourceMidi)
            {
                this.m_AudioSourceMidi.Stop();
                this.m_AudioSourceMidi.clip = null;
            }
        }

        /// <summary>
        /// One repeat job: _playedTime is when the clip last started, _perCircle is the replay
        /// period and _timeEnd is when repeats stop, all on Tell()'s clock.
        /// </summary>
        private class AudioTask
        {
            public AudioClip _clip;
            public float _perCircle;
            public float _playedTime;
            public float _timeEnd;
        }
    }
}
