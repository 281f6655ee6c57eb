// Stand-in for DOTween (DG.Tweening): a small working replacement of DOPath, whose tweens are stepped
// by a MonoBehaviour that it creates on first use.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum PathType
    {
        Linear
    }

    public enum PathMode
    {
        Full3D
    }

    public class Tweener
    {
        public TweenCallback onUpdate;
        public TweenCallback onComplete;

        internal Transform target;
        internal Vector3[] points;
        internal float duration;
        internal float elapsed;

        // Stops the tween where it is: the runner drops a tween without a target, with no more
        // callbacks.
        public void Kill()
        {
            target = null;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// pathType, pathMode and resolution are ignored and the move has no easing, unlike
        /// DOTween, whose default ease is OutQuad.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            List<Vector3> points = new List<Vector3> { target.position };
            points.AddRange(path);
            Tweener tweener = new Tweener { target = target, points = points.ToArray(), duration = duration };
            TweenRunner.Add(tweener);
            return tweener;
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner runner;
        private readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Add(Tweener tweener)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            runner.tweens.Add(tweener);
        }

        private void Update()
        {
            foreach (Tweener tweener in tweens.ToArray())
            {
                if (tweener.target == null)
                {
                    tweens.Remove(tweener);
                    continue;
                }
                tweener.elapsed += Time.deltaTime;
                bool done = tweener.elapsed >= tweener.duration;
                tweener.target.position = PointAt(tweener.points, done ? 1f : tweener.elapsed / tweener.duration);
                if (tweener.onUpdate != null)
                {
                    tweener.onUpdate();
                }
                if (done)
                {
                    tweens.Remove(tweener);
                    if (tweener.onComplete != null)
                    {
                        tweener.onComplete();
                    }
                }
            }
        }

        // The point that lies the given share of the path's length along it, for an even speed.
        private static Vector3 PointAt(Vector3[] points, float share)
        {
            float length = 0f;
            for (int i = 1; i < points.Length; i++)
            {
                length += Vector3.Distance(points[i - 1], points[i]);
            }
            float left = length * share;
            for (int i = 1; i < points.Length; i++)
            {
                float segment = Vector3.Distance(points[i - 1], points[i]);
                if (left <= segment && segment > 0f)
                {
                    return points[i - 1] + (points[i] - points[i - 1]) * (left / segment);
                }
                left -= segment;
            }
            return points[points.Length - 1];
        }
    }
}
