// Stand-in for DOTween (DG.Tweening, with its UI and sprite modules and DOTween Pro's
// DOTweenAnimation), written from the game's calls: tweens interpolate their targets over the
// frame loop's time with their ease, delay and loops; sequences place tweens, callbacks and
// intervals on one timeline; completion, update and kill callbacks fire as they happen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InExpo, OutExpo, InOutExpo
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public interface IDOTweenInit
    {
    }

    public abstract class Tween
    {
        internal float Duration;
        internal float Delay;
        internal int Loops = 1;
        internal Ease EaseType = Ease.OutQuad;
        internal AnimationCurve EaseCurve;
        internal bool AutoKill = true;
        internal bool Playing = true;
        internal bool Killed;
        internal bool Completed;
        internal bool Started;
        internal bool InSequence;
        /// <summary>Time since the tween began, its delay included.</summary>
        internal float Position;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal TweenCallback onKill;

        internal float FullDuration => Loops < 0 ? float.PositiveInfinity : Delay + Duration * Loops;

        /// <summary>Moves the tween to a time on its own timeline and applies it.</summary>
        internal void Goto(float position)
        {
            var previous = Position;
            Position = Math.Min(position, FullDuration);
            if (Position < Delay) return;
            if (!Started)
            {
                Started = true;
                Begin();
            }
            var local = Position - Delay;
            float cycle;
            if (Duration <= 0f) cycle = 1f;
            else if (Position >= FullDuration) cycle = 1f;
            else cycle = (local % Duration) / Duration;
            if (Duration > 0f && Position < FullDuration && local > 0f && local % Duration == 0f) cycle = 1f;
            Apply(EaseValue(cycle), previous - Delay, local);
            onUpdate?.Invoke();
            if (Position >= FullDuration && !Completed)
            {
                Completed = true;
                onComplete?.Invoke();
            }
        }

        internal virtual void Begin() { }

        internal abstract void Apply(float easedTime, float fromLocal, float toLocal);

        private float EaseValue(float t)
        {
            if (EaseCurve != null) return EaseCurve.Evaluate(t);
            switch (EaseType)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (float)Math.Pow(1f - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t;
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
                default: return 1f - (1f - t) * (1f - t);
            }
        }

        internal void DoKill()
        {
            if (Killed) return;
            Killed = true;
            Playing = false;
            onKill?.Invoke();
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _endValue;
        private readonly Func<T, T, float, T> _lerp;
        private T _startValue;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _lerp = lerp;
            Duration = duration;
        }

        internal override void Begin() => _startValue = _getter();

        internal override void Apply(float easedTime, float fromLocal, float toLocal) => _setter(_lerp(_startValue, _endValue, easedTime));
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _tweens = new List<(float, Tween)>();
        private readonly List<(float at, TweenCallback callback)> _callbacks = new List<(float, TweenCallback)>();
        private float _lastStart;

        internal Sequence()
        {
            EaseType = Ease.Linear;
        }

        internal void Add(float at, Tween tween)
        {
            DOTween.Detach(tween);
            tween.InSequence = true;
            _tweens.Add((at, tween));
            _lastStart = at;
            Duration = Math.Max(Duration, at + tween.FullDuration);
        }

        internal void AddCallback(float at, TweenCallback callback)
        {
            _callbacks.Add((at, callback));
            Duration = Math.Max(Duration, at);
        }

        internal float End => Duration;
        internal float LastStart => _lastStart;
        internal void Extend(float interval) => Duration += Math.Max(0f, interval);

        internal override void Apply(float easedTime, float fromLocal, float toLocal)
        {
            var time = easedTime * Duration;
            var previous = Math.Max(0f, fromLocal % (Duration > 0 ? Duration : 1f));
            if (toLocal >= Duration && Duration > 0f) time = Duration;
            foreach (var (at, tween) in _tweens.ToList())
            {
                if (!tween.Killed && time >= at) tween.Goto(time - at);
            }
            foreach (var (at, callback) in _callbacks.ToList())
            {
                if (at <= time && (at > previous || (at == 0f && fromLocal <= 0f))) callback();
            }
        }
    }

    /// <summary>Runs the tweens each frame, from a hidden object as DOTween does.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTween.Update(Time.deltaTime);
    }

    public class DOTween
    {
        private static readonly List<Tween> Active = new List<Tween>();
        private static DOTweenComponent _component;

        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            // All three settings are ignored and null is returned, unlike DOTween, whose Init
            // returns its component so that SetCapacity can be chained; chaining it here throws.
            EnsureComponent();
            return null;
        }

        private static void EnsureComponent()
        {
            if (_component != null) return;
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _component = go.AddComponent<DOTweenComponent>();
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            EnsureComponent();
            Active.Add(tween);
            return tween;
        }

        internal static void Detach(Tween tween) => Active.Remove(tween);

        internal static void Update(float delta)
        {
            foreach (var tween in Active.ToList())
            {
                if (tween.Killed)
                {
                    Active.Remove(tween);
                    continue;
                }
                if (!tween.Playing || tween.Completed) continue;
                tween.Goto(tween.Position + delta);
                if (tween.Completed && tween.AutoKill)
                {
                    tween.DoKill();
                    Active.Remove(tween);
                }
            }
        }

        public static Sequence Sequence() => Register(new Sequence());

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Register(new ValueTweener<float>(getter, setter, endValue, duration, Mathf.LerpUnclamped));

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Register(new ValueTweener<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Register(new ValueTweener<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped));

        /// <summary>
        /// This Color overload of To is internal here, while DOTween's is public.
        /// </summary>
        internal static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Register(new ValueTweener<Color>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            Register(new ValueTweener<Color>(getter, setter, default, duration, (a, b, t) => new Color(a.r, a.g, a.b, Mathf.LerpUnclamped(a.a, endValue, t))));

    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease == Ease.Unset ? Ease.OutQuad : ease;
            t.EaseCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
        {
            t.EaseCurve = curve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // Every loop restarts from the start value, and this stub takes no LoopType. In
            // DOTween, loops can also run back and forth (Yoyo) or build on the previous end value
            // (Incremental).
            t.Loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.AutoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        // A tween added to no sequence (null) is refused and left to run on its own, as DOTween does.
        public static Sequence Append(this Sequence s, Tween t)
        {
            s?.Add(s.End, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s?.Add(s.LastStart, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s?.Add(atPosition, t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AddCallback(s.End, callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.Extend(interval);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (!t.Killed) t.Playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.Playing = false;
            return t;
        }

        /// <summary>Jumps to the end: end values applied, completion called, and killed if it auto-kills.</summary>
        public static void Complete(this Tween t)
        {
            if (t.Killed || t.Completed) return;
            t.Goto(t.Loops < 0 ? t.Delay + t.Duration : t.FullDuration);
            t.Completed = true;
            if (t.AutoKill)
            {
                t.DoKill();
                DOTween.Detach(t);
            }
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.Killed) return;
            if (complete) t.Complete();
            t.DoKill();
            DOTween.Detach(t);
        }

        /// <summary>Back to the start, paused.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            // includeDelay is ignored here, and the position always returns to before the delay.
            // DOTween leaves the delay skipped when includeDelay is false.
            t.Position = 0f;
            t.Completed = false;
            t.Playing = false;
            if (t.Started) t.Apply(0f, 0f, 0f);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored in this stub, here and in the UI shortcuts below. DOTween rounds the
        /// tweened values to whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.position, x => target.position = x, endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration);

        /// <summary>
        /// The RotateMode is ignored, and the Euler angles are interpolated component by component.
        /// DOTween's default Fast mode takes the shortest rotation instead.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.To(() => target.eulerAngles, x => target.eulerAngles = x, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOColor(this Material target, Color endValue, float duration) =>
            DOTween.To(() => target.color, x => target.color = x, endValue, duration);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.To(() => target.color, x => target.color = x, endValue, duration);
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            DOTween.To(() => target.color, x => target.color = x, endValue, duration);
    }

    /// <summary>DOTween Pro's inspector-set animation. Its tween is set up in the editor, which is
    /// not here; playing it records that it was played.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public int PlayCount { get; private set; }

        public void DOPlay() => PlayCount++;
        public void DORestart(bool fromHere = false) => PlayCount++;

        public void DORestartById(string id)
        {
            if (this.id == id) PlayCount++;
        }
    }
}
