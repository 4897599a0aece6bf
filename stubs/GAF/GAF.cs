/*
 * Stand-in for GAF, the player of movie clips converted from Flash. A clip plays its frames on the
 * stand-in's frame clock at its frame rate, numbered from 1. Reaching a frame calls the triggers
 * added for it; reaching the last frame holds it, stops and raises on_finish_sequence. The frame
 * count and rate come with the clip's prefab (framesCount, frameRate). Nothing is drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GAFInternal.Core
{
    public abstract class GAFBaseClip : MonoBehaviour
    {
        public uint framesCount = 1;
        public float frameRate = 30f;

        readonly Dictionary<uint, Action<GAFBaseClip>> m_Triggers = new Dictionary<uint, Action<GAFBaseClip>>();
        bool m_Playing;
        float m_Time;

        public uint currentFrameNumber { get; private set; } = 1;

        /// <summary>Raised once the clip has reached its last frame and stopped there.</summary>
        public event Action<GAFBaseClip> on_finish_sequence;

        public void play()
        {
            m_Playing = true;
        }

        public void stop()
        {
            m_Playing = false;
        }

        public void gotoAndPlay(uint frameNumber)
        {
            m_Time = 0f;
            GoTo(frameNumber);
            m_Playing = true;
        }

        public void gotoAndStop(uint frameNumber)
        {
            m_Time = 0f;
            GoTo(frameNumber);
            m_Playing = false;
        }

        /// <summary>Calls back each time the clip reaches the given frame.</summary>
        public void addTrigger(Action<GAFBaseClip> callback, uint frameNumber)
        {
            Action<GAFBaseClip> old;
            m_Triggers.TryGetValue(frameNumber, out old);
            m_Triggers[frameNumber] = old + callback;
        }

        void GoTo(uint frameNumber)
        {
            currentFrameNumber = Math.Max(1u, Math.Min(frameNumber, framesCount));
            Action<GAFBaseClip> trigger;
            if (m_Triggers.TryGetValue(currentFrameNumber, out trigger)) trigger(this);
        }

        void Update()
        {
            if (!m_Playing || frameRate <= 0f) return;
            m_Time += Time.deltaTime;
            while (m_Playing && m_Time >= 1f / frameRate)
            {
                m_Time -= 1f / frameRate;
                if (currentFrameNumber >= framesCount)
                {
                    m_Playing = false;
                    if (on_finish_sequence != null) on_finish_sequence(this);
                    break;
                }
                GoTo(currentFrameNumber + 1);
            }
        }
    }
}

namespace GAF.Core
{
    public class GAFMovieClip : GAFInternal.Core.GAFBaseClip
    {
    }

    public class GAFBakedMovieClip : GAFInternal.Core.GAFBaseClip
    {
    }
}
