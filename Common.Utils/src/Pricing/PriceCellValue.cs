using System.Windows;
using System.Windows.Input;

namespace Common.Utils.Pricing
{
    /// <summary>
    /// Holds its own value. Every setter raises a change notice, even when the new value equals the
    /// old one.
    /// </summary>
    public class PriceCellValue<T> : Observable, IPriceCellValue<T>
    {
        public PriceCellValue()
        {
        }

        public PriceCellValue(T value)
            : this()
        {
            // Goes through the property, so the notice is raised. Nothing can be subscribed yet at
            // this point.
            Value = value;
        }

        /// <summary>
        /// For a non-nullable value type T this is always true.
        /// </summary>
        public bool HasValue => Value != null;

        /// <summary>
        /// Editable by default, unlike GenericPriceCellValue, which is read-only when it has no
        /// delegate.
        /// </summary>
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                _isReadOnly = value;
                OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        public ICommand ResetToDefaultCommand
        {
            get => _resetToDefaultCommand;
            set
            {
                _resetToDefaultCommand = value;
                OnPropertyChanged(nameof(ResetToDefaultCommand));
            }
        }

        public bool ShowResetToDefaultButton
        {
            get => _showResetToDefaultButton;
            set
            {
                _showResetToDefaultButton = value;
                OnPropertyChanged(nameof(ShowResetToDefaultButton));
            }
        }

        public double FontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                OnPropertyChanged(nameof(FontSize));
            }
        }

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Вызывает событие уведомления об изменении свойства Value.
        /// Используется, если запись значения производится напрямую через
        /// лежащие в его основе поля, но нужно, чтобы DataGrid/Table/etc
        /// показали изменение.
        /// </summary>
        public void TriggerNotifyValueChanged()
        {
            OnPropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Вызывает событие уведомления об изменении свойства IsReadOnly.
        /// Используется, если запись значения производится напрямую через
        /// лежащие в его основе поля, но нужно, чтобы DataGrid/Table/etc
        /// показали изменение.
        /// </summary>
        public void TriggerNotifyIsReadOnlyChanged()
        {
            OnPropertyChanged(nameof(IsReadOnly));
        }

        bool _isReadOnly;
        bool _showResetToDefaultButton;
        ICommand? _resetToDefaultCommand;
        T? _value;
        /// <summary>
        /// Taken from the system font setting at construction, not tracked afterwards.
        /// </summary>
        private double _fontSize = SystemFonts.MessageFontSize;
    }

    /// <summary>
    /// A null Value means the cell is empty.
    /// </summary>
    public class PriceCellDoubleValue : PriceCellValue<double?>
    {
        public PriceCellDoubleValue()
        {
        }

        public PriceCellDoubleValue(double? value)
            : this()
        {
            Value = value;
        }

        /// <summary>
        /// Both a null cell and an empty cell convert to null, so a cell can be used where a
        /// double? is expected.
        /// </summary>
        public static implicit operator double?(PriceCellDoubleValue? priceCellValue)
        {
            return priceCellValue?.Value;
        }
    }
}
