/*
 * Requires a CPF that is present, contains the 000.000.000-00 digit pattern with optional
 * punctuation, and passes RegexValidators.ValidateCPF, adding a 'cpf' failure when that check
 * fails.
 */
using FluentValidation;

using SyraDor.Standard.Utils;

using LanraTec.Core.Models;

namespace LanraTec.Core.Validators
{
    public class LoginValidator : AbstractValidator<TrabalhadorModel>
    {
        public LoginValidator()
        {
            RuleFor(t => t.Cpf).NotEmpty().Matches("[0-9]{3}\\.?[0-9]{3}\\.?[0-9]{3}\\-?[0-9]{2}").Custom((cpf, context) =>
                {
                    var isValid = RegexValidators.ValidateCPF(cpf);

                    if (!isValid)
                    {
                        context.AddFailure("cpf", "'CPF' inválido");
                    }
                });
        }
    }
}
