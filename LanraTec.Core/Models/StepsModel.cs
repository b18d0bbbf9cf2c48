/*
 * Holds a step count for a period together with figures derived for display: the percentage of a
 * fixed 10000-step goal, an estimated calorie burn and an estimated distance. Both estimates read
 * the worker's gender and height from GlobalConfiguration.Trabalhador, so it must be set before
 * Calories or Distance is read. Both also use a stride of 0.415 times the height.
 */
using System;

using LanraTec.Core.Configurations;
using LanraTec.Core.Configurations.Enumerations;
using LanraTec.Core.Helpers;

namespace LanraTec.Core.Models
{
    public class StepsModel
    {
        public long Steps { get; set; }
        public DateTime? DateObtained { get; set; }
        public DateTime DateFragment { get; set; }
        public string Identifier { get; set; }
        public long StepsGoal => 10000;
        /// <summary>
        /// For example, 2500 steps give 25 here and 0.25 in StepsPercent2; both go past 100 and 1
        /// once the goal is exceeded.
        /// </summary>
        public float StepsPercent => Steps * 100f / StepsGoal;
        public float StepsPercent2 => StepsPercent / 100;
        public string StepsDescription => $"{Steps} / {StepsGoal}";
        public string Calories
        {
            get
            {
                // Zero steps short-circuit to the literal "0.0", whereas computed values use the
                // "0.##" format and drop trailing zeros.
                if(Steps == 0) return "0.0";

                // Gender is matched exactly against two of the strings offered by
                // TrabalhadorModel's picker; "Outro", "Não informado" or null fall through to the
                // default of 70 kg and height 175.
                if (GlobalConfiguration.Trabalhador.Genero == "Masculino")
                {
                    //- Homem: 
                    var pesoHomem = 70; //KG
                    // A height of 0 means it is unset, and it is replaced by 175 here and by 165
                    // in the "Feminino" branch.
                    var altura = GlobalConfiguration.Trabalhador.Altura == 0 ? 175 : GlobalConfiguration.Trabalhador.Altura;
                    return CalculateCaloriesBurned(pesoHomem, altura)
                        .ToString("0.##");
                }
                else if (GlobalConfiguration.Trabalhador.Genero == "Feminino")
                {
                    //- Mulher: 
                    var pesoMulher = 60; //KG
                    var altura = GlobalConfiguration.Trabalhador.Altura == 0 ? 165 : GlobalConfiguration.Trabalhador.Altura;
                    return CalculateCaloriesBurned(pesoMulher, altura)
                        .ToString("0.##");
                }

                var pesoPadrao = 70; //KG
                var alturaPadrao = GlobalConfiguration.Trabalhador.Altura == 0 ? 175 : GlobalConfiguration.Trabalhador.Altura;
                return CalculateCaloriesBurned(pesoPadrao, alturaPadrao)
                        .ToString("0.##");
            }
        }
        public string Distance
        {
            get
            {
                if (Steps == 0) return "0.0";

                if (GlobalConfiguration.Trabalhador.Genero == "Masculino")
                {
                    //- Homem: 
                    var altura = GlobalConfiguration.Trabalhador.Altura == 0 ? 175 : GlobalConfiguration.Trabalhador.Altura;
                    return CalculateDistance(altura)
                        .ToString("0.##");
                }
                else if (GlobalConfiguration.Trabalhador.Genero == "Feminino")
                {
                    //- Mulher: 
                    var alturaMulher = GlobalConfiguration.Trabalhador.Altura == 0 ? 165 : GlobalConfiguration.Trabalhador.Altura;
                    return CalculateDistance(alturaMulher)
                        .ToString("0.##");
                }

                var alturaPadrao = GlobalConfiguration.Trabalhador.Altura == 0 ? 175 : GlobalConfiguration.Trabalhador.Altura;
                return CalculateDistance(alturaPadrao)
                        .ToString("0.##");
            }
        }
        /// <summary>
        /// Takes the weight times 2.2 and divides 160934.4 by the stride, then returns steps times
        /// 0.57 × that weight / that quotient. With weight 70 and height 175, the stride is 72.625,
        /// the quotient is about 2216, and 10000 steps give about 396.1.
        /// </summary>
        public double CalculateCaloriesBurned(double weight, double height)
        {
            // Converte peso kg para libras
            var pesoLibra = weight * 2.2;
            var fatorDeGasto = 0.57;

            var alturaMetros = height * 0.415;

            var milhas = 160934.4 / alturaMetros;
            // Calorias por milha = Fator de Gasto x Peso(libras) / Milhas 
            var caloriasPorMilha = fatorDeGasto * pesoLibra / milhas;

            var calorias = Steps * caloriasPorMilha;

            return calorias;
        }

        /// <summary>
        /// Returns steps × stride / 100000, so 10000 steps at height 175 give 7.2625, which is
        /// shown as "7.26".
        /// </summary>
        public double CalculateDistance(double height)
        {
            var alturaMetros = height * 0.415;

            // Calcula Km
            var km = Steps * alturaMetros / 100000;

            return km;
        }
    }
}
