/*
 * Opens a single-value editing dialog on one property of obj and reads the result back. The
 * constructor resolves the property named by bindingPath by reflection; Value reads it from the
 * view model's object on each access and casts it to TResult.
 */
using Common.UITelerik.Classes;
using ZALRIRO.Common.Utils.Helpers;
using System;

namespace Common.UITelerik.Dialogs
{    
    public class ValueSelector<TObject, TResult>
    {
        public ValueSelectorViewModel ViewModel { get; }
        private Func<object, object> _valueGetter;

        public TResult Value
        {
            get
            {
                return (TResult) _valueGetter(ViewModel.Object);
            }
        }

        public ValueSelector(string dialogHeader, TObject obj, string bindingPath)
        {
            var objectType = obj.GetType();
            var propInfo = objectType.GetProperty(bindingPath);
            _valueGetter = ReflectionHelper.GetPropertyValueFunc(objectType, propInfo);

            ViewModel = new ValueSelectorViewModel(dialogHeader, obj, bindingPath);
        }
    }
}
