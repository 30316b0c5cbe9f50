/*
 * Holds and edits one custom field's value for a single entity, and builds the WPF input control
 * for it. Every assignment to Value is checked by the shared CustomFieldContainer. The binding
 * created in the constructor has ValidatesOnExceptions set, so a rejected value shows up as a
 * binding error on the control. The control type follows the field's value type: a text box for
 * string, int or double, a check box for bool, and a combo box bound through SelectedId for option
 * fields. ValueAsString is the form handed to validation and read by callers that store the value.
 */
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Telerik.Windows.Controls;


namespace BriveMex.MainUI.ViewModels
{
	public class CustomFieldValueViewModel : EntityEditorViewModelBase<CustomField, ICustomViewModelBaseExtension>
	{
		private CustomField _customField;
		private CustomFieldContainer _dataContainer;
		private Control _control;
		private object _value;

		public Control Control
		{
			get => _control;
			set
			{
				_control = value;
				OnPropertyChanged(nameof(Control));
			}
		}

		public object Value
		{
			get => _value;
			set
			{
				if (_value != value)
				{
					// _value is stored before validation runs, so a rejected value stays in place.
					// The catch raises IsValid and re-evaluates commands so dependent buttons see
					// the invalid state, then rethrows for the binding to report.
					_value = value;
					try
					{
						_dataContainer.ValidateValue(new CustomFieldValue(_customField.Id, _dataContainer.EntityId, ValueAsString));
					}
					catch
					{
						OnPropertyChanged(nameof(IsValid));
						InvalidateCommands();
						throw;
					}
					OnPropertyChanged(nameof(Value));
					OnPropertyChanged(nameof(ValueForGrid));
					OnPropertyChanged(nameof(ValueForGridAsString));
					OnPropertyChanged(nameof(ValueAsString));
				}
			}
		}

		public object ValueForGrid
		{
			get
			{
				var valueForGrid = Value;
				if (valueForGrid is CustomFieldEnumValue) valueForGrid = valueForGrid.ToString();
				return valueForGrid;
			}
		}

		public string ValueForGridAsString
		{
			get
			{
				string valueForGrid = null;
				var value = Value as CustomFieldEnumValue;
				if (value != null)
				{
					valueForGrid = value.ToString();
				}
				else if (Value != null)
				{
					valueForGrid = Value.ToString();
				}
				return valueForGrid;
			}
		}

		public string ValueAsString
		{
			get
			{
				string valueAsString = null;
				// Option values are turned into their id, so an option with Id 7 gives "7", while
				// ValueForGridAsString gives the option's own ToString text.
				var value = Value as CustomFieldEnumValue;
				if (value != null)
				{
					valueAsString = value.Id.ToString();
				}
				else if (Value != null)
				{
					valueAsString = Value.ToString();
				}
				return valueAsString;
			}
		}
		public int SelectedId
		{
			get
			{
				var value = Value as CustomFieldEnumValue;
				return value == null ? 0 : value.Id;
			}
			set
			{
				// Looks the option up in the container by field key and id, then goes through the
				// Value setter, so a choice is validated like typed input.
				Value = _dataContainer.GetEnum(_customField.Key, value);
				OnPropertyChanged(nameof(SelectedId));
			}
		}

		public bool IsValid => _dataContainer.IsValid(new CustomFieldValue(_customField.Id, _dataContainer.EntityId, ValueAsString));

		public bool ShowInGrids => _dataContainer.TypeDictionary[_customField.Key].ShowInGrids;

		public string Key => _customField.Key;

		public CustomFieldValueViewModel(ICustomViewModelBaseExtension parent, CommonUiServices commonServices, CustomField customField, CustomFieldContainer dataContainer, object initialValue = null, ICollection<CustomFieldEnumValue> enumValues = null)
			: base(parent, commonServices, customField)
		{
			InvalidateParent = true;
			_customField = customField;
			_dataContainer = dataContainer;
			_text = customField.ToString();

			// An explicit initial value is written into the container first, so the value read on
			// the next line comes from the container in both cases.
			if (initialValue != null) 
				_dataContainer.SetValue(initialValue, customField.Key);
			Value = dataContainer.GetValue(customField.Key, true);
			var valueType = customField.ValueType;
			if (enumValues == null) enumValues = customField.EnumValues;

			// WPF controls must be created on the UI thread. Invoke is synchronous, so Control is
			// set before the constructor returns; it stays null for any value type not matched
			// below.
			System.Windows.Application.Current.Dispatcher.Invoke(() =>
			{
				var valueBinding = new Binding(nameof(Value)){Source = this, ValidatesOnExceptions = true};

				if (valueType == typeof(string) || valueType == typeof(int) || valueType == typeof(double))
				{
					var stringControl = new TextBox{Style = (System.Windows.Style)System.Windows.Application.Current.Resources["TextBoxValueStyle"]};
					stringControl.SetBinding(TextBox.TextProperty, valueBinding);
					Control = stringControl;
					return;
				}

				if (valueType == typeof(bool))
				{
					var boolControl = new CheckBox();
					boolControl.SetBinding(ToggleButton.IsCheckedProperty, valueBinding);
					Control = boolControl;
					return;
				}

				if (valueType == typeof(System.Enum))
				{
					var enumBinding = new Binding(nameof(SelectedId)){Source = this, ValidatesOnExceptions = true};
					var enumControl = new RadComboBox{ItemsSource = enumValues, SelectedValuePath = "Id"};
					enumControl.SetBinding(Selector.SelectedValueProperty, enumBinding);
					Control = enumControl;
				}
			});
		}
	}
}
