// Plain stand-in for a Hadoop cluster, not Hadoop itself: it answers the few web queries that
// BigDataVerifier sends to an HDFS NameNode and a YARN ResourceManager, on every port it listens on.
// --nodes N (3 by default) sets how many live data nodes and node managers it reports.
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
int nodes = app.Configuration.GetValue("nodes", 3);
// No naming policy, so the field names keep the case that the program reads.
var jsonOptions = new JsonSerializerOptions();

app.MapGet("/", () => Results.Text("Hadoop stand-in"));
app.MapGet("/jmx", (string? qry) =>
{
    object[] beans = qry switch
    {
        "Hadoop:service=NameNode,name=NameNodeInfo" =>
        [
            new
            {
                SoftwareVersion = "stand-in",
                Version = "stand-in",
                BlockPoolId = "BP-stand-in",
                ClusterId = "CID-stand-in",
                // A JSON string holding an object with one key per live data node.
                LiveNodes = JsonSerializer.Serialize(Enumerable.Range(1, nodes).ToDictionary(i => $"datanode{i}:9866", i => new { infoAddr = $"datanode{i}:9864" }))
            }
        ],
        "Hadoop:service=ResourceManager,name=RMNMInfo" =>
        [
            // A JSON string holding an array with one element per node manager.
            new { LiveNodeManagers = JsonSerializer.Serialize(Enumerable.Range(1, nodes).Select(i => new { HostName = $"nodemanager{i}", State = "RUNNING" })) }
        ],
        _ => []
    };
    return Results.Json(new { beans }, jsonOptions);
});

app.Run();
