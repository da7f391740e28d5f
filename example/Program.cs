// The host's part: builds the environment, runs the 10.1 agent's dump, writes dump.json and reports to stderr.
// Usage: example "<connection string>" <plesk folder> <output folder> [--for-conflicts]
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using psa101dumpagent;
using psadumpagent;

var dumpEnv = new DumpEnv(args[0], args[1]);
dumpEnv.Params.ForConflicts = args.Contains("--for-conflicts");
Directory.CreateDirectory(args[2]);
var dumpAgent = new Psa101DumpAgent(dumpEnv, new FileNameStructureCreator(args[2]));
var options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
options.Converters.Add(new JsonStringEnumConverter());
File.WriteAllText(Path.Combine(args[2], "dump.json"), JsonSerializer.Serialize(dumpAgent.dump(), options));
foreach (var warning in dumpEnv.Warnings)
{
    Console.Error.WriteLine("warning: " + warning);
}
foreach (var error in dumpEnv.Errors)
{
    Console.Error.WriteLine("error: " + error);
}
