/*
 * Stand-in for the DragonBones runtime: the skeleton data and its parser. ParseSkeletonData reads
 * a DragonBones skeleton JSON, already turned into dictionaries and lists: its armatures, their
 * bones and setup pose, their slots with the images of the first skin, and their animations with
 * each bone's keyframes. Durations given in frames become seconds through the frame rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace DragonBonesFlash
{
    public class DragonBonesData
    {
        public string name;
        public List<ArmatureData> armatureDataList = new List<ArmatureData>();
    }

    public class ArmatureData
    {
        public string name;
        public List<BoneData> boneDataList = new List<BoneData>();
        public List<SlotData> slotDataList = new List<SlotData>();
        public List<AnimationData> animationDataList = new List<AnimationData>();
    }

    public class BoneData
    {
        public string name;
        public string parent;
        public Transform2D transform = new Transform2D();
    }

    public class SlotData
    {
        public string name;
        public string parent;
        public int zOrder;
        public int displayIndex;
        public List<DisplayData> displayDataList = new List<DisplayData>();
    }

    public class DisplayData
    {
        public string name;
        public Transform2D transform = new Transform2D();
    }

    public class AnimationData
    {
        public string name;
        /// <summary>Seconds.</summary>
        public float duration;
        /// <summary>0 repeats for ever.</summary>
        public int playTimes;
        public float fadeInTime;
        public Dictionary<string, List<FrameData>> boneTimelines = new Dictionary<string, List<FrameData>>();
    }

    /// <summary>One keyframe of a bone: its pose added to the setup pose, from position for duration seconds.</summary>
    public class FrameData
    {
        public float position;
        public float duration;
        public bool tween;
        public Transform2D transform = new Transform2D();
    }

    /// <summary>A 2D pose: translation, skews in degrees and scales, in the skeleton's units (y down).</summary>
    public class Transform2D
    {
        public float x;
        public float y;
        public float skewX;
        public float skewY;
        public float scaleX = 1f;
        public float scaleY = 1f;

        /// <summary>The affine matrix a, b, c, d, tx, ty of this pose.</summary>
        public float[] ToMatrix()
        {
            double kx = skewX * Math.PI / 180.0;
            double ky = skewY * Math.PI / 180.0;
            return new float[]
            {
                (float)(scaleX * Math.Cos(ky)), (float)(scaleX * Math.Sin(ky)),
                (float)(-scaleY * Math.Sin(kx)), (float)(scaleY * Math.Cos(kx)),
                x, y
            };
        }

        /// <summary>Matrix product: the pose m applied inside parent.</summary>
        public static float[] Concat(float[] parent, float[] m)
        {
            return new float[]
            {
                parent[0] * m[0] + parent[2] * m[1], parent[1] * m[0] + parent[3] * m[1],
                parent[0] * m[2] + parent[2] * m[3], parent[1] * m[2] + parent[3] * m[3],
                parent[0] * m[4] + parent[2] * m[5] + parent[4], parent[1] * m[4] + parent[3] * m[5] + parent[5]
            };
        }
    }

    public static class ObjectDataParser
    {
        public static DragonBonesData ParseSkeletonData(Dictionary<string, object> rawData)
        {
            var data = new DragonBonesData { name = Str(rawData, "name") };
            float frameRate = Num(rawData, "frameRate", 24f);
            foreach (var a in Maps(rawData, "armature"))
            {
                var armature = new ArmatureData { name = Str(a, "name") };
                float rate = Num(a, "frameRate", frameRate);
                foreach (var b in Maps(a, "bone"))
                    armature.boneDataList.Add(new BoneData { name = Str(b, "name"), parent = Str(b, "parent"), transform = Pose(b) });
                foreach (var s in Maps(a, "slot"))
                {
                    var slot = new SlotData { name = Str(s, "name"), parent = Str(s, "parent"), displayIndex = (int)Num(s, "displayIndex", 0f) };
                    slot.zOrder = (int)Num(s, "z", armature.slotDataList.Count);
                    armature.slotDataList.Add(slot);
                }
                foreach (var skin in Maps(a, "skin"))
                {
                    foreach (var s in Maps(skin, "slot"))
                    {
                        var slot = armature.slotDataList.Find(x => x.name == Str(s, "name"));
                        if (slot == null) continue;
                        foreach (var d in Maps(s, "display"))
                            slot.displayDataList.Add(new DisplayData { name = Str(d, "name"), transform = Pose(d) });
                    }
                    // Only the first skin's displays are read here, and any later skins are
                    // skipped. The DragonBones runtime parses every skin of an armature into its
                    // skin data.
                    break;
                }
                foreach (var m in Maps(a, "animation"))
                {
                    var animation = new AnimationData
                    {
                        name = Str(m, "name"),
                        duration = Num(m, "duration", 1f) / rate,
                        playTimes = (int)Num(m, "playTimes", Num(m, "loop", 1f)),
                        fadeInTime = Num(m, "fadeInTime", 0f)
                    };
                    var timelines = Maps(m, "bone");
                    if (timelines.Count == 0) timelines = Maps(m, "timeline");
                    foreach (var t in timelines)
                    {
                        var frames = new List<FrameData>();
                        float position = 0f;
                        foreach (var f in Maps(t, "frame"))
                        {
                            object easing;
                            var frame = new FrameData { position = position, duration = Num(f, "duration", 1f) / rate, transform = Pose(f) };
                            frame.tween = f.TryGetValue("tweenEasing", out easing) && easing != null;
                            position += frame.duration;
                            frames.Add(frame);
                        }
                        animation.boneTimelines[Str(t, "name")] = frames;
                    }
                    armature.animationDataList.Add(animation);
                }
                data.armatureDataList.Add(armature);
            }
            return data;
        }

        static Transform2D Pose(IDictionary<string, object> owner)
        {
            var pose = new Transform2D();
            object o;
            var t = owner.TryGetValue("transform", out o) ? o as IDictionary<string, object> : null;
            if (t == null) return pose;
            pose.x = Num(t, "x", 0f);
            pose.y = Num(t, "y", 0f);
            pose.skewX = Num(t, "skX", 0f);
            pose.skewY = Num(t, "skY", 0f);
            pose.scaleX = Num(t, "scX", 1f);
            pose.scaleY = Num(t, "scY", 1f);
            return pose;
        }

        internal static string Str(IDictionary<string, object> d, string key)
        {
            object o;
            return d.TryGetValue(key, out o) && o != null ? o.ToString() : null;
        }

        internal static float Num(IDictionary<string, object> d, string key, float fallback)
        {
            object o;
            if (!d.TryGetValue(key, out o) || o == null) return fallback;
            if (o is bool) return (bool)o ? 1f : 0f;
            return Convert.ToSingle(o, CultureInfo.InvariantCulture);
        }

        internal static List<IDictionary<string, object>> Maps(IDictionary<string, object> d, string key)
        {
            var list = new List<IDictionary<string, object>>();
            object o;
            if (d.TryGetValue(key, out o) && o is IList)
                foreach (var item in (IList)o)
                    if (item is IDictionary<string, object>) list.Add((IDictionary<string, object>)item);
            return list;
        }
    }
}
