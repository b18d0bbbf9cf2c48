/*
 * Dialog activity base whose layout is always GenericDialogView, so subclasses only name the view
 * model type.
 */
using SyraDor.MVVM.Core.ViewModels;
using SyraDor.MVVM.Core.ViewModels.Dialogs;

namespace SyraDor.MVVM.Droid.Activities
{
    public abstract class BaseGenericDialogActivity<TViewModel> : BaseActivity<TViewModel>
        where TViewModel : GenericDialogViewModel, IBaseViewModel
    {
        protected override int LayoutResId => Resource.Layout.GenericDialogView;
    }
}
