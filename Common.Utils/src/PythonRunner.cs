/*
 * Runs IronPython code, from a string or a file, on one engine shared by the whole process, and
 * passes named values in and reads them back out. Each public static entry point forwards to the
 * single private instance. That instance loads any new assemblies and copies the dictionary into a
 * fresh scope. It then runs the code while capturing its printed output in memory, and logs that
 * output between start and end markers. Finally, it overwrites each dictionary entry with the
 * scope's value of the same name. The engine and the loaded-assembly list persist across all
 * calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IronPython;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using System;
using System.Reflection;
using ZALRIRO.Common.Utils;

namespace Common.Utils
{
	public class PythonRunner
	{
		private readonly ScriptEngine _engine;

		/// <summary>
		/// Assemblies already handed to the engine's runtime; checked before each load so an
		/// assembly passed on many calls is loaded only on its first one.
		/// </summary>
		private readonly List<Assembly> _loadedAssemblies = new List<Assembly>();

		// A static instance of the PythonRunner class
		private static PythonRunner Runner { get; } = new PythonRunner();

		/// <summary>
		/// Private so that only the static Runner instance exists; the empty options dictionary
		/// leaves the engine on its default settings.
		/// </summary>
		private PythonRunner()
		{
			var options = new Dictionary<string, object>();
			// Python 3 divides / truly, so 7 / 2 gives 3.5 rather than 3.
			_engine = IronPython.Hosting.Python.CreateEngine(options);
		}

		public static object RunScript(string script, IDictionary<string, object> variables, params Assembly[] assemblies)
		{
			return Runner.RunString(script, variables, assemblies);
		}

		public static TReturn RunScript<TReturn>(string script, IDictionary<string, object> variables, params Assembly[] assemblies)
		{
			return Runner.RunString<TReturn>(script, variables, assemblies);
		}

		public static object RunScriptFile(string fileName, IDictionary<string, object> variables, params Assembly[] assemblies)
		{
			return Runner.RunScriptFileImpl(fileName, variables, assemblies);
		}

		/// <summary>
		/// Uses the shared engine's ExceptionOperations service to turn an exception raised while
		/// running script code into readable text.
		/// </summary>
		public static string FormatException(System.Exception exception)
		{
			var service = Runner._engine.GetService<ExceptionOperations>();
			return service.FormatException(exception);
		}

		private object RunString(string script, IDictionary<string, object> variables, params Assembly[] assemblies)
		{
			// A null dictionary becomes an empty one, so the script starts with no preset names
			// and nothing is copied back to the caller.
			if (variables == null)
			{
				variables = new Dictionary<string, object>();
			}

			// Load assemblies
			foreach (var assembly in assemblies)
			{
				if (!_loadedAssemblies.Contains(assembly))
				{
					_loadedAssemblies.Add(assembly);
					_engine.Runtime.LoadAssembly(assembly);
				}
			}

			// CreateScope takes all of your variable names and imports them as seperate variables in the scope
			var scope = CreateScope(variables);
			// AutoDetect leaves it to the engine to parse the text as an expression or as
			// statements; whatever Execute yields is the return value.
			var code = _engine.CreateScriptSourceFromString(script, Microsoft.Scripting.SourceCodeKind.AutoDetect);

			object returnval;
			using (var memoryStream = new MemoryStream())
			{
				try
				{
					var textWriter = new StreamWriter(memoryStream);
					// Routes the script's printed output for this run into the memory stream
					// instead of the console.
					_engine.Runtime.IO.SetOutput(memoryStream, textWriter);
					returnval = code.Execute(scope);
				}
				finally
				{
                    // Being in finally, this logging runs even when the script throws, so output
                    // printed before an error is still logged before the exception reaches the
                    // caller; with no log writer found, the lines are read and dropped.
                    var logWriter = Services.TryGet<ILogWriter>(nameof(RunString));
                    // Rewinds to the start so the reader sees everything the script wrote.
                    memoryStream.Position = 0;
                    StreamReader reader = new StreamReader(memoryStream);
                    var firstLine = true;

                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // The start marker is written only once a first line exists, so a script
                        // that prints nothing leaves no markers in the log.
                        if (firstLine)
                        {
                            firstLine = false;
                            WriteLine("SCRIPT OUTPUT STARTS", logWriter);
                        }
						WriteLine(line, logWriter);
                    }
                    if (!firstLine)
                    {
                        WriteLine("SCRIPT OUTPUT ENDS", logWriter);
                    }
                }
			}

            // Iterates a ToList copy because the loop removes and re-adds entries, which
            // enumerating the live dictionary would not allow. Each key then holds the scope's
            // current value, so a script doing x = 5 on a passed-in x hands 5 back; names the
            // script creates without a preset key are not returned.
            foreach (var kv in variables.ToList())
            {
                variables.Remove(kv);
                variables.Add(kv.Key, scope.GetVariable(kv.Key));
            }

            return returnval;
		}

        private static void WriteLine(string line, ILogWriter logWriter)
        {
            if (logWriter != null)
            {
                logWriter.Information(line);
            }
        }

		/// <summary>
		/// Runs Python script - strongly typed version of the RunScript
		/// </summary>
		/// <param name="script">Script to run</param>
		/// <param name="variables">A dynamic object that contains properties that are to be references in the python script.</param>
		/// <returns></returns>
		private TReturn RunString<TReturn>(string script, IDictionary<string, object> variables, params Assembly[] assemblies)
		{
			// Converts only the returned value; the variables dictionary is updated exactly as in
			// the untyped run.
			dynamic val = RunString(script, variables, assemblies);
			return CastDynamicTo<TReturn>(val);
		}

        /// <summary>
        /// A fresh scope per call keeps names set by one script from reaching the next; each key
        /// becomes a top-level name holding its value.
        /// </summary>
        private ScriptScope CreateScope(IDictionary<string, object> variables)
        {
            var scope = _engine.CreateScope();
            foreach (var kv in variables)
            {
                scope.SetVariable(kv.Key, kv.Value);
            }
            return scope;
        }

		/// <summary>
		/// Null gives default(T), e.g. 0 for int. A value that already is a T (object, a base type,
		/// an interface or the nullable form of its type) returns unchanged; otherwise the value's
		/// own TypeConverter converts, so int 3 asked as string gives "3".
		/// </summary>
		private T CastDynamicTo<T>(dynamic value)
		{
			if (value == null)
				return default(T);

			if (value is T typedValue)
				return typedValue;

			System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(value.GetType());

			// ConvertTo throws NotSupportedException when the value's converter cannot produce T.
			return converter.ConvertTo(value, typeof(T));
		}

		/// <summary>
		/// Same steps as RunString, except the source is read from fileName and the log writer is
		/// looked up under this method's name.
		/// </summary>
		private object RunScriptFileImpl(string fileName, IDictionary<string, object> variables, params Assembly[] assemblies)
		{
			if (variables == null)
			{
				variables = new Dictionary<string, object>();
			}

			// Load assemblies
			foreach (var assembly in assemblies)
			{
				if (!_loadedAssemblies.Contains(assembly))
				{
					_loadedAssemblies.Add(assembly);
					_engine.Runtime.LoadAssembly(assembly);
				}
			}

			// CreateScope takes all of your variable names and imports them as seperate variables in the scope
			var scope = CreateScope(variables);
			var code = _engine.CreateScriptSourceFromFile(fileName);

			object returnval;
			using (var memoryStream = new MemoryStream())
			{
				try
				{
					var textWriter = new StreamWriter(memoryStream);
					_engine.Runtime.IO.SetOutput(memoryStream, textWriter);
					returnval = code.Execute(scope);
				}
				finally
				{
                    var logWriter = Services.TryGet<ILogWriter>(nameof(RunScriptFileImpl));
                    memoryStream.Position = 0;
                    StreamReader reader = new StreamReader(memoryStream);
                    var firstLine = true;

                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (firstLine)
                        {
                            firstLine = false;
                            WriteLine("SCRIPT OUTPUT STARTS", logWriter);
                        }
                        WriteLine(line, logWriter);
                    }
                    if (!firstLine)
                    {
                        WriteLine("SCRIPT OUTPUT ENDS", logWriter);
                    }
                }
			}

			// Same copy-then-rewrite as in RunString: each passed key gets the scope's final
			// value.
			foreach (var kv in variables.ToList())
			{
				variables.Remove(kv);
				variables.Add(kv.Key, scope.GetVariable(kv.Key));
			}

			return returnval;
		}
	}
}
