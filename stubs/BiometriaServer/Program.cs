// Stand-in for the biometria API and the event registry: dotnet run --project stubs/BiometriaServer -- --urls http://127.0.0.1:5080
LanraTec.StandIns.BiometriaServer.BiometriaApi.Build(args, new LanraTec.StandIns.BiometriaServer.BiometriaStore()).Run();
