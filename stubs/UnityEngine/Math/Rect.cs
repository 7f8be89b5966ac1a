// Stand-in for the engine's UnityEngine.Rect (the engine is not rebuilt here): a 2D rectangle.
namespace UnityEngine
{
    public struct Rect
    {
        internal float x;
        internal float y;
        internal float width;
        internal float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
