using System.Text.Json;
using UVtools.Core.Objects;

namespace UVtools.Core.Managers;

/// <summary>
/// A resin in the inventory: its bottles and what was printed with it. Volumes in ml, times in seconds.
/// </summary>
public class MaterialItem : BindableBase
{
    public string Name { get; set => RaiseAndSetIfChanged(ref field, value); } = string.Empty;

    public float BottleVolume { get; set => RaiseAndSetIfChanged(ref field, value); } = 1000;

    /// <summary>
    /// The full bottles besides the open one.
    /// </summary>
    public int BottlesInStock { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// What is left in the open bottle.
    /// </summary>
    public float BottleRemaining { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float Consumed { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float PrintTime { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float PrintCount { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// Takes <paramref name="volume"/> from the open bottle, opening the bottles in stock as they empty.
    /// </summary>
    public void Consume(float volume)
    {
        Consumed += volume;
        BottleRemaining -= volume;
        while (BottleRemaining <= 0 && BottlesInStock > 0)
        {
            BottlesInStock--;
            BottleRemaining += BottleVolume;
        }

        BottleRemaining = Math.Max(0, BottleRemaining);
    }

    public override string ToString() => $"{Name} ({BottleRemaining:0.##} / {BottleRemaining + BottlesInStock * BottleVolume:0.##} ml)";
}

/// <summary>
/// The materials inventory, kept as JSON in the user's data folder.
/// </summary>
public class MaterialManager : List<MaterialItem>
{
    public static string FilePath { get; set; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "UVtools", "materials.json");

    public static MaterialManager Instance => field ??= Load();

    private static MaterialManager Load() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<MaterialManager>(File.ReadAllText(FilePath)) ?? [] : [];

    /// <summary>
    /// Reads the inventory again from its file.
    /// </summary>
    public void Reload()
    {
        Clear();
        AddRange(Load());
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, JsonSerializer.Serialize<List<MaterialItem>>(this, new JsonSerializerOptions { WriteIndented = true }));
    }
}
