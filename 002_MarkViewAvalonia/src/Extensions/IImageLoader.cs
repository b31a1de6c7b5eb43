using System.Threading;
using System.Threading.Tasks;

using Avalonia.Media;

namespace MarkView.Avalonia.Extensions;

/// <summary>
/// Loads an image from a document image URL. Implementations decide which URLs they can
/// serve via <see cref="CanLoad"/>.
/// </summary>
public interface IImageLoader
{
    /// <summary>True when this loader can handle <paramref name="url"/>.</summary>
    bool CanLoad(string url);

    /// <summary>
    /// Loads the image from <paramref name="url"/>.
    /// </summary>
    Task<IImage> LoadAsync(string url, CancellationToken cancellationToken = default);
}
