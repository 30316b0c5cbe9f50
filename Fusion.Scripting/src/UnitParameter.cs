/*
 * Wraps a native CcgUnitParameter for scripting on top of SeriesDependent and, unlike its
 * siblings, builds that native object in its own constructor. The resulting pointer is stored both
 * in fScriptObj and through SetScriptObj, and dependent disposables are tracked by script-object
 * address.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace Fusion.Scripting
{
	public class UnitParameter : SeriesDependent, ISubscribable, IDisposable
	{
		/// <summary>
		/// Passes 0L to the base constructor and then sets the script object itself. If any step
		/// throws, the outer finally disposes through the base class so a half-built wrapper does
		/// not keep its base state.
		/// </summary>
		public unsafe UnitParameter() : base(0L)
		{
			bool successful = false;
			try
			{
				// Requests an 80-byte block from Module1.utBaseAllocPtr, which Module1.eck then
				// works on in place.
				void* ptr = Module1.utBaseAllocPtr(80UL);
				CcgUnitParameter* constPtr;
				CcgUnitParameter* unitParameter;
				bool constructed = false;
				try
				{
					// A null block skips Module1.eck, so fScriptObj and SetScriptObj both receive
					// null without an exception being thrown here.
					if (ptr != null)
					{
						constPtr = Module1.eck((CcgUnitParameter*) ptr);
					}
					else
					{
						constPtr = null;
					}
					unitParameter = constPtr;
					constructed = true;
				}
				finally
				{
					// constructed stays false only if the branch above throws. In that case the
					// raw block is passed with Module1.cyp to Module1.___CxxCallUnwindDelDtor
					// before the exception propagates.
					if (constructed == false)
					{
						Module1.___CxxCallUnwindDelDtor(Module1.cyp, ptr);
					}
				}
				fScriptObj = unitParameter;
				// The pointer is stored twice, once typed in fScriptObj for GetScriptObj and once
				// as CssObject through SetScriptObj for the base class.
				SetScriptObj((CssObject*) unitParameter);
				successful = true;
			}
			finally
			{
				// successful is set only after SetScriptObj returns, so any earlier failure
				// reaches base.Dispose(true).
				if (successful == false)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseOnDispose()
		{
			Cleanup();
		}

		private void ReleaseOnFinalize()
		{
			Cleanup();
			GC.SuppressFinalize(this);
		}

		internal unsafe CcgUnitParameter* GetScriptObj()
		{
			return fScriptObj;
		}

		/// <summary>
		/// Registers dependency under scriptObj's address. A duplicate address keeps the first
		/// entry, and a null fDependencies stores nothing.
		/// </summary>
		public virtual unsafe void Subscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				System.IntPtr key = new System.IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key) == false)
				{
					fDependencies.Add(key, dependency);
				}
			}
			// Keeps this reachable until the call returns.
			GC.KeepAlive(this);
		}

		public virtual unsafe void Unsubscribe(IDisposable dependency, CssObject* scriptObj)
		{
			if (fDependencies != null)
			{
				System.IntPtr key = new System.IntPtr(scriptObj);
				if (fDependencies.ContainsKey(key))
				{
					fDependencies.Remove(key);
				}
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected unsafe override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseOnDispose();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			try
			{
				ReleaseOnFinalize();
			}
			finally
			{
				base.Dispose(false);
			}
		}

		private unsafe CcgUnitParameter* fScriptObj;

		private Dictionary<System.IntPtr, IDisposable> fDependencies;

		private ISubscribable fSubscriber;
	}
}
