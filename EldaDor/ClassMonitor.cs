/*
 * Records objects of one type as weak references, so the number ever added can be compared with
 * how many of them are still alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldaDor
{
    public class ClassMonitor
    {
        private readonly List<WeakReference> _classReferences = new List<WeakReference>();
        public ClassMonitor(Type type)
        {
            ClassType = type;
        }
        public void Add(WeakReference weakReference)
        {
            _classReferences.Add(weakReference);
            CreateCount++;
        }
        public Type ClassType { get; }
        public int CreateCount { get; private set; }
        /// <summary>
        /// Rescans every stored reference on each read, while CreateCount only ever grows.
        /// </summary>
        public int AliveCount =>
            _classReferences.Count(item => item.IsAlive);
    }
}
