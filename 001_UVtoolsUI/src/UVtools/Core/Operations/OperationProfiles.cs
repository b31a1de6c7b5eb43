using System.Text.Json;
using System.Text.Json.Nodes;

namespace UVtools.Core.Operations;

/// <summary>
/// The saved profiles of every operation, kept as JSON: each operation type's name with the list of its settings.
/// </summary>
public static class OperationProfiles
{
    public static string FilePath { get; set; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "UVtools", "operation-profiles.json");

    private static JsonObject? _profiles;

    private static JsonObject Profiles => _profiles ??= File.Exists(FilePath)
        ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject ?? new JsonObject()
        : new JsonObject();

    /// <summary>
    /// The saved profiles of an operation type.
    /// </summary>
    public static List<Operation> GetProfiles(Type operationType) =>
        Profiles[operationType.Name] is JsonArray array
            ? array.Select(node => (Operation)node.Deserialize(operationType)!).ToList()
            : [];

    /// <summary>
    /// Saves the operation's settings under <paramref name="name"/>, replacing a profile of that name.
    /// </summary>
    public static void Save(Operation operation, string name)
    {
        operation.ProfileName = name;
        Remove(operation.GetType(), name);
        if (Profiles[operation.GetType().Name] is not JsonArray array) Profiles[operation.GetType().Name] = array = new JsonArray();
        array.Add(JsonSerializer.SerializeToNode(operation, operation.GetType()));
        Write();
    }

    public static void Remove(Type operationType, string name)
    {
        if (Profiles[operationType.Name] is not JsonArray array) return;
        foreach (var node in array.Where(node => node?["ProfileName"]?.GetValue<string>() == name).ToList()) array.Remove(node);
        Write();
    }

    private static void Write()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, Profiles.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    }
}
