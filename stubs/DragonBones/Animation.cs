/*
 * Stand-in for the DragonBones runtime: an armature's animations. gotoAndPlay starts a named
 * animation from its beginning for a number of plays (0 repeats for ever, a negative number keeps
 * the animation's own count) and an optional total duration; gotoAndStop shows one moment of it.
 * The last state started is the one that plays and poses the bones; it completes when its plays
 * are over and then holds its last pose. Fading between animations is not done: a new animation
 * takes over at once.
 */
using System.Collections.Generic;

namespace DragonBonesFlash.Animation
{
    public class Animation
    {
        readonly List<AnimationData> m_Data;
        AnimationState m_LastState;

        internal Animation(List<AnimationData> data)
        {
            m_Data = data;
        }

        public List<string> getAnimationList()
        {
            return m_Data.ConvertAll(a => a.name);
        }

        public AnimationState getLastAnimationState()
        {
            return m_LastState;
        }

        /// <summary>Plays the named animation; an unknown name changes nothing and returns null.</summary>
        public AnimationState gotoAndPlay(string animationName, float fadeInTime = -1f, float duration = -1f, float playTimes = -1f)
        {
            var data = m_Data.Find(a => a.name == animationName);
            if (data == null) return null;
            m_LastState = new AnimationState(data, duration, playTimes < 0f ? data.playTimes : (int)playTimes);
            return m_LastState;
        }

        /// <summary>Shows the named animation stopped at time seconds, or at normalizedTime (0 to 1) when that is not negative.</summary>
        public AnimationState gotoAndStop(string animationName, float time, float normalizedTime = -1f, float fadeInTime = 0f)
        {
            var state = gotoAndPlay(animationName, fadeInTime);
            if (state == null) return null;
            state.currentTime = normalizedTime >= 0f ? normalizedTime * state.totalTime : time;
            state.isPlaying = false;
            return state;
        }

        public void stop()
        {
            if (m_LastState != null) m_LastState.isPlaying = false;
        }

        internal void advanceTime(float passedTime)
        {
            if (m_LastState != null) m_LastState.advanceTime(passedTime);
        }
    }

    public class AnimationState
    {
        readonly AnimationData m_Data;
        readonly float m_TimeScale;

        public readonly string name;
        /// <summary>Seconds into the current play.</summary>
        public float currentTime;
        /// <summary>Seconds that one play lasts.</summary>
        public readonly float totalTime;
        public readonly int playTimes;
        public int currentPlayTimes;
        public bool isPlaying = true;
        public bool isComplete;

        internal AnimationState(AnimationData data, float duration, int playTimes)
        {
            m_Data = data;
            name = data.name;
            this.playTimes = playTimes;
            totalTime = duration > 0f ? duration : data.duration;
            m_TimeScale = totalTime > 0f ? data.duration / totalTime : 1f;
        }

        public bool getIsComplete()
        {
            return isComplete;
        }

        internal void advanceTime(float passedTime)
        {
            if (!isPlaying || isComplete) return;
            currentTime += passedTime;
            while (totalTime > 0f && currentTime >= totalTime)
            {
                currentPlayTimes++;
                if (playTimes > 0 && currentPlayTimes >= playTimes)
                {
                    currentTime = totalTime;
                    isPlaying = false;
                    isComplete = true;
                    return;
                }
                currentTime -= totalTime;
            }
        }

        /// <summary>The bone's pose offset at the current time, or null when the animation leaves the bone alone.</summary>
        internal Transform2D Sample(string bone)
        {
            List<FrameData> frames;
            if (!m_Data.boneTimelines.TryGetValue(bone, out frames) || frames.Count == 0) return null;
            float t = currentTime * m_TimeScale;
            int i = frames.Count - 1;
            while (i > 0 && frames[i].position > t) i--;
            var frame = frames[i];
            if (!frame.tween || i + 1 >= frames.Count || frame.duration <= 0f) return frame.transform;
            var a = frame.transform;
            var b = frames[i + 1].transform;
            float r = (t - frame.position) / frame.duration;
            if (r > 1f) r = 1f;
            return new Transform2D
            {
                x = a.x + (b.x - a.x) * r,
                y = a.y + (b.y - a.y) * r,
                skewX = a.skewX + (b.skewX - a.skewX) * r,
                skewY = a.skewY + (b.skewY - a.skewY) * r,
                scaleX = a.scaleX + (b.scaleX - a.scaleX) * r,
                scaleY = a.scaleY + (b.scaleY - a.scaleY) * r
            };
        }
    }
}
