/*
 * Holds a named resource with a floating-point count, plus a variant that also names a graphic.
 */
namespace Engine
{
    public class Resource
    {
        public string Name
        {
            get;
            set;
        }

        public double Count
        {
            get;
            set;
        }
    }

    public class GraphicAndResource : Resource
    {
        public string Graphic
        {
            get;
            set;
        }
    }
}
