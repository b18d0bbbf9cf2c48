/*
 * Wraps a reference-type model with a selection flag; both raise change notifications through
 * SetProperty, so bound lists can show and flip selection.
 */
namespace SyraDor.MVVM.Core.Models
{
    public class SelectableModel<T>: BaseMVVMModel where T : class
    {
        #region Fields

        T _model;
        bool _isSelected;

        #endregion

        #region Properties

        public T Model { get => _model; set => SetProperty(ref _model, value); }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        #endregion

        #region Constructor

        public SelectableModel()
        {
        }

        /// <summary>
        /// Assigns through the properties, so construction also raises change notifications;
        /// selection defaults to false.
        /// </summary>
        public SelectableModel(T model, bool isSelected = false)
        {
            Model = model;
            IsSelected = isSelected;
        }

        #endregion

        #region Methods
        public void ToggleSelected()
        {
            IsSelected = !IsSelected;
        }
        #endregion
    }
}
