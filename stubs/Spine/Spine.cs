// Stand-in for the Spine 3.6 runtime (Spine, Spine.Unity, Spine.Unity.Modules.AttachmentTools),
// written from the game's calls and the interfaces and enums of it that src/Spine holds: skeleton
// data (slots, skins with their attachments, animations with durations) read from a
// SkeletonDataAsset, skeletons with skins and slots, and an AnimationState whose track entries
// complete and end as their animation's duration passes in the frame loop. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    /// <summary>
    /// Skeleton data is built once from the asset's lists and then cached. A Skeleton makes one
    /// slot for each slot datum. AnimationState keeps one current entry per track, with queued
    /// entries linked through Next. Its Update advances each entry, fires start, complete and end
    /// on both the entry and the state, and swaps in the queued entry when its delay is reached.
    /// The renderer and animation components create the skeleton and state lazily, on Awake or on
    /// first property access, and their Update drives the state from Time.deltaTime. The sprite
    /// helpers turn a sprite into an atlas region and a region attachment.
    /// </summary>
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[0];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Math.Max(4, Count * 2));
            Items[Count++] = item;
        }

        public IEnumerator<T> GetEnumerator() => Items.Take(Count).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Event
    {
    }

    public class AtlasPage
    {
        public string name;
        public object rendererObject;
    }

    public class AtlasRegion
    {
        public AtlasPage page;
        public string name;
        public float u, v, u2, v2;
        public int width, height;
    }

    public abstract class Attachment
    {
        protected Attachment(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string name) : base(name) { }

        public float X { get; set; }
        public float Y { get; set; }
        public float Rotation { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public object RendererObject { get; set; }
        public float[] UVs { get; } = new float[8];
        public float[] Offset { get; } = new float[8];

        public void SetUVs(float u, float v, float u2, float v2, bool rotate)
        {
            if (rotate)
            {
                UVs[0] = u; UVs[1] = v2; UVs[2] = u; UVs[3] = v; UVs[4] = u2; UVs[5] = v; UVs[6] = u2; UVs[7] = v2;
            }
            else
            {
                UVs[0] = u; UVs[1] = v2; UVs[2] = u2; UVs[3] = v2; UVs[4] = u2; UVs[5] = v; UVs[6] = u; UVs[7] = v;
            }
        }

        /// <summary>The corners of the region around its position, turned by its rotation.</summary>
        public void UpdateOffset()
        {
            var cos = (float)Math.Cos(Rotation * Math.PI / 180);
            var sin = (float)Math.Sin(Rotation * Math.PI / 180);
            var corners = new[] { (-Width / 2, -Height / 2), (-Width / 2, Height / 2), (Width / 2, Height / 2), (Width / 2, -Height / 2) };
            for (var i = 0; i < 4; i++)
            {
                Offset[i * 2] = X + corners[i].Item1 * cos - corners[i].Item2 * sin;
                Offset[i * 2 + 1] = Y + corners[i].Item1 * sin + corners[i].Item2 * cos;
            }
        }
    }

    public class MeshAttachment : Attachment
    {
        public MeshAttachment(string name) : base(name) { }

        public object RendererObject { get; set; }
        public float RegionU { get; set; }
        public float RegionV { get; set; }
        public float RegionU2 { get; set; }
        public float RegionV2 { get; set; }
        public bool RegionRotate { get; set; }
        public float[] RegionUVs { get; set; } = new float[0];
        public float[] UVs { get; private set; } = new float[0];
        public MeshAttachment ParentMesh { get; private set; }

        public void UpdateUVs()
        {
            // RegionRotate is ignored here, whereas Spine's UpdateUVs turns the UVs when the
            // region is rotated.
            var source = RegionUVs.Length > 0 ? RegionUVs : new float[] { 0, 0, 0, 1, 1, 1, 1, 0 };
            UVs = new float[source.Length];
            for (var i = 0; i < source.Length; i += 2)
            {
                UVs[i] = RegionU + source[i] * (RegionU2 - RegionU);
                UVs[i + 1] = RegionV + source[i + 1] * (RegionV2 - RegionV);
            }
        }

        /// <summary>
        /// inheritDeform is ignored, and only the region UVs and renderer object are copied;
        /// Spine's clone copies the region and mesh fields as well.
        /// </summary>
        public MeshAttachment GetLinkedClone(bool inheritDeform = true) =>
            new MeshAttachment(Name) { ParentMesh = this, RegionUVs = RegionUVs, RendererObject = RendererObject };
    }

    public class BoundingBoxAttachment : Attachment { public BoundingBoxAttachment(string name) : base(name) { } }
    public class PathAttachment : Attachment { public PathAttachment(string name) : base(name) { } }
    public class PointAttachment : Attachment { public PointAttachment(string name) : base(name) { } }
    public class ClippingAttachment : Attachment { public ClippingAttachment(string name) : base(name) { } }

    public class Skin
    {
        private readonly Dictionary<(int, string), Attachment> _attachments = new Dictionary<(int, string), Attachment>();

        public Skin(string name) { Name = name; }

        public string Name { get; }

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            if (attachment == null) throw new ArgumentNullException(nameof(attachment), "attachment cannot be null.");
            _attachments[(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name) => _attachments.TryGetValue((slotIndex, name), out var a) ? a : null;

        internal IEnumerable<KeyValuePair<(int, string), Attachment>> Attachments => _attachments;
    }

    public class SlotData
    {
        public SlotData(int index, string name) { Index = index; Name = name; }
        public int Index { get; }
        public string Name { get; }
        public string AttachmentName { get; set; }
    }

    public class Slot
    {
        public Slot(SlotData data) { Data = data; }
        public SlotData Data { get; }
        public Attachment Attachment { get; set; }
    }

    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }
    }

    public class SkeletonData
    {
        public ExposedList<SlotData> Slots { get; } = new ExposedList<SlotData>();
        public ExposedList<Skin> Skins { get; } = new ExposedList<Skin>();
        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();
        public Skin DefaultSkin { get; set; }

        public int FindSlotIndex(string slotName) => Slots.FirstOrDefault(s => s.Name == slotName)?.Index ?? -1;
        public Skin FindSkin(string skinName) => Skins.FirstOrDefault(s => s.Name == skinName);
        public Animation FindAnimation(string animationName) => Animations.FirstOrDefault(a => a.Name == animationName);
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
            foreach (var slotData in data.Slots) Slots.Add(new Slot(slotData));
            // Spine leaves a new skeleton's Skin null and falls back to the default skin on
            // lookup; this stub makes the default skin current at once.
            Skin = data.DefaultSkin;
        }

        public SkeletonData Data { get; }
        public ExposedList<Slot> Slots { get; } = new ExposedList<Slot>();
        public Skin Skin { get; private set; }
        public bool flipX;
        public bool FlipX { get => flipX; set => flipX = value; }

        public int FindSlotIndex(string slotName) => Data.FindSlotIndex(slotName);

        public void SetSkin(string skinName) => SetSkin(Data.FindSkin(skinName) ?? throw new ArgumentException("Skin not found: " + skinName, nameof(skinName)));

        /// <summary>
        /// Only the reference changes here; Spine's SetSkin also moves the slots' attachments over
        /// to the new skin.
        /// </summary>
        public void SetSkin(Skin newSkin) => Skin = newSkin;

        /// <summary>Each slot shows its setup attachment from the current skin, else from the default skin.</summary>
        public void SetSlotsToSetupPose()
        {
            foreach (var slot in Slots)
            {
                var name = slot.Data.AttachmentName;
                slot.Attachment = name == null ? null : Skin?.GetAttachment(slot.Data.Index, name) ?? Data.DefaultSkin?.GetAttachment(slot.Data.Index, name);
            }
        }
    }

    public class TrackEntry
    {
        internal TrackEntry Next;
        internal bool CompletedOnce;
        internal bool Ended;

        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
        public bool IsComplete => TrackTime >= Animation.Duration;

        public event AnimationState.TrackEntryDelegate Start;
        public event AnimationState.TrackEntryDelegate End;
        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnStart() => Start?.Invoke(this);
        internal void OnEnd() => End?.Invoke(this);
        internal void OnComplete() => Complete?.Invoke(this);
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private static readonly Animation Empty = new Animation("<empty>", 0f);
        private readonly SkeletonData _data;
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data) { _data = data; }

        public float TimeScale { get; set; } = 1f;

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;

        /// <summary>An animation the data does not name runs for one second (blank placeholder data names none).</summary>
        private Animation Find(string name) => _data.FindAnimation(name) ?? new Animation(name, 1f);

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < _tracks.Count ? _tracks[trackIndex] : null;

        /// <summary>
        /// A name the data lacks gives a one-second animation through Find, where Spine's
        /// SetAnimation throws an ArgumentException.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) => SetAnimation(trackIndex, Find(animationName), loop);

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            while (_tracks.Count <= trackIndex) _tracks.Add(null);
            var current = _tracks[trackIndex];
            var entry = new TrackEntry { Animation = animation, Loop = loop, TrackIndex = trackIndex };
            _tracks[trackIndex] = entry;
            if (current != null)
            {
                for (var e = current; e != null; e = e.Next) if (e != current) EndEntry(e);
                EndEntry(current);
            }
            StartEntry(entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) => AddAnimation(trackIndex, Find(animationName), loop, delay);

        /// <summary>Queues after the last entry; a delay of zero or less counts from that entry's end.</summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            var last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animation, loop);
            while (last.Next != null) last = last.Next;
            // Only the last entry's duration is added, once, whether or not it loops; Spine also
            // subtracts the mix duration and, for a looping entry, counts the loops already
            // played.
            if (delay <= 0f) delay += last.Animation.Duration;
            var entry = new TrackEntry { Animation = animation, Loop = loop, TrackIndex = trackIndex, Delay = delay };
            last.Next = entry;
            return entry;
        }

        /// <summary>
        /// mixDuration is ignored in both empty-animation calls, so the empty entry replaces or
        /// follows with no mixing.
        /// </summary>
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration) => SetAnimation(trackIndex, Empty, false);

        public TrackEntry AddEmptyAnimation(int trackIndex, float mixDuration, float delay) => AddAnimation(trackIndex, Empty, false, delay);

        /// <summary>Advances every track: completion when an animation's duration passes (each loop), then the queued entry once its delay is reached.</summary>
        public void Update(float delta)
        {
            for (var i = 0; i < _tracks.Count; i++)
            {
                var entry = _tracks[i];
                if (entry == null) continue;
                var before = entry.TrackTime;
                entry.TrackTime += delta * TimeScale * entry.TimeScale;
                var duration = entry.Animation.Duration;
                if (duration > 0f && entry.Loop)
                {
                    var loops = (int)(entry.TrackTime / duration) - (int)(before / duration);
                    for (var k = 0; k < loops; k++) CompleteEntry(entry);
                }
                else if (!entry.CompletedOnce && entry.TrackTime >= duration)
                {
                    entry.CompletedOnce = true;
                    CompleteEntry(entry);
                }
                var next = entry.Next;
                if (next != null && entry.TrackTime >= next.Delay)
                {
                    next.TrackTime = entry.TrackTime - next.Delay;
                    _tracks[i] = next;
                    EndEntry(entry);
                    StartEntry(next);
                }
            }
        }

        private void StartEntry(TrackEntry entry)
        {
            entry.OnStart();
            Start?.Invoke(entry);
        }

        private void CompleteEntry(TrackEntry entry)
        {
            entry.OnComplete();
            Complete?.Invoke(entry);
        }

        private void EndEntry(TrackEntry entry)
        {
            if (entry.Ended) return;
            entry.Ended = true;
            entry.OnEnd();
            End?.Invoke(entry);
        }
    }
}

