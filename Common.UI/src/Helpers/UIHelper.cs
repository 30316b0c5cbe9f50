using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Common.UI.Helpers
{
    /// <summary>
    /// Helper class for various UI elements.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Go to the next control with the keyboard.
        /// </summary>
        public static void MoveFocus()
        {
            // Only a UIElement can move focus this way; when focus is on another kind of element
            // or nowhere, nothing happens.
            UIElement focusedControl = Keyboard.FocusedElement as UIElement;
            if (focusedControl != null)
                focusedControl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        /// <summary>
        /// Tries to find an object implementing DependencyObject interface. Object type must be provided as generic <see cref="T"/> parameter.
        /// </summary>
        /// <typeparam name="T">Type of object you are looking for. Must implement <see cref="DependencyObject"/>.</typeparam>
        /// <param name="reference">Reference object.</param>
        /// <param name="point">UI object point.</param>
        /// <returns>Object of a given <see cref="T"/> type, if found.</returns>
        public static T TryFindFromPoint<T>(UIElement reference, Point point)
            where T : DependencyObject
        {
            // point is relative to reference. Null when nothing is hit or the hit is not a
            // DependencyObject.
            DependencyObject element = reference.InputHitTest(point) as DependencyObject;
            if (element == null) return null;
            if (element is T) return (T)element;
            return TryFindParent<T>(element);
        }

        /// <summary>
        /// Finds a child of a given item using the generic type parameter. Also it tries to get the child of a given type and with a specified name.
        /// </summary>
        /// <typeparam name="T">T is ng type of a child. For instance: CheckBox</typeparam>
        /// <param name="parent">Reference object to which you would like Class to be determined to be a child</param>
        /// <param name="childName">Type of a child for instance "chkBox"</param>
        /// <returns></returns>
        public static T FindChild<T>(DependencyObject parent, string childName)
            where T : DependencyObject
        {
            // Confirm parent and childName are valid. 
            if (parent == null) return null;
            // Depth-first search. Recursion descends only through children that are not T; a T
            // whose name does not match ends that branch. Names are compared case-sensitively.
            // With childName null or empty, the first T found is returned; a null parent or no
            // match gives null.
            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                T childType = child as T;
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);
                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // If the child's name is set for search
                    FrameworkElement frameworkElement = child as FrameworkElement;
                    // if the child's name is of the request name
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // yes, then just break out the foreach loop, since I've already found the child
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }
            return foundChild;
        }

        /// <summary>
        /// Extension method to obtain all the children objects with a given object type.
        /// </summary>
        /// <param name="parent">Parent DepenedencyObject.</param>
        /// <param name="type">Type of children.</param>
        /// <returns>List of children.</returns>
        public static List<DependencyObject> GetChildredOfType(this DependencyObject parent, Type type)
        {
            List<DependencyObject> children = new List<DependencyObject>();
            for (int n = 0; n < VisualTreeHelper.GetChildrenCount(parent); ++n)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, n);
                // Exact type match, so derived types are excluded, unlike FindVisualChildren.
                // Results come in depth-first pre-order and never include parent itself.
                if (child.GetType() == type)
                {
                    children.Add(child);
                }
                children.AddRange(GetChildredOfType(child, type));
            }
            return children;
        }


        /// <summary>
        /// Tries to find a parent with a given object type.
        /// </summary>
        /// <typeparam name="T">Object type to find.</typeparam>
        /// <param name="child">Child object.</param>
        /// <returns>Parent object, if present.</returns>
        public static T TryFindParent<T>(DependencyObject child)
            where T : DependencyObject
        {
            // Starts at the parent, so child itself is never returned; TryFindFromPoint tests the
            // hit element first for that reason. Null when the top of the tree is reached without
            // a match.
            DependencyObject parent = GetParentObject(child);
            if (parent == null) return null;
            T result = parent as T;
            if (result != null) return result;
            return TryFindParent<T>(parent);
        }

        /// <summary>
        /// Gets a parent object of a given childDo object, no matter is it Visual or ContentElement.
        /// </summary>
        /// <param name="child"></param>
        /// <returns>Parent object, or null, if none is found.</returns>
        public static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null) return null;
            // ContentElements such as text runs are not Visuals, and VisualTreeHelper.GetParent
            // throws for them, so they go through ContentOperations and then their logical parent.
            ContentElement contentElement = child as ContentElement;
            if (contentElement != null)
            {
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null) return parent;
                FrameworkContentElement frameworkContentElement = contentElement as FrameworkContentElement;
                return frameworkContentElement?.Parent;
            }
            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Registers Dependency Property.
        /// Using CallerMemberName attribute to determine property name, so it is not needed to pass it as argument, optionally could be given manually,
        /// There is also a short form, using "new" below "set;" to persist default value: 
        /// public static readonly DependencyProperty OpenCommandProperty = UIHelper.RegisterDependencyProperty(new PropertyMetadata { DefaultValue = 0 });
        /// </summary>
        /// <param name="metadata">Metadata defines how to handle property [ex. why default value etc]</param>
        /// <param name="propertyName">CallerMemberName required, unless manually provided</param>
        /// <returns>DependencyProperty</returns>
        public static DependencyProperty RegisterDependencyProperty(PropertyMetadata metadata = null, [CallerMemberName]string propertyName = null)
        {
            // Register a dependency property with the specified property name, property type, owner type, and property metadata.
            Type type = (new StackTrace()).GetFrame(1).GetMethod().DeclaringType;
            // The frame above this one is the caller, so the owner type is the class whose field
            // initializer calls this, and CallerMemberName supplies that field's name. Every
            // occurrence of "Property" is removed, not only the suffix: "OpenCommandProperty"
            // gives "OpenCommand", "PropertyGridProperty" gives "Grid".
            propertyName = propertyName.Replace("Property", "");
            // A public CLR property with the stripped name must exist on the owner; its type
            // becomes the property type, and when none is found PropertyType throws.
            PropertyInfo prop = type.GetProperty(propertyName);
            return DependencyProperty.Register(propertyName, prop.PropertyType, type, metadata);
        }

        /// <summary>
        /// Registers Attached Dependency Property.
        /// Using CallerMemberName attribute to determine property name, so it is not needed to pass it as argument, optionally could be given manually
        /// </summary>
        /// <param name="metadata">Metadata defines how to handle property [ex. why default value etc]</param>
        /// <param name="propertyName">CallerMemberName required, unless manually provided</param>
        /// <returns></returns>
        public static DependencyProperty RegisterAttachedDependencyProperty(Type propertyType = null, PropertyMetadata metadata = null, [CallerMemberName]string propertyName = null)
        {
            // Registers an attached property with the specified property name, property type, owner type, and property metadata.
            Type type = (new StackTrace()).GetFrame(1).GetMethod().DeclaringType;
            propertyName = propertyName.Replace("Property", "");
            // Attached properties usually have only Get/Set methods, so pass propertyType unless
            // the owner also declares a same-named property.
            if (propertyType == null) propertyType = type.GetProperty(propertyName).PropertyType;
            return DependencyProperty.RegisterAttached(propertyName, propertyType, type, metadata);
        }

        #region String manipulation
        /// <summary>
        /// Attempts to reverse the process of calling string.Format(format, args), returning an array of all 
        /// substring captures made during the match, or null if the source string does not use the template format.
        /// "Format string" is in the form of "A classic {0} sentence with some {1} values" . 
        /// 
        /// Usage:
        ///         List<string> values = "This#456_TestFile-v1.TIF".ReverseStringFormat("#{0}_");
        ///
        /// </summary>
        /// <param name="templateString"> "Format string" in the form of "A classic {0} sentence with some {1} values" . </param>
        /// <returns>Returns list of string values.</returns>
        public static List<string> ReverseStringFormat(this string str, string template)
        {
            // Backslash and ^ $ . | ? * + ( ) are escaped so they match literally; braces are left
            // alone so the {n} placeholders can still be found.
            template = Regex.Replace(template, @"[\\\^\$\.\|\?\*\+\(\)]", x => "\\" + x.Value);
            // Each {n} becomes a lazy group and the pattern is anchored to the whole string. The
            // digits are not used: values come back in the order the placeholders appear. Example:
            // "ID-{0}.{1}" on "ID-42.txt" gives "42" and "txt".
            Regex regex = new Regex("^" + Regex.Replace(template, @"\{[0-9]+\}", "(.*?)") + "$");
            Match match = regex.Match(str);
            List<string> values = new List<string>();
            // Without a match only group 0 exists, so the result is an empty list.
            for (int i = 1; i < match.Groups.Count; i++)
            {
                values.Add(match.Groups[i].Value);
            }
            return values;
        }

        public static TReturn ReverseStringFormat<TReturn>(this string str, string template) where TReturn : struct
        {
            // Only the first captured value is converted; with no match the empty list makes the
            // indexer throw. Example: "ID-42.txt".ReverseStringFormat<int>("ID-{0}.{1}") gives 42.
            string value = str.ReverseStringFormat(template)[0];
            TypeConverter convertor = TypeDescriptor.GetConverter(typeof(TReturn));
            // Throws when the captured text is not valid for TReturn.
            return (TReturn)convertor.ConvertFromString(value);
        }
        #endregion

        #region Events

        /// <summary>
        ///  Check out 'WeakPropertyChangedEventHandler'.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="eventHandler"></param>
        /// <param name="propertyName">Property name, which ahs change, that is supposed to raise the event</param>
        /// <param name="alwaysOnSameThread">
        ///     Some classes (like a <see cref="HybridCollection"/>) addresses PropertyChanged 
        ///     event immediately, which requires all the events to ber raised on the same thread.
        /// </param>
        public static void OnPropertyChanged(object obj, PropertyChangedEventHandler eventHandler, string propertyName = null, bool alwaysOnSameThread = false)
        {
            PropertyChangedEventHandler handler = eventHandler;
            if (handler != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                // Raised synchronously on the UI thread, when there is no Application such as in a
                // non-WPF host, or when the caller asks for it; otherwise queued with BeginInvoke,
                // so the handler runs later and this method returns first.
                if (alwaysOnSameThread || Application.Current == null || Application.Current.Dispatcher.CheckAccess())
                    handler(obj, e);
                else
                    Application.Current.Dispatcher.BeginInvoke((Action)(() => { handler(obj, e); }));
            }
        }
        #endregion

        #region VisualTree extensions
        /// <summary>
        /// Returns list of children which derives from a given class.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj"></param>
        /// <returns></returns>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            // Lazy depth-first pre-order walk. The is test includes derived types, depObj itself
            // is never returned, and a null depObj yields nothing.
            if (depObj != null)
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Finds visual child in a given object.
        /// </summary>
        /// <typeparam name="childItem"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            // Returns the first match of that walk, or null; enumeration stops at the first hit.
            foreach (childItem child in FindVisualChildren<childItem>(obj))
            {
                return child;
            }

            return null;
        }

        /// <summary>
        /// Find specific DataGridCell from DataGrid control, based on the row and column indexes.
        /// </summary>
        /// <param name="dataGrid"></param>
        /// <param name="rowContainer"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public static DataGridCell GetCell(this DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                // A row whose template has not been applied yet has no cells presenter;
                // ApplyTemplate builds it so the search can be retried.
                DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                if (presenter == null)
                {
                    rowContainer.ApplyTemplate();
                    presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                }
                if (presenter != null)
                {
                    // Cells of columns not yet generated give null; scrolling the column into view
                    // and asking again covers that. column must be a valid index into Columns on
                    // that path.
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    if (cell == null)
                    {
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            // Null when rowContainer is null, as for rows without a generated container;
            // FocusToRow then focuses nothing.
            return null;
        }

        /// <summary>
        /// Focus on DataGridRow, using row view model reference.
        /// 
        /// See Usage: http://stackoverflow.com/questions/8769608/
        /// </summary>
        /// <param name="dataGrid"></param>
        /// <param name="rowViewModel"></param>
        public static void FocusToRow(this DataGrid dataGrid, object rowViewModel)
        {
            // GET DataGridRowSource by using ItemContainerGenerator.ContainerFromItem()
            DataGridRow rowSource = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(rowViewModel);

            // use my helpers to get DataGrid cell
            DataGridCell cell = dataGrid.GetCell(rowSource, 0);

            // focus on cell
            cell?.Focus();
        }

        /// <summary>
        /// Focus on DataGridRow, using row of index, most likely you would have used this method with DataGridRowSource.Header.
        /// 
        /// See Usage: http://stackoverflow.com/questions/8769608/
        /// </summary>
        /// <param name="dataGrid"></param>
        /// <param name="rowIndex"></param>
        public static void FocusToRow(this DataGrid dataGrid, int rowIndex)
        {
            // GET DataGridRowSource by using ItemContainerGenerator.ContainerFromIndex(row header number)
            DataGridRow rowSource = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);

            // use my helpers to get DataGrid cell
            DataGridCell cell = dataGrid.GetCell(rowSource, 0);

            // focus on cell
            cell?.Focus();
        }
        #endregion
    }
}
