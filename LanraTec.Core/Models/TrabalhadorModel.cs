/*
 * A bindable worker profile that is also deserialized from the worker endpoint. Every stored field
 * is set through SetProperty, while the display strings, the commands and IsCompleted are marked
 * JsonIgnore so they stay out of serialized output. Two commands let the user pick a gender from a
 * dialog and a birth date from a date prompt, and they write the choice back to Genero and
 * Nascimento.
 */
using System;
using SyraDor.MVVM.Core.Models;
using MvvmCross.Commands;
using SyraDor.MVVM.Core.ViewModels.Dialogs;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace LanraTec.Core.Models
{
    public class TrabalhadorModel : BaseMVVMModel
    {
        private string _trabalhadorId;
        private DateTime _dataCriacao;
        private DateTime _dataAlteracao;
        private string _cpf;
        private string _nome;
        private string _matricula;
        private string _cracha;
        private string _email;
        /// <summary>
        /// Celular is stored as a long, which PhoneToLongConverter can format as a masked phone
        /// number.
        /// </summary>
        private long _celular;
        private DateTime _nascimento;
        /// <summary>
        /// StepsModel reads Altura as the height for its estimates, and there a value of 0 means it
        /// is unset.
        /// </summary>
        private double _altura;
        private double _circunferencia;
        private string _genero;


        public string TrabalhadorId
        {
            get => _trabalhadorId;
            set => SetProperty(ref _trabalhadorId, value);
        }
        public DateTime DataCriacao
        {
            get => _dataCriacao;
            set => SetProperty(ref _dataCriacao, value);
        }
        public DateTime DataAlteracao
        {
            get => _dataAlteracao;
            set => SetProperty(ref _dataAlteracao, value);
        }
        public string Cpf
        {
            get => _cpf;
            set => SetProperty(ref _cpf, value);
        }
        public string Nome
        {
            get => _nome;
            set => SetProperty(ref _nome, value);
        }
        public string Matricula
        {
            get => _matricula;
            set => SetProperty(ref _matricula, value);
        }
        public string Cracha
        {
            get => _cracha;
            set => SetProperty(ref _cracha, value);
        }
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }
        public long Celular
        {
            get => _celular;
            set => SetProperty(ref _celular, value);
        }
        public DateTime Nascimento
        {
            get => _nascimento;
            set => SetProperty(ref _nascimento, value);
        }
        public double Altura
        {
            get => _altura;
            set => SetProperty(ref _altura, value);
        }
        [JsonIgnore]
        public string AlturaDescription
        {
            // For example, an Altura of 175 gives "175 cm".
            get => $"{Altura} cm";
        }
        public double Circunferencia
        {
            get => _circunferencia;
            set => SetProperty(ref _circunferencia, value);
        }
        [JsonIgnore]
        public string CircunferenciaDescription
        {
            get => $"{Circunferencia} cm";
        }
        public string Genero
        {
            get => _genero;
            set => SetProperty(ref _genero, value);
        }

        /// <summary>
        /// Command creation is wrapped so that a failure leaves the commands null instead of
        /// aborting construction.
        /// </summary>
        public TrabalhadorModel()
        {
            try
            {
                SelectGenderCommand = new MvxAsyncCommand(SelectGenderCommandExecute);
                SelectBirthDateCommand = new MvxAsyncCommand(SelectBirthDateCommandExecute);
            }
            catch
            {
            }
        }

        [JsonIgnore]
        public IMvxAsyncCommand SelectGenderCommand { get; private set; }
        [JsonIgnore]
        public IMvxAsyncCommand SelectBirthDateCommand { get; private set; }
        [JsonIgnore]
        public bool IsCompleted
        {
            get
            {
                // Matricula and Cracha are optional; every other field must be non-empty or
                // non-zero, and a birth date equal to default(DateTime) counts as missing.
                return !string.IsNullOrEmpty(Cpf)
                    && !string.IsNullOrEmpty(Nome)
                    && !string.IsNullOrEmpty(Email)
                    && Celular != 0
                    && Nascimento != default(DateTime)
                    && Altura != 0
                    && Circunferencia != 0
                    && !string.IsNullOrEmpty(Genero);
            }
        }

        #region ICommand
        private async System.Threading.Tasks.Task SelectGenderCommandExecute()
        {
            // StepsModel compares Genero against these strings, and only "Masculino" and
            // "Feminino" change its estimates.
            List<object> genders = new List<object> {
                "Masculino",
                "Feminino",
                "Outro",
                "Não informado"
            };
            // The list is handed to GenericDialogViewModel, and the choice comes back as an
            // object.
            object dialogResult = await NavigationService?.Navigate<GenericDialogViewModel, List<object>, object>(genders);

            // A null result leaves Genero unchanged, and so does any result that is not a string.
            if (dialogResult != null)
            {
                switch (dialogResult)
                {
                    case string selectedItem:
                        Genero = selectedItem;
                        break;

                    default:
                        break;
                }
            }
        }
        private async System.Threading.Tasks.Task SelectBirthDateCommandExecute()
        {
            // The prompt starts at the stored birth date, or at twenty years before now while
            // Nascimento is still DateTime.MinValue, the default.
            var dateResult = await UserDialogs?.DatePromptAsync("Selecione a sua Data de Nascimento", Nascimento != DateTime.MinValue ? Nascimento : DateTime.Now.AddYears(-20));
            // Only a confirmed prompt writes the date; a null result or a cancel leaves Nascimento
            // as it was.
            if (dateResult?.Ok == true)
            {
                Nascimento = dateResult.SelectedDate;
            }
        }
        #endregion
    }
}
