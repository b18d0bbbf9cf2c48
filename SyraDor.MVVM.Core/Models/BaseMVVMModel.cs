/*
 * Base model that inherits view-model dialogs, navigation and change notification.
 */
using SyraDor.MVVM.Core.ViewModels;

namespace SyraDor.MVVM.Core.Models
{
    public class BaseMVVMModel : BaseViewModel
    {
        public BaseMVVMModel() : base()
        {

        }
    }
}
