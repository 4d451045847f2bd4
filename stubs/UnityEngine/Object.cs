// Stand-in for Unity (UnityEngine.Object): the base of every engine object. A destroyed object
// compares equal to null, as in Unity; Destroy takes effect at the end of the frame; the Find and
// Instantiate statics work over the stand-in's live objects (StandIns.Loop).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
#pragma warning disable 660, 661
    public class Object
    {
        internal string m_name = "";

        /// <summary>Set when the object has really been destroyed (end of frame, or scene load).</summary>
        internal bool destroyed;

        public string name { get { return Name; } }

        internal virtual string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.destroyed;
            bool yNull = (object)y == null || y.destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static void Destroy(Object obj)
        {
            StandIns.Loop.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            StandIns.Loop.Keep(target);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = StandIns.Loop.FindLive(type, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return StandIns.Loop.FindLive(type, false).ToArray();
        }

        public static Object Instantiate(Object original)
        {
            return StandIns.Copier.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return StandIns.Copier.Instantiate(original, true, position, rotation);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }
    }
#pragma warning restore 660, 661
}
