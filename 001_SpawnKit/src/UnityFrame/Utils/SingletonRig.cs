/*
 * Lazily creates one shared instance per type argument. SingletonRig uses the parameterless
 * constructor, and SingletonXRig uses a caller-supplied factory. A lock guards creation so that
 * only one instance is made.
 */
using System;

namespace UnityFrame.Utils
{
    public sealed class SingletonRig<T> where T : class, new()
    {
        private static T s_instance = null;
        private static readonly object s_lockRoot = new object();

        public static T Instance
        {
            get
            {
                lock (s_lockRoot)
                {
                    if (null == s_instance)
                    {
                        s_instance = new T();
                    }
                }

                return s_instance;
            }
        }
    }

    public sealed class SingletonXRig<T> where T : class
    {
        private static T s_instance = null;
        private static readonly object s_lockRoot = new object();

        /// <summary>
        /// Only the first call whose factory returns non-null creates the instance; later factories
        /// are ignored. A null result makes the next call run its factory again.
        /// </summary>
        public static T Instance(Func<T> f)
        {
            lock (s_lockRoot)
            {
                if (null == s_instance)
                {
                    s_instance = f();
                }
            }

            return s_instance;
        }
    }
}
