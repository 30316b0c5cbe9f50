/*
 * Lazily creates a reference value on the first read of Value and caches it. The locking is chosen
 * by a LazyThreadSafetyMode, and ResetValue can clear the cached value so that the next read runs
 * the factory again. A null field means "not created", which is why T must be a class. The static
 * Auto class only adds type inference through Create.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;

namespace BriveMex.MainUI.Helpers
{
	// quick and simple implementation, it's not a full Microsoft.FSharp.Lazy replacement (https://github.com/fsharp/fsharp/blob/master/src/fsharp/FSharp.Core/lazy.fs)
	[ComVisible(false)]
	[HostProtection(Synchronization = true, SharedState = true)]
	public class Auto<T> where T : class
	{
		private object _syncRoot;
		private T _value;

		public Auto(Func<T> initializationFunction, LazyThreadSafetyMode safetyMode = LazyThreadSafetyMode.ExecutionAndPublication)
		{
			_syncRoot = new object();
			ThreadSafety = safetyMode;
			InitializationFunction = initializationFunction;
		}

		protected LazyThreadSafetyMode ThreadSafety { get; private set; }
		protected Func<T> InitializationFunction { get; private set; }
		public T Value
		{
			get
			{
				// If the factory returns null, the value stays unset, so the next read calls the
				// factory again.
				if (_value == null)
				{
					// In this mode the factory runs outside the lock, so racing threads may each
					// run it. The lock only lets the first finished result be stored, and the
					// others are dropped.
					if (ThreadSafety == LazyThreadSafetyMode.PublicationOnly)
					{
						// https://github.com/microsoft/referencesource/blob/master/mscorlib/system/threading/lazyinitializer.cs#L392
						var localValue = InitializationFunction();
						lock (_syncRoot)
						{
							if (_value == null)
							{
								_value = localValue;    // single write, so volatile not necessary, due to failing checks will be swallowed
							}
						}
					}
					else if (ThreadSafety == LazyThreadSafetyMode.ExecutionAndPublication)
					{
						// In this mode the check and the factory call both happen under the lock,
						// so concurrent first reads run the factory once.
						lock (_syncRoot)
						{
							if (_value == null)
							{
								_value = InitializationFunction();    // single write, so volatile not necessary, due to failing checks will be swallowed
							}
						}
					}
					else
					{
						// https://github.com/microsoft/referencesource/blob/master/mscorlib/system/threading/lazyinitializer.cs#L538
						_value = InitializationFunction();
					}
				}
				return _value;
			}
		}

		public bool IsValueCreated => _value != null;

		public void ResetValue()
		{
			// Clearing takes the same lock as initialization in both locking modes. Mode None does
			// no locking at all.
			if (ThreadSafety != LazyThreadSafetyMode.None)
			{
				lock (_syncRoot)
				{
					_value = null;
				}
			}
			else
			{
				_value = null;
			}
		}
	}

	public static class Auto
	{
		public static Auto<T> Create<T>(Func<T> initializationFunction, LazyThreadSafetyMode safetyMode = LazyThreadSafetyMode.ExecutionAndPublication) where T : class => new Auto<T>(initializationFunction, safetyMode);
	}
}
