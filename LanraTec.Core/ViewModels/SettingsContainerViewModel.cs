/*
 * Adds no state or commands beyond BaseViewModel.
 */
using SyraDor.MVVM.Core.ViewModels;

namespace LanraTec.Core.ViewModels
{
    public class SettingsContainerViewModel : BaseViewModel
    {
        public SettingsContainerViewModel()
        {
        }
    }
}
