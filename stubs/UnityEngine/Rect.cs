// Stand-in for UnityEngine.Rect (x, y, width, height with settable edges).
namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin
        {
            get { return x; }
            set { float max = xMax; x = value; width = max - value; }
        }

        public float xMax
        {
            get { return x + width; }
            set { width = value - x; }
        }

        public float yMin
        {
            get { return y; }
            set { float max = yMax; y = value; height = max - value; }
        }

        public float yMax
        {
            get { return y + height; }
            set { height = value - y; }
        }
    }
}
