/*
 * Posts one body-composition metric to the API's metrica endpoint and reports the outcome as a
 * boolean instead of throwing.
 */
using System.Net;
using System.Threading.Tasks;

using Flurl.Http;

using LanraTec.Core.Interfaces.Services;
using LanraTec.Core.Models;

namespace LanraTec.Core.Services
{
    public class MetricaService : BaseService, IMetricaService
    {
        public async Task<bool> Add(MetricaModel metrica)
        {
            try
			{
                using (var client = new Flurl.Http.FlurlClient(BASE_URL))
				{
					// An anonymous object picks the fields to send; the global serializer set in
					// BaseService camel-cases their names and leaves out null values.
					var response = await client.Request("/metrica/").PostJsonAsync(new
                    {
                        metrica.DataCriacao,
                        metrica.DataAlteracao,
                        metrica.Metricaid,
                        metrica.Cpf,
                        metrica.DataMetrica,
                        metrica.Balanca,
                        metrica.Peso,
                        metrica.TaxaMusculo,
                        metrica.TeorAgua,
                        metrica.MassaOssea,
                        metrica.TaxaMetabolicaBasal,
                        metrica.PorcentagemProteina,
                        metrica.IdadeCorporea,
                        metrica.IndiceGorduraVisceral,
                        metrica.TaxaGorduraSubcutanea,
                        metrica.GorduraCorporal,
                        metrica.IndiceMassaCorporal,
                        metrica.TaxaGorduraCorporal
                    });

					// Only 200 counts as success, so another 2xx code such as 201 gives false;
					// non-success codes make Flurl throw, which the catch also turns into false.
					return response.StatusCode == HttpStatusCode.OK;
				}
			}
            catch
            {
                return false;
            }
        }
    }
}
