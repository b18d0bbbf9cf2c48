// Stand-in for the biometria REST API (/biometria/v1/api) and the event registry (/inovacao2019/getezvida.php),
// written from LanraTec.Core's services: workers, pedometer records, body metrics and blood pressure kept in
// memory; registrants of the event read from registrants.json beside the program.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LanraTec.StandIns.BiometriaServer
{
    public class BiometriaStore
    {
        public ConcurrentDictionary<string, JsonObject> Workers { get; } = new ConcurrentDictionary<string, JsonObject>();
        public ConcurrentDictionary<string, JsonObject> PedometerRecords { get; } = new ConcurrentDictionary<string, JsonObject>();
        public ConcurrentQueue<JsonObject> Metrics { get; } = new ConcurrentQueue<JsonObject>();
        public ConcurrentQueue<JsonObject> BloodPressures { get; } = new ConcurrentQueue<JsonObject>();
    }

    public static class BiometriaApi
    {
        public static WebApplication Build(string[] args, BiometriaStore store)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var api = app.MapGroup("/biometria/v1/api");

            api.MapGet("/trabalhador/{cpf}", (string cpf) =>
                store.Workers.TryGetValue(cpf, out var worker) ? Results.Json(worker) : Results.NotFound());

            api.MapPost("/trabalhador/", (JsonObject worker) =>
            {
                store.Workers[(string)worker["cpf"]] = worker;
                return Results.Ok();
            });

            api.MapPost("/pedometros", (JsonArray records) =>
            {
                var created = DateTime.Now;
                var objects = records.OfType<JsonObject>().Select(record => new
                {
                    objetoId = (string)record["originId"],
                    status = store.PedometerRecords.TryAdd((string)record["originId"], record) ? "PROCESSADO" : "DUPLICADO"
                }).ToList();

                return Results.Json(new
                {
                    loteId = Guid.NewGuid().ToString(),
                    dataCriacao = created,
                    dataConclusao = DateTime.Now,
                    objetos = objects,
                    qtdObjetosLote = objects.Count,
                    qtdObjetosProcessados = objects.Count(o => o.status == "PROCESSADO"),
                    status = "CONCLUIDO",
                    tipo = "PEDOMETRO"
                });
            });

            api.MapPost("/pedometro/", (JsonObject record) =>
            {
                store.PedometerRecords.TryAdd((string)record["originId"], record);
                return Results.Ok();
            });

            api.MapPost("/metrica/", (JsonObject metric) =>
            {
                store.Metrics.Enqueue(metric);
                return Results.Ok();
            });

            api.MapPost("/pressao-arterial/", (JsonObject pressure) =>
            {
                store.BloodPressures.Enqueue(pressure);
                return Results.Ok();
            });

            app.MapGet("/inovacao2019/getezvida.php", (string cpf) =>
            {
                var registrants = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "registrants.json"))).AsArray();
                var registrant = registrants.FirstOrDefault(r => (string)r["Cpf"] == cpf);
                return registrant != null ? Results.Json(registrant) : Results.NotFound();
            });

            return app;
        }
    }
}