namespace Spine.Unity
{
    public class MeshGenerator
    {
    }

    /// <summary>Skeleton data as plain data: slots with their setup attachment, skins with their
    /// attachments, and animations with their durations (loaded from JSON by the Resources stand-in).</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        [Serializable]
        public class SlotEntry
        {
            public string name = "";
            public string attachment = "";
        }

        [Serializable]
        public class AttachmentEntry
        {
            public string slot = "";
            public string name = "";
            /// <summary>"region" or "mesh".</summary>
            public string type = "region";
        }

        [Serializable]
        public class SkinEntry
        {
            public string name = "";
            public List<AttachmentEntry> attachments = new List<AttachmentEntry>();
        }

        [Serializable]
        public class AnimationEntry
        {
            public string name = "";
            public float duration;
        }

        public List<SlotEntry> slots = new List<SlotEntry>();
        public List<SkinEntry> skins = new List<SkinEntry>();
        public List<AnimationEntry> animations = new List<AnimationEntry>();

        private SkeletonData _data;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (_data != null) return _data;
            var data = new SkeletonData();
            foreach (var slot in slots) data.Slots.Add(new SlotData(data.Slots.Count, slot.name) { AttachmentName = string.IsNullOrEmpty(slot.attachment) ? null : slot.attachment });
            foreach (var entry in skins)
            {
                var skin = new Skin(entry.name);
                foreach (var a in entry.attachments)
                {
                    var index = data.FindSlotIndex(a.slot);
                    if (index < 0) throw new ArgumentException($"Skin '{entry.name}' names a slot that the data has not: {a.slot}");
                    skin.AddAttachment(index, a.name, a.type == "mesh" ? (Attachment)new MeshAttachment(a.name) : new RegionAttachment(a.name));
                }
                data.Skins.Add(skin);
                if (skin.Name == "default") data.DefaultSkin = skin;
            }
            foreach (var animation in animations) data.Animations.Add(new Animation(animation.name, animation.duration));
            return _data = data;
        }
    }

    public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "";
        public Skeleton skeleton;

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            // A missing asset gives an empty skeleton here; Spine logs an error and leaves the
            // skeleton unset.
            var data = (skeletonDataAsset != null ? skeletonDataAsset : ScriptableObject.CreateInstance<SkeletonDataAsset>()).GetSkeletonData(false);
            skeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(initialSkinName) && data.FindSkin(initialSkinName) != null) skeleton.SetSkin(initialSkinName);
        }

        public virtual void Awake() => Initialize(false);
    }

    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation, IAnimationStateComponent
    {
        public AnimationState state;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public event UpdateBonesDelegate UpdateLocal;
        public event UpdateBonesDelegate UpdateWorld;
        public event UpdateBonesDelegate UpdateComplete;

        public override void Initialize(bool overwrite)
        {
            if (skeleton != null && state != null && !overwrite) return;
            base.Initialize(overwrite);
            state = new AnimationState(skeleton.Data);
        }

        public virtual void Update()
        {
            Initialize(false);
            state.Update(Time.deltaTime);
        }

        /// <summary>
        /// Spine raises these three events in Update, after applying the state to the skeleton;
        /// this stub never applies the state and raises them here, one after another.
        /// </summary>
        public void LateUpdate()
        {
            UpdateLocal?.Invoke(this);
            UpdateWorld?.Invoke(this);
            UpdateComplete?.Invoke(this);
        }
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AtlasUtilities
    {
        /// <summary>A region covering the sprite's rect in its texture.</summary>
        public static AtlasRegion ToAtlasRegion(this Sprite s, Material material)
        {
            var texture = s.texture;
            var r = s.rect;
            return new AtlasRegion
            {
                name = s.name, page = new AtlasPage { name = material.name, rendererObject = material },
                u = r.xMin / texture.width, v = r.yMax / texture.height, u2 = r.xMax / texture.width, v2 = r.yMin / texture.height,
                width = (int)r.width, height = (int)r.height
            };
        }
    }

    public static class AttachmentRegionExtensions
    {
        /// <summary>A region attachment the sprite's size (in units), centred on its pivot.</summary>
        public static RegionAttachment ToRegionAttachment(this Sprite sprite, Material material, float rotation = 0f)
        {
            var attachment = new RegionAttachment(sprite.name)
            {
                RendererObject = sprite.ToAtlasRegion(material), Width = sprite.rect.width / sprite.pixelsPerUnit, Height = sprite.rect.height / sprite.pixelsPerUnit, Rotation = rotation
            };
            attachment.UpdateOffset();
            return attachment;
        }
    }
}
