/*
 * Base class for view models. It provides property-change notification that can be suppressed
 * during a full refresh and then released as one all-properties notification, IDataErrorInfo
 * defaults that report no errors, design-mode detection, dialog results through an attached
 * Window, and close requests. It also builds LINQ filter expressions for free-text search: string
 * and numeric properties are matched by substring, and class-typed properties are matched through
 * ID lists that an overridable hook supplies. Property names listed in propertyDict under a
 * caller-chosen key are left out of the search, so SetUpPropertyDict must run before either search
 * method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Linq;
using Common.UI.Helpers;
using Common.Utils.Misc;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.Reflection;
using Expression = System.Linq.Expressions.Expression;

namespace Common.UI.MVVM
{
    /// <summary>
    /// Base class for all ViewModel classes in the application.
    /// It provides support for property change notifications 
    /// and has a DisplayName property.  This class is abstract.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Null until SetUpPropertyDict runs; both search methods index it with their dict
        /// argument, so an unknown key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, List<string>> propertyDict;

        #region Constructor

        protected ViewModelBase()
        {
        }

        #endregion // Constructor

        #region DisplayName

        /// <summary>
        /// Returns whether this object is in design-time mode.
        /// </summary>
        public static bool IsInDesignModeStatic
        {
            get
            {
                if(!_isInDesignMode.HasValue)
                    // ReSharper disable PossibleNullReferenceException
                {
                    // Read once and cached in _isInDesignMode; the default value of
                    // IsInDesignModeProperty as registered for FrameworkElement is true inside a
                    // designer and false at run time.
                    var prop = DesignerProperties.IsInDesignModeProperty;
                    _isInDesignMode = (bool) DependencyPropertyDescriptor.FromProperty(prop, typeof (FrameworkElement))
                        .Metadata.DefaultValue;
                }
                    // ReSharper restore PossibleNullReferenceException

                return _isInDesignMode.Value;
            }
        } private static bool? _isInDesignMode;

        /// <summary>
        /// The user reading friendly description for this UI related ViewModel instance.
        /// </summary>
        public virtual string Display
        {
            get { return "ViewModelBase"; }
        }


        #endregion // DisplayName

        #region Debugging Aides

        /// <summary>
        /// Checks that this object has a public property with the
        /// specified name. This method is only called when VERIFY is defined.
        /// </summary>
        [Conditional("VERIFY")]
        public void VerifyPropertyName(string propertyName)
        {
            // A null name stands for all properties, so there is nothing to check.
            if(propertyName == null)
            {
                return;
            }

            if(TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                // Unless a derived class overrides this property, it stays false, so an unknown
                // name builds the message but throws nothing.
                if(ThrowOnInvalidPropertyName)
                    throw new Exception(msg);

            }
        }

        /// <summary>
        /// Returns whether an exception is thrown when an invalid property name
        /// is passed to the VerifyPropertyName method.
        /// The default value is false.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        #endregion // Debugging Aides

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of changed property. Use lambda expression if you want a better control. See UIHelper.OnPropertyChanged method. </param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Because of CallerMemberName, a call from a property setter passes that property's
            // name automatically.
            InnerOnPropertyChanged(propertyName);
        }


        private void InnerOnPropertyChanged( string propertyName)
        {
            // While a full refresh is running, every notification is dropped; the
            // OnGoingFullRefresh setter sends one notification for all properties when the refresh
            // ends.
            if ( OnGoingFullRefresh )
                return;

            // LegacyMode is passed through to UIHelper together with the event's delegate.
            UIHelper.OnPropertyChanged(this, PropertyChanged, propertyName, LegacyMode);
        }

        #endregion // INotifyPropertyChanged Members

        public bool LegacyMode { get; protected set; }

        public bool RevisionInsteadOfVersion { get; set; }

        public event EventHandler RequestClose;

        /// <summary>
        /// Normal functionality:
        ///         get = readonly
        ///         set(true) -> set on
        ///         set(false) when hot reloading -> try to change OnGoingFullRefresh to false
        ///         set(false) when not hot reloading = do nothing
        /// 
        /// In this context property changes will be hot reloaded after OnGoingFullRefresh is set to false. Otherwise they are not.
        /// </summary>
        public bool OnGoingFullRefresh
        {
            get { return _onGoingFullRefresh; }
            internal set
            {
                // hotreload
                if (_onGoingFullRefresh && value == false)
                {
                    // Cleared before notifying; otherwise InnerOnPropertyChanged would see the
                    // refresh still running and drop the notification.
                    _onGoingFullRefresh = false;
                    // A null property name tells WPF bindings that every property may have
                    // changed, so all of them re-read at once.
                    InnerOnPropertyChanged(null);
                }
                // normal
                else
                {
                    // Covers turning the refresh on, and setting false when it is already off,
                    // which notifies nothing.
                    _onGoingFullRefresh = value; 
                }

            }
        } bool _onGoingFullRefresh = false;

        /// <summary>
        /// Executes hot reload. Must be used with "using".
        /// </summary>
        /// <returns></returns>
        public UsingWrapper<ViewModelBase> DoFullRefresh()
        {
            return FullRefreshHelper.New(this);
        }


        public virtual void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
        }

        protected virtual void Close()
        {
            // Does nothing when no handler is attached; the event carries this view model as the
            // sender.
            if (RequestClose != null) 
                RequestClose(this, EventArgs.Empty);
        }

        public Window Presenter
        {
            get { return _presenter; }
            set
            {
                // Assigning the same window again returns early, so neither the notification nor
                // OnSetPresenter repeats.
                if (_presenter == value)
                    return;

                _presenter = value;
                // The notification goes out before OnSetPresenter, so overrides see the new window
                // already stored and announced.
                OnPropertyChanged("Presenter");
                OnSetPresenter();
            }
        } private Window _presenter;

        public virtual void OnSetPresenter()
        {
        }

        public bool? DialogResult
        {
            get
            {
                // With no attached window, this reads as no result rather than as an error.
                if (Presenter == null)
                    return null;

                return Presenter.DialogResult;
            }
            set
            {
                if (Presenter == null)
                    throw new InvalidOperationException("Open window by calling IDialog.Show() before setting DialogResult.");

                // Passed straight to Window.DialogResult; WPF closes a window shown with
                // ShowDialog when this is set, and throws if the window was not shown as a dialog.
                Presenter.DialogResult = value; 
            }
        }


        /// <summary>
        /// Returns whether this object is in design-time mode.
        /// </summary>
        public bool IsInDesignMode
        {
            get
            {
                return IsInDesignModeStatic;
            }
        }

        public bool IsNumeric(Type type)
        {
            // Compares exact types only, so nullable numerics such as int?, and types such as char
            // or bool, return false.
            return type == typeof(decimal)
                || type == typeof(int)
                || type == typeof(uint)
                || type == typeof(long)
                || type == typeof(ulong)
                || type == typeof(short)
                || type == typeof(ushort)
                || type == typeof(byte)
                || type == typeof(sbyte)
                || type == typeof(float)
                || type == typeof(double);
        }

        public virtual bool HasError
        {
            // True whenever Error is non-empty; with the base indexer, that never happens.
            get { return !string.IsNullOrEmpty(Error); }
        }

        public virtual string Error
        {
            // Asks the indexer with an empty column name for the object-level error.
            get { return this[string.Empty]; }
        }

        public virtual string this[string columnName]
        {
            get
            {
                // Null means no error for the column; derived classes override this to validate.
                return null;
            }
        }

        /// <summary>
        /// For each class-typed property not excluded under dict, the hook may return a list of
        /// IDs, and the result is a Where clause such as p =&gt; ids1.Contains(p.Customer.Id) ||
        /// ids2.Contains(p.Id). Because string is also a class type, string properties reach the
        /// hook too. With the base hook returning null for every type, no clause is added and
        /// db_set comes back unfiltered.
        /// </summary>
        protected virtual IQueryable<T> CreateSearchForString<T>(IQueryable<T> db_set, string value, string dict) where T : class
        {
            var returnSet = db_set;

            List<Expression> expressionList = new List<Expression>();
            var p = Expression.Parameter(typeof(T), "p");
            var method = typeof(string).GetMethod("Contains", new[] { typeof(string) });

            var properties = typeof(T).GetProperties();
            foreach (var item in properties.Where(x => x.PropertyType.IsClass))
            {
                if (!propertyDict[dict].Contains(item.Name))
                {
                    List<int> results = SearchForStringFromClasses(item.PropertyType, value);
                    if (results != null)
                    {
                        // Requires the property's type to expose an Id property;
                        // Expression.Property throws otherwise.
                        MemberExpression idValue = Expression.Property(Expression.Property(p, item.Name), "Id");
                        expressionList.Add(GetExpression(idValue, results));
                    }
                }
            }

            // The entity's own type is searched as well, and matched on its own Id.
            List<int> res = SearchForStringFromClasses(typeof(T), value);
            if (res != null)
            {
                MemberExpression idValue = Expression.Property(p, "Id");
                expressionList.Add(GetExpression(idValue, res));
            }

            if (expressionList.Count == 0)
            {
                return returnSet;
            }

            // Folds the clauses left to right with short-circuit OR, so three clauses give (a ||
            // b) || c.
            Expression body = expressionList.ElementAt(0);
            for (int i = 1; i < expressionList.Count; i++)
            {
                body = Expression.OrElse(body, expressionList.ElementAt(i));
            }

            var lambda = Expression.Lambda<Func<T, bool>>(body, p);

            return returnSet.Where(lambda);
        }

        protected virtual MethodCallExpression GetExpression(MemberExpression idValue, List<int> results)
        {
            MethodInfo methodResult = typeof(List<int>).GetMethod("Contains", new[] { typeof(int) });

            // The ID list is embedded as a constant, so the query holds a reference to this list
            // instance.
            return Expression.Call(Expression.Constant(results), methodResult, idValue);
        }

        /// <summary>
        /// The base version returns null, meaning there are no IDs to match for any type.
        /// </summary>
        protected virtual List<int> SearchForStringFromClasses(Type type, string value)
        {
            // Kuntakohtainen
            return null;
        }

        /// <summary>
        /// Builds an OR of substring tests against value. Each non-excluded string property is
        /// tested with string.Contains, and each numeric property is converted to object, turned
        /// into text with ToString and tested the same way. For example, the value "12" matches a
        /// record whose Name is "A12" or whose Price is 112. If no property qualifies, db_set is
        /// returned unfiltered.
        /// </summary>
        protected virtual IQueryable<T> SearchForString<T>(IQueryable<T> db_set, string value, string dict) where T : class
        {
            var returnSet = db_set;
            List<Expression> expressionList = new List<Expression>();
            var p = Expression.Parameter(typeof(T), "p");
            var method = typeof(string).GetMethod("Contains", new[] { typeof(string) });

            var constant = Expression.Constant(value);

            foreach (var item in typeof(T).GetProperties().Where(x => x.PropertyType == typeof(string)))
            {
                if (!propertyDict[dict].Contains(item.Name))
                {
                    var nameProperty = Expression.PropertyOrField(p, item.Name);

                    var b = Expression.Call(nameProperty, method, constant);

                    expressionList.Add(b);
                }
            }

            foreach (var item in typeof(T).GetProperties().Where(x => IsNumeric(x.PropertyType)))
            {
                if (!propertyDict[dict].Contains(item.Name))
                {
                    var nameProperty = Expression.PropertyOrField(p, item.Name);
                    // Boxing to object lets one ToString call cover every numeric type, so values
                    // are matched on their text form.
                    var nameToString = Expression.Call(Expression.Convert(nameProperty, typeof(object)), typeof(object).GetMethod("ToString"));

                    var b = Expression.Call(nameToString, method, constant);
                    expressionList.Add(b);
                }
            }

            if (expressionList.Count == 0)
            {
                return returnSet;
            }

            Expression body = expressionList.ElementAt(0);
            for (int i = 1; i < expressionList.Count; i++)
            {
                body = Expression.OrElse(body, expressionList.ElementAt(i));
            }

            var lambda = Expression.Lambda<Func<T, bool>>(body, p);

            return returnSet.Where(lambda);
        }



        public void SetUpPropertyDict()
        {
            // The keys are the dict argument of the search methods, and each list names the
            // properties those methods skip. Calling this again replaces the whole dictionary.
            propertyDict = new Dictionary<string, List<string>>()
            {
                {"User", new List<string>() 
                             {
                                "Display",
                                "LastNameAndFirstName",
                                "FirstNameAndLastName",
                                "NameAndUserName",
                                "IconPath"
                              }
                        },
                {"Customer", new List<string>() 
                             {
                                "Display",
                                "LastNameAndFirstName",
                                "FirstNameAndLastName",
                                "NameAndUserName",
                                "IconPath",
                    
                                "DefaultDeliveryAddress"
                              }
                        },
                {"Transaction", new List<string>() 
                             {
                                "Display",
                                "NumberAndTitle",

                                "DeliveryDateDisplay1",
                                "DeliveryDateDisplay2",
                                "DeliveryDateDisplay3",
                                "DeliveryDateDisplay4",

                                "DefaultDeliveryAddress",
                                "VatMultiplier",
                                "IconPath"
                              }
                        },
                {"Row", new List<string>() 
                             {
                                "Display",
                                "PartAndProductCodes"
                              }
                        }
            };

        }
    }
}
