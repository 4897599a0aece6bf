/*
 * Stand-in for the DragonBones runtime: armatures and their clock. UnityFactory keeps the parsed
 * skeletons and atlases by name and builds an Armature: its bones, its slots showing the atlas
 * regions of their images, its animations, and the game's UnityArmatureDisplay made for it.
 * advanceTime plays the animation, poses the bones, places each slot's quad and hands the slots to
 * the display's UpdateDisplay. WorldClock advances every armature added to it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using DragonBonesFlash.Textures;

namespace DragonBonesFlash
{
    public class UnityFactory
    {
        readonly Dictionary<string, DragonBonesData> m_Data = new Dictionary<string, DragonBonesData>();
        readonly Dictionary<string, TextureAtlas> m_Atlases = new Dictionary<string, TextureAtlas>();
        static Type s_DisplayType;

        public void addDragonBonesData(DragonBonesData data, string name)
        {
            m_Data[name] = data;
        }

        public void addTextureAtlas(TextureAtlas textureAtlas, string name)
        {
            m_Atlases[name] = textureAtlas;
        }

        /// <summary>Builds the named armature of the named data, or returns null when either is unknown.</summary>
        public Armature buildArmature(string armatureName, string dragonBonesName)
        {
            DragonBonesData data;
            TextureAtlas atlas;
            if (!m_Data.TryGetValue(dragonBonesName, out data)) return null;
            m_Atlases.TryGetValue(dragonBonesName, out atlas);
            var armatureData = data.armatureDataList.Find(a => a.name == armatureName);
            if (armatureData == null) return null;
            return new Armature(armatureData, atlas, MakeDisplay(atlas));
        }

        /// <summary>The display is the game's own class, found by name among the loaded assemblies.</summary>
        static object MakeDisplay(TextureAtlas atlas)
        {
            if (s_DisplayType == null)
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    if ((s_DisplayType = assembly.GetType("DragonBonesFlash.UnityArmatureDisplay")) != null) break;
            if (s_DisplayType == null || atlas == null) return null;
            return Activator.CreateInstance(s_DisplayType, atlas);
        }
    }

    public class Armature
    {
        readonly Animation.Animation m_Animation;
        readonly object m_Display;
        readonly MethodInfo m_UpdateDisplay;
        readonly List<Bone> m_Bones = new List<Bone>();
        readonly List<Slot> m_Slots = new List<Slot>();

        public readonly string name;

        internal Armature(ArmatureData data, TextureAtlas atlas, object display)
        {
            name = data.name;
            foreach (var b in data.boneDataList)
                m_Bones.Add(new Bone(b, m_Bones.Find(x => x.name == b.parent)));
            foreach (var s in data.slotDataList)
                m_Slots.Add(new Slot(s, m_Bones.Find(x => x.name == s.parent), atlas));
            m_Slots.Sort((a, b) => a.getZOrder().CompareTo(b.getZOrder()));
            m_Animation = new Animation.Animation(data.animationDataList);
            m_Display = display;
            if (display != null)
                m_UpdateDisplay = display.GetType().GetMethod("UpdateDisplay", new[] { typeof(List<Slot>) });
        }

        public object getDisplay()
        {
            return m_Display;
        }

        public Animation.Animation getAnimation()
        {
            return m_Animation;
        }

        /// <summary>Plays the animation on by the given seconds and redraws the slots.</summary>
        public void advanceTime(float passedTime)
        {
            m_Animation.advanceTime(passedTime);
            var state = m_Animation.getLastAnimationState();
            foreach (var bone in m_Bones)
                bone.Pose(state == null ? null : state.Sample(bone.name));
            foreach (var slot in m_Slots)
                slot.Place();
            if (m_UpdateDisplay != null)
            {
                try { m_UpdateDisplay.Invoke(m_Display, new object[] { m_Slots }); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
        }
    }

    public class Bone
    {
        readonly BoneData m_Data;
        readonly Bone m_Parent;

        public readonly string name;

        /// <summary>Matrix a, b, c, d, tx, ty from the bone to the armature.</summary>
        internal float[] m_Global;

        internal Bone(BoneData data, Bone parent)
        {
            m_Data = data;
            m_Parent = parent;
            name = data.name;
            m_Global = data.transform.ToMatrix();
        }

        /// <summary>Sets the setup pose plus the animation's offset; parents are posed before their children.</summary>
        internal void Pose(Transform2D offset)
        {
            var t = m_Data.transform;
            var pose = offset == null ? t : new Transform2D
            {
                x = t.x + offset.x,
                y = t.y + offset.y,
                skewX = t.skewX + offset.skewX,
                skewY = t.skewY + offset.skewY,
                scaleX = t.scaleX * offset.scaleX,
                scaleY = t.scaleY * offset.scaleY
            };
            m_Global = m_Parent == null ? pose.ToMatrix() : Transform2D.Concat(m_Parent.m_Global, pose.ToMatrix());
        }
    }

    public class Slot
    {
        readonly SlotData m_Data;
        readonly Bone m_Parent;
        readonly UnityBoneDisplay m_Display;

        public readonly string name;

        internal Slot(SlotData data, Bone parent, TextureAtlas atlas)
        {
            m_Data = data;
            m_Parent = parent;
            name = data.name;
            if (atlas == null || data.displayIndex < 0 || data.displayIndex >= data.displayDataList.Count) return;
            var image = data.displayDataList[data.displayIndex];
            SubTextureData region;
            if (atlas.Data.subTextures.TryGetValue(image.name, out region))
                m_Display = new UnityBoneDisplay(image, region, atlas.Data);
        }

        /// <summary>The slot's UnityBoneDisplay, or null when it shows nothing.</summary>
        public object getDisplay()
        {
            return m_Display;
        }

        public int getZOrder()
        {
            return m_Data.zOrder;
        }

        internal void Place()
        {
            if (m_Display != null) m_Display.Place(m_Parent == null ? new Transform2D().ToMatrix() : m_Parent.m_Global);
        }
    }

    /// <summary>One atlas image placed as a quad: four corners and their texture coordinates.</summary>
    public class UnityBoneDisplay
    {
        readonly DisplayData m_Data;
        readonly SubTextureData m_Region;

        /// <summary>Corners top-left, top-right, bottom-right, bottom-left as x, y pairs, in pixels with y up.</summary>
        public readonly float[] Vetices = new float[8];

        /// <summary>Texture coordinates of the same corners, with v up from the atlas' bottom.</summary>
        public readonly float[] UVs = new float[8];

        internal UnityBoneDisplay(DisplayData data, SubTextureData region, TextureAtlasData atlas)
        {
            m_Data = data;
            m_Region = region;
            float w = atlas.width > 0f ? atlas.width : 1f;
            float h = atlas.height > 0f ? atlas.height : 1f;
            float left = region.x / w, right = (region.x + region.width) / w;
            float top = 1f - region.y / h, bottom = 1f - (region.y + region.height) / h;
            float[] uvs = { left, top, right, top, right, bottom, left, bottom };
            Array.Copy(uvs, UVs, 8);
        }

        /// <summary>Places the image, centred on its own pose, under the bone's matrix.</summary>
        internal void Place(float[] bone)
        {
            var m = Transform2D.Concat(bone, m_Data.transform.ToMatrix());
            float hw = m_Region.width / 2f, hh = m_Region.height / 2f;
            float[] corners = { -hw, -hh, hw, -hh, hw, hh, -hw, hh };
            for (int i = 0; i < 8; i += 2)
            {
                Vetices[i] = m[0] * corners[i] + m[2] * corners[i + 1] + m[4];
                Vetices[i + 1] = -(m[1] * corners[i] + m[3] * corners[i + 1] + m[5]);
            }
        }
    }

    public class WorldClock
    {
        public static readonly WorldClock clock = new WorldClock();

        readonly List<Armature> m_Armatures = new List<Armature>();

        /// <summary>Adds an armature once; null is ignored.</summary>
        public void add(Armature armature)
        {
            if (armature != null && !m_Armatures.Contains(armature)) m_Armatures.Add(armature);
        }

        public void remove(Armature armature)
        {
            m_Armatures.Remove(armature);
        }

        public int listSize()
        {
            return m_Armatures.Count;
        }

        public void advanceTime(float passedTime)
        {
            foreach (var armature in m_Armatures.ToArray())
                armature.advanceTime(passedTime);
        }
    }
}
