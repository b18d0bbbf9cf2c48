/*
 * Checks a sign-up with the same CPF rules as login, plus a required name, phone, birth date and
 * gender, a well-formed e-mail and a bounded height.
 */
using FluentValidation;

using SyraDor.Standard.Utils;

using LanraTec.Core.Models;

namespace LanraTec.Core.Validators
{
    public class SignUpValidator : AbstractValidator<TrabalhadorModel>
    {
        public SignUpValidator()
        {
            RuleFor(t => t.Cpf).NotEmpty().Matches("[0-9]{3}\\.?[0-9]{3}\\.?[0-9]{3}\\-?[0-9]{2}").Custom((cpf, context) => 
            {
                var isValid = RegexValidators.ValidateCPF(cpf);

                if (!isValid)
                {
                    context.AddFailure("cpf", "'CPF' inválido");
                }
            });

            RuleFor(t => t.Nome).NotEmpty();

            RuleFor(t => t.Email).NotEmpty().EmailAddress().WithName("E-Mail");

            RuleFor(t => t.Celular).NotEmpty();

            RuleFor(t => t.Nascimento).NotEmpty();

            // Both bounds are exclusive, so 30 and 250 fail while 31 passes; NotEmpty also rejects
            // a height of 0.
            RuleFor(t => t.Altura).NotEmpty().GreaterThan(30).LessThan(250);

            RuleFor(t => t.Genero).NotEmpty();
        }
    }
}
