/*
 * A freezable filter condition that passes an object when the boolean read from it at PropertyName
 * equals Value. OwnerGrid links the filter to a FilteringDataGrid. Changing PropertyName,
 * IsVisible or IsEnabled makes that grid reapply its filters, but only when OwnerGrid is set.
 * Changing Value or Content does not trigger a reapply from this class.
 */
using Common.Utils;
using System.Xml.Serialization;
using System.Windows;
using System.ComponentModel;
using System.Windows.Markup;
namespace Common.UI
{
    public class BooleanFilter : Freezable, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(BooleanFilter), new UIPropertyMetadata(""));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(bool), typeof(BooleanFilter), new UIPropertyMetadata(false));
        /// <summary>
        /// Defaults to true. Every change runs IsEnabledChanged, which reapplies the owner grid's
        /// filters.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(BooleanFilter), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(IsEnabledChanged)));

        /// <summary>
        /// A plain CLR property rather than a dependency property. While it is null, the property
        /// changes here notify listeners but reapply nothing.
        /// </summary>
        public FilteringDataGrid OwnerGrid { get; set; }
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        private string _propertyName;
        public string PropertyName
        {
            get { return _propertyName; }
            set
            {
                _propertyName = value;
                NotifyPropertyChanged("PropertyName");
            }
        }
        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }
        private static void IsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BooleanFilter bf = (BooleanFilter)d;
            if (bf.OwnerGrid != null)
                bf.OwnerGrid.ApplyFilters(true);
        }
        private bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; NotifyPropertyChanged("IsVisible"); }
        }

        /// <summary>
        /// Only a bool that equals Value passes. A null result or a value of any other type fails,
        /// so with Value false an object whose property is missing is still filtered out.
        /// </summary>
        public bool PassesFilter(object obj)
        {
            object prop = OldReflectionHelper.GetSubPropertyValue(obj, PropertyName);
            if (prop != null && prop is bool && (bool)prop == Value)
                return true;
            else
                return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Listeners are notified first, and then the owner grid is asked to reapply its filters.
        /// </summary>
        void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            if(OwnerGrid != null)
                OwnerGrid.ApplyFilters(true);
        }
        /// <summary>
        /// Freezable creates clones through this override, so each copy starts as a fresh
        /// BooleanFilter.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BooleanFilter();
        }
    }
}
