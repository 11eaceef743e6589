// Stand-in for the GradskoOko server: the start. Listens on http://127.0.0.1:5080 unless --urls says otherwise.
GradskoOkoServer.ServerApp.Create(args).Run();
