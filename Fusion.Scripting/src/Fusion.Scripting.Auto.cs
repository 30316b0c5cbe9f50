/*
 * Wraps native scripting objects in managed classes that each hold a raw pointer to their native
 * counterpart, a map of dependents keyed by native object address, and a subscriber reference.
 * Every wrapper disposes the same way: it runs Cleanup, then hands off to its base class inside a
 * finally block, so base disposal still happens if Cleanup throws. Subscribe and Unsubscribe keep
 * the dependency map, one entry per native address. PriceTables walks a PriceTableList by index
 * through Module1 native calls. UnitList adapts a LegacyArray to a List-based overload by copying
 * the values out and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
namespace Fusion.Scripting
{
    /// <summary>
    /// DLTColourList
    /// </summary>
    public unsafe partial class DLTColourList : Base, ISubscribable, IDisposable
    {
		/// <summary>
		/// Raw native pointer; GetScriptObj hands it out unchanged, so a caller must keep this
		/// wrapper reachable for as long as it uses the pointer.
		/// </summary>
		private CcgSSDLTColourList* fScriptObj;
		/// <summary>
		/// Dependents keyed by the address of their native object; while this field is null, both
		/// Subscribe and Unsubscribe do nothing to the map.
		/// </summary>
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		/// <summary>
		/// Cleanup runs before the base class disposes; because base.Dispose sits in a finally, an
		/// exception from Cleanup still lets base disposal run, and the exception then propagates
		/// to the caller.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSDLTColourList* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		/// <summary>
		/// Only the first dependency registered for a given native address is kept: subscribing A
		/// and then B with the same pointer leaves A stored and silently drops B.
		/// </summary>
		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			// Keeps this wrapper reachable until the method returns, so the garbage collector
			// cannot finalize it while the call is still running.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removal matches on the native address alone; the dependency argument is never compared,
		/// so any dependency passed with a registered pointer removes that pointer's entry.
		/// </summary>
		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// Parameter
    /// </summary>
    public unsafe partial class Parameter : SeriesDependent, ISubscribable, IDisposable
    {
		/// <summary>
		/// Holds a CcgSSParam pointer; the base class here is SeriesDependent, so base.Dispose
		/// continues disposal in that class rather than in Base.
		/// </summary>
		private CcgSSParam* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		/// <summary>
		/// Same ordering as the other wrappers: Cleanup first, then SeriesDependent's Dispose in a
		/// finally with the same disposing flag.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSParam* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		/// <summary>
		/// Subscribing twice with one pointer is harmless; the ContainsKey check keeps Add from
		/// throwing on a duplicate key.
		/// </summary>
		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable

		/// <summary>
		/// Each member has an explicit value, so reordering these lines changes no number; casts
		/// between int and EOperator depend on these values, with Equals being 0 and therefore the
		/// default.
		/// </summary>
		public enum EOperator
		{
			Divide = 4,
			Equals = 0,
			Minus = 2,
			Multiply = 3,
			MultiplyCos = 6,
			MultiplySin = 5,
			MultiplyTan = 7,
			Plus = 1
		}

		/// <summary>
		/// Numbering starts at 1, so default(EParamCalculation), which is 0, matches no named
		/// member.
		/// </summary>
		public enum EParamCalculation
		{
			First = 1,
			Second = 2,
			Third = 3
		}
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// LLSidePanel
    /// </summary>
    public unsafe partial class LLSidePanel : LinkList, ISubscribable, IDisposable
    {
		/// <summary>
		/// Native pointer for a side-panel link list; the base class is LinkList, which receives
		/// the disposal hand-off.
		/// </summary>
		private CcgSSLLSidePanel* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSLLSidePanel* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		/// <summary>
		/// An unregistered key can be removed without error, since Unsubscribe checks ContainsKey
		/// before calling Remove.
		/// </summary>
		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// LLBlockItemDef
    /// </summary>
    public unsafe partial class LLBlockItemDef : LinkList, ISubscribable, IDisposable
    {
		/// <summary>
		/// The pointer type here is CcgSSLLBlockCategory, and GetScriptObj returns that same type,
		/// so callers receive a CcgSSLLBlockCategory pointer.
		/// </summary>
		private CcgSSLLBlockCategory* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSLLBlockCategory* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// UnitNameTable
    /// </summary>
    public unsafe partial class UnitNameTable : Table, ISubscribable, IDisposable
    {
		/// <summary>
		/// Typed as the general CssObject pointer, the same type Subscribe and Unsubscribe take as
		/// their key source.
		/// </summary>
		private CssObject* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		/// <summary>
		/// UnitNameTable is itself a base class for OptimiseTable and BandingTable, so this method
		/// also runs as the second stage of their disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CssObject* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// OptimiseTable
    /// </summary>
    public unsafe partial class OptimiseTable : UnitNameTable, ISubscribable, IDisposable
    {
		/// <summary>
		/// These private fields are separate from UnitNameTable's fields of the same names, because
		/// private fields are not shared with derived classes; this class's Subscribe fills only
		/// its own map.
		/// </summary>
		private CcgSSTable* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					// This hands off to UnitNameTable's Dispose, which calls Cleanup again and
					// then passes disposal on to Table, so one Dispose call runs Cleanup at both
					// levels.
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSTable* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		/// <summary>
		/// Registers only in this class's own fDependencies; UnitNameTable's separate map is not
		/// touched by this override.
		/// </summary>
		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// BandingTable
    /// </summary>
    public unsafe partial class BandingTable : UnitNameTable, ISubscribable, IDisposable
    {
		/// <summary>
		/// As with OptimiseTable, these fields are independent of the UnitNameTable fields with the
		/// same names.
		/// </summary>
		private CcgSSTable* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					// Passes disposal on to UnitNameTable, whose own Dispose then calls Cleanup
					// and continues to Table.
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSTable* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// FrontSizeTable
    /// </summary>
    public unsafe partial class FrontSizeTable : Table, ISubscribable, IDisposable
    {
		/// <summary>
		/// Unlike OptimiseTable and BandingTable, this class derives from Table directly, so its
		/// disposal chain skips UnitNameTable.
		/// </summary>
		private CcgSSTable* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSTable* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		/// <summary>
		/// Keys are built from the pointer's address with new IntPtr, so two distinct native
		/// objects never share an entry, while one object subscribed twice does.
		/// </summary>
		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// Surface
    /// </summary>
    public unsafe partial class Surface : Base, ISubscribable, IDisposable
    {
		/// <summary>
		/// Native surface pointer, returned unchanged by GetScriptObj.
		/// </summary>
		private CcgSSSurface* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSSurface* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable

		/// <summary>
		/// None is 0 and is therefore the default; All is 1, and the specific kinds of surface
		/// follow from 2 up to 6.
		/// </summary>
		public enum ESpecialSurfaceType
		{
			All = 1,
			CeilingFiller = 6,
			Cornice = 2,
			None = 0,
			Pelmet = 3,
			Plinth = 4,
			Worktop = 5
		}
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// PointsList
    /// </summary>
    public unsafe partial class PointsList : Base, ISubscribable, IDisposable
    {
		/// <summary>
		/// Native points-list pointer; GetScriptObj returns it without any KeepAlive, unlike the
		/// methods that use it through this wrapper.
		/// </summary>
		private CcgSSPointsList* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSPointsList* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable

		/// <summary>
		/// NotSet is 0, so a newly declared EEdgeType field reads as NotSet until it is assigned.
		/// </summary>
		public enum EEdgeType
		{
			Back = 3,
			Front = 1,
			NotSet = 0,
			Side = 2
		}
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// UnitList
    /// </summary>
    public unsafe partial class UnitList : Base, ISubscribable, IDisposable
    {
		/// <summary>
		/// Native pointer for the list of units that the List-based GetNthUnitApplicableWorktops
		/// overload works on.
		/// </summary>
		private CcgSSListOfUnits* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSListOfUnits* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable

		#region Methods

		/// <summary>
		/// Adapts a LegacyArray to the List-based overload: the ids are copied into a List, the
		/// overload is called, and then the array's contents are replaced by whatever the list
		/// holds afterwards.
		/// </summary>
		public void GetNthUnitApplicableWorktops(int nth, ref LegacyArray<int> ids)
		{
			List<int> list = null;
			list = new List<int>();
			// Copies in enumeration order, so for ids [4, 7] the list starts as [4, 7].
			foreach (int id in ids)
			{
				list.Add(id);
			}
			// Passed by ref, so the overload may change the list's contents or replace the list
			// outright, and the copy-back reads whichever list is held afterwards.
			GetNthUnitApplicableWorktops(nth, ref list);
			// Emptying first ensures the result replaces the input rather than being appended to
			// it: if the overload leaves [7, 9], the array ends up as exactly [7, 9].
			ids.EmptyArray();
			foreach (int item in list)
			{
				ids.AddItem(item);
			}
			GC.KeepAlive(this);
		}

		#endregion // Methods

    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// PriceTable enumeration support
    /// </summary>
    public class PriceTables : IEnumerable<PriceTable>
    {
        /// <summary>
        /// The PriceTableList this view reads from; each enumerator is handed this same container.
        /// </summary>
        public PriceTableList fContainer;

        internal PriceTables(PriceTableList container)
        {
            this.fContainer = container;
        }

        /// <summary>
        /// The non-generic path goes through the virtual GetEnumeratorAsObject, which calls
        /// GetEnumerator in turn, so overriding either method changes both enumeration paths.
        /// </summary>
        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorAsObject();
        }

        /// <summary>
        /// Every call returns a fresh enumerator with its own position and its own count.
        /// </summary>
        public virtual IEnumerator<PriceTable> GetEnumerator()
        {
            return new PriceTablesEnumerator(fContainer);
        }

        public virtual IEnumerator GetEnumeratorAsObject()
        {
            return GetEnumerator();
        }

        public class PriceTablesEnumerator : IEnumerator<PriceTable>
        {
            /// <summary>
            /// Reads the table count once, at construction; tables added or removed in the native
            /// list afterwards are not seen by this enumerator.
            /// </summary>
            unsafe public PriceTablesEnumerator(PriceTableList container)
            {
                this.fContainer = container;
                this.fPos = -1;
                this.fItems = Module1.CCGPriceTableListGetCount(fContainer.GetScriptObj());
                // The container is held in a field, so keeping this enumerator reachable also
                // keeps the container alive across the native count call.
                GC.KeepAlive(this);
            }

            private PriceTableList fContainer;
            /// <summary>
            /// Starts at -1, before the first item, so Current has no valid index until MoveNext
            /// has returned true.
            /// </summary>
            private int fPos;
            /// <summary>
            /// Count snapshot taken from the native list, held as ulong to match the native return
            /// type.
            /// </summary>
            private ulong fItems;

            unsafe object IEnumerator.Current
            {
                get 
                {
                    // Every read of Current builds a new PriceTable wrapper for the native table
                    // at fPos, so reading Current twice gives two distinct wrapper objects.
                    PriceTable result = new PriceTable(fContainer, Module1.CCGPriceTableListGetPriceTableAt(fContainer.GetScriptObj(), (ulong)fPos));
                    GC.KeepAlive(this);
                    return result;
                }
            }

            unsafe public virtual PriceTable Current
            {
                get 
				{
                    PriceTable result = new PriceTable(fContainer, Module1.CCGPriceTableListGetPriceTableAt(fContainer.GetScriptObj(), (ulong)fPos));
                    GC.KeepAlive(this);
                    return result;
                }
            }

            /// <summary>
            /// With 3 tables, successive calls move fPos to 0, 1 and 2 and return true each time,
            /// then move it to 3 and return false; further calls keep incrementing and keep
            /// returning false.
            /// </summary>
            public virtual bool MoveNext()
            {
                fPos = fPos + 1;
                // The cast to long is needed because C# does not compare an int directly with a
                // ulong.
                return fPos < (long)fItems;
            }

            /// <summary>
            /// Moves back before the first item but keeps the original count, so a restart still
            /// uses the size recorded at construction.
            /// </summary>
            public virtual void Reset()
            {
                fPos = -1;
            }

            protected virtual void Dispose(bool disposing)
            {
                if ((disposing))
                {
                    this.ReleaseResources();
                }
            }

            private void ReleaseResources()
            {
            }

            /// <summary>
            /// Suppresses finalization after disposing, the standard pairing with Dispose(bool).
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
                GC.KeepAlive(this);
            }
        }
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// PriceTableList
    /// </summary>
    public unsafe partial class PriceTableList : Base, ISubscribable, IDisposable
    {
		private CcgSSPriceTableList* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;
		/// <summary>
		/// Enumeration view returned by the PriceTables property; the property hands back this
		/// stored instance and does not create a new one.
		/// </summary>
		private PriceTables fPriceTables;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSPriceTableList* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable

		#region Properties

		/// <summary>
		/// Returns the same PriceTables object on every call; each foreach over it still gets its
		/// own fresh enumerator.
		/// </summary>
		public PriceTables PriceTables
		{
			get
			{
				return fPriceTables;
			}
		}

		#endregion // Properties
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// LinkedColour
    /// </summary>
    public unsafe partial class LinkedColour : Base, ISubscribable, IDisposable
    {
		/// <summary>
		/// Native colour pointer wrapped by this linked-colour object.
		/// </summary>
		private CcgColourType* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgColourType* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		/// <summary>
		/// Does nothing when fDependencies is null, but still keeps this wrapper alive until it
		/// returns.
		/// </summary>
		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable

		/// <summary>
		/// None is 0 and is the default; Linked and Material are 1 and 2.
		/// </summary>
		public enum EAlternateType
		{
			Linked = 1,
			Material = 2,
			None = 0
		}
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// UnitDLTType
    /// </summary>
    public unsafe partial class UnitDLTType : Base, ISubscribable, IDisposable
    {
		/// <summary>
		/// Native pointer for the unit DLT type information; disposal follows the same
		/// Cleanup-then-Base order as the other wrappers.
		/// </summary>
		private CcgUnitDLTTypeInfo* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgUnitDLTTypeInfo* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		/// <summary>
		/// The first registration for an address is kept; any later dependency passed with the same
		/// address is dropped.
		/// </summary>
		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// UnitDLTEntry
    /// </summary>
    public unsafe partial class UnitDLTEntry : Base, ISubscribable, IDisposable
    {
		/// <summary>
		/// Native pointer for one unit DLT entry, returned unchanged by GetScriptObj.
		/// </summary>
		private CcgSSUnitDLTEntryInfo* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgSSUnitDLTEntryInfo* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes by address only; an entry stays in the map until Unsubscribe is called with its
		/// pointer.
		/// </summary>
		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable
    }
}
namespace Fusion.Scripting
{
    /// <summary>
    /// Shader
    /// </summary>
    public unsafe partial class Shader : Base, ISubscribable, IDisposable
    {
		/// <summary>
		/// Native shader pointer held by this wrapper for its whole lifetime.
		/// </summary>
		private CcgShader* fScriptObj;
		private Dictionary<IntPtr, IDisposable> fDependencies;
		private ISubscribable fSubscriber;

		/// <summary>
		/// Because base.Dispose is in a finally, Base's disposal runs even when Cleanup throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				try
				{
					Cleanup();
					GC.SuppressFinalize(this);
				}
				finally
				{
					base.Dispose(disposing: false);
				}
			}
		}
		#region internal members

		internal CcgShader* GetScriptObj()
		{
			return fScriptObj;
		}

		#endregion // internal members

		#region ISubscribable

		public virtual void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (!fDependencies.ContainsKey(key))
				{
					fDependencies.Add(key, dependency);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Unsubscribing an address that is not in the map leaves the map unchanged and raises no
		/// error.
		/// </summary>
		public virtual void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				IntPtr key = new IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		#endregion // ISubscribable
    }
}
