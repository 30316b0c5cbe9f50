/*
 * Wraps a ScriptVariable for editing, and also defines a generic key-value view model.
 * VariableViewModel passes each property straight through to the entity and raises one change
 * notice per property; the managers above use these notices for auto-save and per-project value
 * storage. Two flags tell the view which fields are read-only, and Types maps the three supported
 * .NET type names to display text. KeyValueViewModel holds a key and a value, raises ValueChanged
 * on every assignment to Value, and builds its Text from an optional formatter or from the key.
 */
using System;
using System.Collections.Generic;
using Common.UITelerik.Interfaces;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;

namespace BriveMex.MainUI.ViewModels
{
    public class VariableViewModel : EntityEditorViewModelBase<ScriptVariable, IViewModelBaseExtension>
    {
        public string Name
        {
            get => Entity.Name;
            set
            {
                Entity.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string VariableName
        {
            get => Entity.VariableName;
            set
            {
                Entity.VariableName = value;
                OnPropertyChanged(nameof(VariableName));
            }
        }

        /// <summary>
        /// The keys are Type.FullName strings, the same form SelectedType stores in TypeFullName;
        /// for example, "System.Int32" maps to the Integer text.
        /// </summary>
        public Dictionary<string, string> Types { get; }

        public string SelectedType
        {
            get => Entity.TypeFullName;
            set
            {
                Entity.TypeFullName = value;
                OnPropertyChanged(nameof(SelectedType));
            }
        }

        /// <summary>
        /// Resolved by the entity from TypeFullName. The manager's value converter is looked up
        /// from this type.
        /// </summary>
        public Type Type => Entity.Type;

        public string Value
        {
            get => Entity.Value;
            set
            {
                Entity.Value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public bool NameAndTypeReadOnly { get; private set; }
        public bool ValueReadOnly { get; private set; }

        /// <summary>
        /// Static so handlers can compare PropertyChangedEventArgs.PropertyName without an
        /// instance; it yields "Value".
        /// </summary>
        public static string ValuePropertyName => nameof(Value);

        /// <summary>
        /// Both read-only flags are fixed at construction, and each instance builds its own Types
        /// dictionary.
        /// </summary>
        public VariableViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, ScriptVariable var, bool nameAndTypeReadOnly, bool valueReadOnly) : base(parent, commonServices, var)
        {
            NameAndTypeReadOnly = nameAndTypeReadOnly;
            ValueReadOnly = valueReadOnly;

            Types = new Dictionary<string, string>()
            {
                { typeof(int).FullName, GetTranslation.Integer },
                { typeof(double).FullName, GetTranslation.Float },
                { typeof(string).FullName, GetTranslation.Text }
            };
        }
    }

    public class KeyValueViewModel<TKey, TValue> : CustomViewModelBaseExtension<IViewModelBaseExtension>
    {
        private TKey _key;
        private TValue _value;

        private Func<TKey, TValue, string> _getTextFunc;

        #region Properties

        /// <summary>
        /// Raised after PropertyChanged on every assignment to Value, even when the new value
        /// equals the old one.
        /// </summary>
        public event EventHandler<Common.UI.Helpers.EventArgs<KeyValueViewModel<TKey, TValue>>> ValueChanged;

        public TKey Key
        {
            get => _key;
            set
            {
                _key = value;
                OnPropertyChanged("Key");
            }
        }

        public virtual TValue Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged("Value");
                ValueChanged?.Invoke(this, new Common.UI.Helpers.EventArgs<KeyValueViewModel<TKey, TValue>>(this));
            }
        }

        /// <summary>
        /// With a formatter, Text is the formatter's result for the current key and value. Without
        /// one it is the key's ToString, or null for a null key.
        /// </summary>
        public override string Text
        {
            get
            {
                if (_getTextFunc != null)
                    return _getTextFunc(_key, _value);
                return _key?.ToString();
            }
        }
        #endregion

        /// <summary>
        /// The fields are set directly, so construction raises neither PropertyChanged nor
        /// ValueChanged.
        /// </summary>
        public KeyValueViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices,
            TKey key, TValue value = default(TValue), Func<TKey, TValue, string> getTextFunc = null) :
            base(parent, commonServices)
        {
            _key = key;
            _value = value;
            _getTextFunc = getTextFunc;
        }

        /// <summary>
        /// Returns Text, so a list that shows items without a template displays the same string.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
}
