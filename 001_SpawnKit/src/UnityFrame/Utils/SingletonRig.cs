using System;

namespace UnityFrame.Utils
{
    public sealed class SingletonRig<T> where T : class, new()
    {
        private static T s_instnce = null;
        private static readonly object s_lockRoot = new object();

        public static T Instance
        {
            get
            {
                lock (s_lockRoot)
                {
                    if (null == s_instnce)
                    {
                        var tmp = new T();
                        s_instnce = tmp;
                    }
                }

                return s_instnce;
            }
        }
    }

    public sealed class SingletonXRig<T> where T : class
    {
        private static T s_instnce = null;
        private static readonly object s_lockRoot = new object();

        public static T Instance(Func<T> f)
        {
            lock (s_lockRoot)
            {
                if (null == s_instnce)
                {
                    var tmp = f();
                    s_instnce = tmp;
                }
            }

            return s_instnce;
        }
    }
}
