/*
 * Compiles a user-written C# expression at runtime into a delegate that receives a parent object,
 * a current object and a parameter dictionary. The constructor collects metadata references and
 * reads a source template once, recording where usings, parameters and the expression go.
 * GetValueMethod fills a copy of that template for the runtime types of the given objects and
 * builds it through Compile, which emits a temporary DLL with Roslyn and loads it. The generated
 * static method is then wrapped in a compiled expression-tree lambda and cached on this instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using ZALRIRO.Common.Utils.Helpers;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;

namespace BriveMex.MainUI.Helpers
{
    public class CustomClassCompiler
    {
        private const string _generatedCodeFileName = @"Resources\ReportCode.cs";
        private const string _generatedCodeClassName = "BriveMex.MainUI.Resources.ReportCode";
        private const string _generatedCodeMethodName = "GetValue";
        private const string _generatedCodeParentObjectParameterName = "Parent";
        private const string _generatedCodeCurrentObjectParameterName = "Current";
        private const string _entityFrameworkDynamicProxyNamespace = "Castle.Proxies";

        /// <summary>
        /// Keyed by parent type, current type and exact code text; the same code used with a
        /// different pair of types compiles again, and a failed compilation is never stored.
        /// </summary>
        private Dictionary<ValueTuple<Type, Type, string>, Func<object, object, object, object, Dictionary<string, object>, object>> _compiledMethods;
        private PortableExecutableReference[] _references;
        /// <summary>
        /// Offsets into _code, computed once; they stay valid because GetValueMethod always edits a
        /// StringBuilder copy, never _code itself.
        /// </summary>
        private int _usingStartIndex;
        private int _parametersStartIndex;
        private int _codeStartIndex;
        private List<string> _customReferences;
        private string _code;
        private CommonUiServices _commonServices;

        public CustomClassCompiler(CommonUiServices commonServices)
        {
            _commonServices = commonServices;
            _compiledMethods = new Dictionary<ValueTuple<Type, Type, string>, Func<object, object, object, object, Dictionary<string, object>, object>>();

            // Each assembly the entry assembly references is loaded by name only to find its file
            // path for a compiler reference.
            var entryAssembly = Assembly.GetEntryAssembly();
            //Get the referenced assemblies (.NET has no ReflectionOnlyLoad; they are loaded in the process anyway)
            var allAssemblies = entryAssembly.GetReferencedAssemblies().Select(a => Assembly.Load(a).Location).ToList();
            // The runtime's facades forward the base types to the core library.
            allAssemblies.Add(typeof(object).Assembly.Location);
            var currentPath = Path.GetDirectoryName(entryAssembly.Location);
            _customReferences = new List<string>();
            // These DLLs are compiled against and also remembered so each file name becomes a
            // using directive, e.g. Custom.Sales.dll gives using Custom.Sales;.
            foreach (var x in Directory.EnumerateFiles(currentPath, "Custom.*.dll"))
            {
                allAssemblies.Add(x);
                _customReferences.Add(x);
            }
            var app = typeof(App).Assembly;
            var refe = new List<PortableExecutableReference>();
            allAssemblies.Add(Assembly.Load("netstandard, Version=2.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51").Location);
            allAssemblies.Add(Assembly.GetAssembly(typeof(Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)).Location);
            allAssemblies.Add(Assembly.GetAssembly(typeof(Castle.Core.ProxyServices)).Location);
            refe.AddRange(allAssemblies.Select(x => MetadataReference.CreateFromFile(x)));
            _references = refe.ToArray();

            // The path is relative to the executable's folder; a missing template makes
            // construction throw.
            using (var reader = new StreamReader(currentPath + @"\" + _generatedCodeFileName))
            {
                _code = reader.ReadToEnd();
            }
            _usingStartIndex = _code.IndexOf("namespace ") - 2;
            _parametersStartIndex = _code.IndexOf('(') + 1;
            // "return" has six characters, so +7 skips it and one more; if it starts at 500, the
            // code is inserted at 507.
            _codeStartIndex = _code.IndexOf("return") + 7;
        }

        static Type GetCorrectType(object obj)
        {
            if (obj == null)
                return typeof(object);

            return GetCorrectType(obj.GetType());
        }

        static Type GetCorrectType(Type type)
        {
            // Proxy types are replaced by their base class, so a proxy and its entity share one
            // cache entry and the generated code names the real type; only one level is unwrapped.
            if (type.Namespace == _entityFrameworkDynamicProxyNamespace)
            {
                type = type.BaseType;
            }
            return type;
        }
        public Func<object, object, object, object, Dictionary<string, object>, object> GetValueMethod(object parentObject, object currentObject, string methodCode)
        {
            var parentType = GetCorrectType(parentObject);
            var currentType = GetCorrectType(currentObject);
            var parametersType = typeof(Dictionary<string, object>);

            var key = (parentType, currentType, methodCode);
            if (_compiledMethods.ContainsKey(key))
            {
                return _compiledMethods[key];
            }

            string parentName = ReflectionHelper.GetCodeName(parentType);
            string currentName = ReflectionHelper.GetCodeName(currentType);

            //If both have same name, add "2" to end of second one
            if (parentName == currentName)
                currentName += "2";

            // Five parameters: Parent and Current, two more of the same types under type-derived
            // names, and the dictionary as Parameters, so user code may use either naming.
            var methodParameters = new StringBuilder(ReflectionHelper.GetCodeFullName(parentType) + " Parent, \r\n                   " +
                   ReflectionHelper.GetCodeFullName(currentType) + " Current,\r\n                   " +
                   ReflectionHelper.GetCodeFullName(parentType) + " " + parentName + ",\r\n                   " +
                   ReflectionHelper.GetCodeFullName(currentType) + " " + currentName + ",\r\n                   " +
                   ReflectionHelper.GetCodeFullName(parametersType) + " Parameters");

            // Inserts run from the latest offset to the earliest (code, parameters, usings), so
            // each insert shifts only text beyond the offsets still to be used; this needs the
            // template to keep that order.
            var code = new StringBuilder(_code);
            code.Insert(_codeStartIndex, methodCode);
            //Insert the parameters of the generated method
            code.Insert(_parametersStartIndex, methodParameters);

            foreach (var customReference in _customReferences)
            {
                string name = Path.GetFileNameWithoutExtension(customReference);
                // All usings go to one offset, so they end up in reverse list order.
                code.Insert(_usingStartIndex, "using " + name + ";" + Environment.NewLine);
            }

            var result = Compile(code.ToString());

            // Only errors stop the build; warnings are ignored. Every error text, separated by
            // blank lines, goes into one ArgumentException.
            var errors = result.Item1.Diagnostics.Where(x => x.Severity == DiagnosticSeverity.Error);
            if (errors.Any())
            {
                var errorBuilder = new StringBuilder();
                foreach (var error in errors)
                {
                    string message = error.ToString() + Environment.NewLine + Environment.NewLine;
                    errorBuilder.Append(message);
                }
                string errorMessages = errorBuilder.ToString();
                throw new ArgumentException(errorMessages);
            }

            var type = result.Item2.GetType(_generatedCodeClassName);
            var method = type.GetMethod(_generatedCodeMethodName);

            //Expression stuff to make a fast method call regarding reflection
            var pExp = Expression.Parameter(typeof(object));
            var cExp = Expression.Parameter(typeof(object));
            var pExp2 = Expression.Parameter(typeof(object));
            var cExp2 = Expression.Parameter(typeof(object));
            var parameters = Expression.Parameter(parametersType);
            // Arguments one and three are cast to the parent type, two and four to the current
            // type; a mismatched runtime object throws InvalidCastException when the delegate
            // runs.
            var parentExpression = Expression.Convert(pExp, parentType);
            var currentExpression = Expression.Convert(cExp, currentType);
            var parentExpression2 = Expression.Convert(pExp2, parentType);
            var currentExpression2 = Expression.Convert(cExp2, currentType);
            var call2 = Expression.Call(method, parentExpression, currentExpression, parentExpression2, currentExpression2, parameters);
            //e.g. result: (Product parentObj, Quote currentObj) => parentObj.Name + currentObj.Type;
            var m3 = Expression.Lambda<Func<object, object, object, object, Dictionary<string, object>, object>>(call2, pExp, cExp, pExp2, cExp2, parameters).Compile();

            // Stored so later calls with this key skip both Roslyn and reflection.
            _compiledMethods.Add(key, m3);

            return m3;
        }

        public (EmitResult, Assembly) Compile(string code)
        {
            // GetTempFileName creates a unique file that receives the emitted DLL; its name
            // without extension becomes the assembly name, so every compilation is distinct.
            string assemblyName = Path.GetTempFileName();
            var compilationOptions = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary);
            var compilation = CSharpCompilation.Create(Path.GetFileNameWithoutExtension(assemblyName), null, null, null).WithOptions(compilationOptions);

            var result = compilation.AddReferences(_references.ToArray()).AddSyntaxTrees(CSharpSyntaxTree.ParseText(code)).Emit(assemblyName);

            if (!result.Success)
            {
                return (result, null);
            }

            try
            {
                var asm = Assembly.LoadFrom(assemblyName);

                return (result, asm);
            }
            catch
            {
                //This should not happen
                return (result, null);
            }
        }
    }
}
