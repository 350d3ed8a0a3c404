// Stand-in for the DalviTra poem content server: listens on the address given (default below).
var server = PoemServer.PoemServer.Start(args.FirstOrDefault() ?? "http://127.0.0.1:5080/");
Console.WriteLine("poem server on " + server.Address);
Thread.Sleep(Timeout.Infinite);
