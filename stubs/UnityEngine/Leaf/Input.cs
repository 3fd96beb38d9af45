// Stand-in for Unity's Input, Touch: there is no touch screen or mouse; the player drives the UI through EventSystems.
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        public static int touchCount { get { return 0; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static Touch GetTouch(int index)
        {
            return new Touch();
        }
    }
}
