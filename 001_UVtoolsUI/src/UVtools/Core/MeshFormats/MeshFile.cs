using System.Numerics;

namespace UVtools.Core.MeshFormats;

/// <summary>
/// A mesh file kind the layers can be exported to.
/// </summary>
/// <param name="Description">Its name for the file pickers.</param>
/// <param name="Extension">Its extension, without the dot.</param>
public sealed record MeshFile(string Description, string Extension)
{
    public static readonly MeshFile BinaryStl = new("Binary STL", "stl");

    public static readonly MeshFile[] AvailableMeshFiles = [BinaryStl];

    /// <summary>
    /// Writes triangles, three corners each, counter-clockwise seen from outside, as binary STL.
    /// </summary>
    public static void WriteBinaryStl(string filePath, IReadOnlyList<Vector3> corners)
    {
        using var writer = new BinaryWriter(File.Create(filePath));
        writer.Write(new byte[80]);
        writer.Write((uint)(corners.Count / 3));
        for (int i = 0; i < corners.Count; i += 3)
        {
            var normal = Vector3.Normalize(Vector3.Cross(corners[i + 1] - corners[i], corners[i + 2] - corners[i]));
            foreach (var vector in (Vector3[])[normal, corners[i], corners[i + 1], corners[i + 2]])
            {
                writer.Write(vector.X);
                writer.Write(vector.Y);
                writer.Write(vector.Z);
            }

            writer.Write((ushort)0);
        }
    }
}
