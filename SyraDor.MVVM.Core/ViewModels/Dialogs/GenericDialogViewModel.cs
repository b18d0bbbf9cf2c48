/*
 * Shows a searchable list of objects passed in as the navigation parameter and closes with the one
 * the user picks as its result.
 */
using SyraDor.MVVM.Core.ViewModels;
using SyraDor.Standard.ExtensionMethods;
using MvvmCross.Commands;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SyraDor.MVVM.Core.ViewModels.Dialogs
{
    public class GenericDialogViewModel : BaseViewModel<List<object>, object>
    {

        private List<object> _list;

        /// <summary>
        /// Filters on each read by case-insensitive substring match on each item's description,
        /// e.g. Search "ab" keeps "Cabo" and an empty Search keeps all; Prepare must have set the
        /// list first.
        /// </summary>
        public List<object> List { get => _list.Where(p => p.GetDescription().ToLower().Contains(Search.ToLower())).ToList(); set => SetProperty(ref _list, value); }


        private string _search = string.Empty;
        /// <summary>
        /// Raises List so bindings re-read the filtered result.
        /// </summary>
        public string Search { get => _search; set { SetProperty(ref _search, value); RaisePropertyChanged("List"); } }
        public IMvxAsyncCommand<object> SelectItemCommand { get; private set; }

        public override void Prepare(List<object> parameter)
        {
            List = parameter;

        }
        public GenericDialogViewModel() : base()
        {

            SelectItemCommand = new MvxAsyncCommand<object>(SelectItemCommandExecute);
        }
        private async Task SelectItemCommandExecute(object obj)
        {
            await NavigationService.Close(this, obj);
        }
    }

}
