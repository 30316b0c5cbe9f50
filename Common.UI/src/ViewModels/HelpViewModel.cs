/*
 * Provides one shared help view model that holds a title and content for display. Instance creates
 * it on first access. Once a presenter is attached, closing that presenter drops the shared
 * instance, so the next access starts with an empty title and content. InstanceExists lets callers
 * check for an open help view without creating one.
 */
using Common.UI.MVVM;
using System;
namespace Common.UI.ViewModels
{
    public class HelpViewModel : ViewModelBase
    {
        private HelpViewModel()
        {
        }

        private void Presenter_Closed(object sender, EventArgs e)
        {
            _instance = null;
        }

        private static HelpViewModel _instance;
        public static HelpViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HelpViewModel();
                }
                return _instance;
            }
        }

        public static bool InstanceExists
        {
            get { return _instance != null; }
        }

        private string _title = string.Empty;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private string _content = string.Empty;
        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        /// <summary>
        /// Subscribes only when a presenter is set. Without one, the cached instance stays until a
        /// presenter is attached and closed.
        /// </summary>
        public override void OnSetPresenter()
        {
            if (Presenter != null)
            {
                Presenter.Closed += Presenter_Closed;
            }
        }

        public override string Display
        {
            get { return Title; }
        }
    }
}
