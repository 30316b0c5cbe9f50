using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace BriveMex.Tests.Licensing
{
    /// <summary>
    /// Stands in for a service interface (the message box, the log writer): records each call and
    /// answers with the return type's default.
    /// </summary>
    public class CallRecorder<T> : DispatchProxy where T : class
    {
        public ConcurrentQueue<(string Method, object[] Args)> Calls { get; } = new ConcurrentQueue<(string, object[])>();

        public static (T Service, CallRecorder<T> Recorder) Create()
        {
            T service = DispatchProxy.Create<T, CallRecorder<T>>();
            return (service, (CallRecorder<T>)(object)service);
        }

        public string[] Texts(string method)
        {
            return Calls.Where(c => c.Method == method).Select(c => c.Args.OfType<string>().FirstOrDefault()).ToArray();
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Enqueue((targetMethod.Name, args));
            Type type = targetMethod.ReturnType;
            return type.IsValueType && type != typeof(void) && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }
    }
}
