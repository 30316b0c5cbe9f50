/*
 * A freezable collection of BooleanFilter items, so it can hold filters as a collection. The
 * constructors pass their items straight to FreezableCollection, and CreateInstanceCore supplies
 * the empty instance used for cloning.
 */
using Common.Utils;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Markup;
namespace Common.UI
{
    public class BooleanFilterCollection : System.Windows.FreezableCollection<BooleanFilter>
    {
        public BooleanFilterCollection() { }

        public BooleanFilterCollection(IEnumerable<BooleanFilter> enumerable) : base(enumerable) { }

        public BooleanFilterCollection(List<BooleanFilter> list) : base(list) { }

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new BooleanFilterCollection();
        }
    }
}
