/*
 * A registration record returned by the event service's lookup by CPF, with every field, including
 * dates and phone numbers, kept as a string.
 */
using Newtonsoft.Json;

namespace LanraTec.Core.Models
{
    public class UserEventModel
    {
        public string Nome { get; set; }
        public string Nome_Visivel_Na_Credencial { get; set; }
        /// <summary>
        /// The JsonProperty attribute binds Nascimento to the key spelled in the attribute rather
        /// than to the property name, so renaming the property does not change that key.
        /// </summary>
        [JsonProperty("Nascimwento")]
        public string Nascimento { get; set; }
        public string Empresa { get; set; }
        public string Cnpj { get; set; }
        public string Porte_Empresa { get; set; }
        public string Cargo { get; set; }
        public string Cpf { get; set; }
        public string Email_1 { get; set; }
        public string Email_2 { get; set; }
        public string Cep { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string UF { get; set; }
        public string Fone { get; set; }
        public string Celular { get; set; }
        public string Sexo { get; set; }
        public string Fumante { get; set; }
        public string Esporte { get; set; }
    }
}
