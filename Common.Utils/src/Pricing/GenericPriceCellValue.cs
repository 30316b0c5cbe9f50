/*
 * Wraps a value that lives elsewhere behind a getter and setter delegate so a pricing grid can
 * bind to it as a cell. Reads go through the getter on every access. Writes go through the setter
 * and are followed by a Value change notification. Read-only state and reset-button visibility are
 * likewise computed on each read from optional delegates.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Common.Utils.Pricing
{
    public class GenericPriceCellValue<T> : Observable, IPriceCellValue<T>
    {
        public GenericPriceCellValue(Func<T> getter, Action<T> setter, Func<bool> isReadOnlyFunc = null, Func<bool> showResetToDefaultButtonFunc = null, ICommand resetToDefaultCommand = null)
        {
            _getter = getter;
            _setter = setter;
            _isReadOnlyFunc = isReadOnlyFunc;
            _showResetToDefaultButtonFunc = showResetToDefaultButtonFunc;
            ResetToDefaultCommand = resetToDefaultCommand;
        }

        /// <summary>
        /// With no delegate the cell is read-only; only a supplied delegate can make it editable.
        /// </summary>
        public bool IsReadOnly => _isReadOnlyFunc == null || _isReadOnlyFunc();

        public virtual T Value
        {
            get => _getter();
            set
            {
                // The notification follows every set, even when the stored value did not change,
                // so dependents re-read the getter.
                _setter(value);
                OnPropertyChanged(nameof(Value));
            }
        }

        public ICommand ResetToDefaultCommand { get; }

        /// <summary>
        /// Without a delegate the reset button stays hidden.
        /// </summary>
        public bool ShowResetToDefaultButton => _showResetToDefaultButtonFunc != null && _showResetToDefaultButtonFunc();

        public double FontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                OnPropertyChanged(nameof(FontSize));
            }
        }

        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly Func<bool> _isReadOnlyFunc;
        private readonly Func<bool> _showResetToDefaultButtonFunc;

        private double _fontSize = SystemFonts.MessageFontSize;

        public void TriggerNotifyValueChanged()
        {
            OnPropertyChanged(nameof(Value));
        }

        public void TriggerNotifyIsReadOnlyChanged()
        {
            OnPropertyChanged(nameof(IsReadOnly));
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
