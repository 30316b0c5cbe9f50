/*
 * Keeps a set of objects without keeping them alive. Membership lives in a ConditionalWeakTable
 * keyed by object identity, and a parallel list of weak references lets callers enumerate the
 * members still alive. Add and Remove update both structures, and Clean drops list entries whose
 * targets were collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Common.UI.MVVM
{
    public class ConditionalHashSet<TValue>
    {
        private readonly ConditionalWeakTable<object, object> _table = new ConditionalWeakTable<object, object>();
        private readonly List<WeakReference> _values = new List<WeakReference>();

        public bool Contains(TValue value)
        {
            object dummy;
            return _table.TryGetValue(value, out dummy);
        }

        public void Add(TValue value)
        {
            // ConditionalWeakTable.Add throws on a key already present, so callers must check
            // Contains first.
            _table.Add(value, null);
            _values.Add(new WeakReference(value));
        }

        public void Remove(TValue value)
        {
            _table.Remove(value);
            var vref = _values.Find(wr => wr.Target == (object)value);
            if (vref != null)
                _values.Remove(vref);
        }

        public void Clean()
        {
            _values.RemoveAll(o => !o.IsAlive);
        }

        public IEnumerable<object> GetAllValues()
        {
            return _values.Where(o => o.IsAlive).Select(o => o.Target).ToList();
        }
    }
}
