// Stands in for the engine: animation, effects, renderers and UI keep their state and draw
// nothing, so that a host can show it.

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// No animation is drawn, so a trigger changes nothing that can be seen.
        /// </summary>
        public void SetTrigger(string name)
        {
        }
    }

    /// <summary>
    /// Plays for duration seconds, or until stopped when it loops.
    /// </summary>
    public class ParticleSystem : Component
    {
        public float duration = 1;
        public bool loop;

        float startTime = float.NegativeInfinity;
        bool playing;

        public bool isPlaying => playing && (loop || Time.time - startTime < duration);

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop() => playing = false;
    }

    public class TrailRenderer : Component
    {
        public void Clear()
        {
        }
    }

    public class Gradient
    {
    }

    public class LineRenderer : Component
    {
        public Gradient colorGradient;

        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }

        public void SetPositions(Vector3[] points) => System.Array.Copy(points, positions, positionCount);
        public Vector3 GetPosition(int index) => positions[index];
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 delta;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
