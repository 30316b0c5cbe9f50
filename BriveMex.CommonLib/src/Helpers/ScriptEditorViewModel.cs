using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Common.UI.MVVM;
using Common.UI.ServiceLocator;
using Common.UI.Windows;
using Common.Utils;
using ZALRIRO.Common.Utils;

namespace BriveMex.CommonLib.Helpers
{
    /// <summary>
    /// Edits a pricing group's Python script and tests it the way pricing runs it: with the
    /// variables createParameters gives at the time of the test, expecting a number. Result holds
    /// the script once SetResult accepts it.
    /// </summary>
    public class ScriptEditorViewModel : ViewModelBase
    {
        private readonly Func<Dictionary<string, object>> _createParameters;
        private string _script;
        private string _testOutput;
        private bool _hasError;
        private bool _showOkCancelButtons = true;

        public ScriptEditorViewModel(string script, Func<Dictionary<string, object>> createParameters, bool isReadOnly)
        {
            _script = script;
            _createParameters = createParameters;
            IsReadOnly = isReadOnly;
            Result = script;
            TestScriptCommand = new RelayCommand(TestScriptCommandExecuted);
        }

        public bool IsReadOnly { get; }

        public string Script
        {
            get { return _script; }
            set
            {
                _script = value;
                OnPropertyChanged(nameof(Script));
                OnPropertyChanged(nameof(ScriptIsEmpty));
            }
        }

        public bool ScriptIsEmpty => string.IsNullOrWhiteSpace(Script);

        /// <summary>
        /// The accepted script: the one given at the start until SetResult; null for an empty one.
        /// </summary>
        public string Result { get; private set; }

        /// <summary>
        /// The last test's value, or its error.
        /// </summary>
        public string TestOutput
        {
            get { return _testOutput; }
            private set
            {
                _testOutput = value;
                OnPropertyChanged(nameof(TestOutput));
            }
        }

        /// <summary>
        /// Whether the last test failed.
        /// </summary>
        public override bool HasError => _hasError;

        public bool ShowOkCancelButtons
        {
            get { return _showOkCancelButtons; }
            set
            {
                _showOkCancelButtons = value;
                OnPropertyChanged(nameof(ShowOkCancelButtons));
            }
        }

        public ICommand TestScriptCommand { get; }

        public void TestScriptCommandExecuted(object parameter)
        {
            TestScript(false);
        }

        /// <summary>
        /// Runs the script; true when it gives a number. Unless silent, the outcome is shown to the
        /// user as well.
        /// </summary>
        public bool TestScript(bool silent)
        {
            double value = 0;
            string error;
            _hasError = !TryRunScript(Script, _createParameters?.Invoke() ?? new Dictionary<string, object>(), ref value, out error);
            OnPropertyChanged(nameof(HasError));
            TestOutput = _hasError ? error : value.ToString(CultureInfo.CurrentCulture);
            if (!silent)
            {
                Services.TryGet<IMessage>()?.ShowDialog(TestOutput, _hasError ? MessageType.Error : MessageType.Information);
            }
            return !_hasError;
        }

        public void SetResult()
        {
            Result = ScriptIsEmpty ? null : Script;
            OnPropertyChanged(nameof(Result));
        }

        /// <summary>
        /// Runs a pricing script with its variables: true with the script's value in result, false
        /// when it fails. The error is logged, and shown to the user unless silent.
        /// </summary>
        public static bool RunScript<T>(string script, Dictionary<string, object> parameters, bool silent, ref T result)
        {
            string error;
            if (TryRunScript(script, parameters, ref result, out error))
            {
                return true;
            }
            if (!silent)
            {
                Services.TryGet<IMessage>()?.ShowDialog(error, MessageType.Error);
            }
            return false;
        }

        private static bool TryRunScript<T>(string script, Dictionary<string, object> parameters, ref T result, out string error)
        {
            try
            {
                result = PythonRunner.RunScript<T>(script, parameters);
                error = null;
                return true;
            }
            catch (Exception e)
            {
                error = PythonRunner.FormatException(e);
                Services.TryGet<ILogWriter>(nameof(ScriptEditorViewModel))?.Error(error);
                return false;
            }
        }
    }
}
