// Stand-in for the Wiggler screen-shake utility, written from the scripts' calls. The shake is
// applied as an offset on top of wherever the transform is at each update, so the caller's own
// moves are kept, and the offset is removed again when the shake ends.
using UnityEngine;

namespace Fie.Utility
{
    public class Wiggler
    {
        private const float TwoPi = 6.2831853f;

        private readonly Transform target;
        private float duration;
        private float elapsed;
        private int count;
        private Vector3 range;
        private Vector3 applied = Vector3.zero;
        private bool running;

        public Wiggler(Transform target)
        {
            this.target = target;
        }

        public void Initialize(float duration, int count, Vector3 range)
        {
            this.duration = duration;
            this.count = count;
            this.range = range;
            elapsed = 0f;
            running = true;
        }

        public void UpdateWiggler(float deltaTime)
        {
            if (!running || target == null)
            {
                return;
            }
            elapsed += deltaTime;
            Vector3 offset = Vector3.zero;
            if (elapsed < duration)
            {
                float t = elapsed / duration;
                float phase = TwoPi * (count * t + 0.25f);
                float fade = 1f - t;
                offset = new Vector3(
                    range.x * System.MathF.Sin(phase),
                    range.y * System.MathF.Sin(phase + TwoPi / 3f),
                    range.z * System.MathF.Sin(phase + TwoPi * 2f / 3f)) * fade;
            }
            else
            {
                running = false;
            }
            target.position = target.position - applied + offset;
            applied = offset;
        }
    }
}
