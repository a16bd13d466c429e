// Stand-in for the company's web server and its database. Listens on http://localhost:5080 (the
// address mSettings defaults to; --urls overrides it, loopback only) and reads operator commands
// from stdin: "issue ID_BOOKING" issues a paid booking's code. It stops at the end of stdin.
using System;

using Microsoft.Extensions.Configuration;

string url = new ConfigurationBuilder().AddCommandLine(args).Build()["urls"] ?? "http://localhost:5080";
using (var server = WebServer.Server.Start(url, Console.Out))
{
    Console.WriteLine("Web server stand-in listening on " + server.Url + ". Command: issue ID_BOOKING");
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "issue")
            Console.WriteLine(server.Issue(words[1]));
        else if (words.Length > 0)
            Console.WriteLine("Unknown command. Command: issue ID_BOOKING");
    }
}
