namespace UVtools.Core.Objects;

/// <summary>
/// The exposures of the layers of one height.
/// </summary>
public class ExposureItem : BindableBase
{
    public float LayerHeight { get; init; }

    public float BottomExposure { get; set => RaiseAndSetIfChanged(ref field, value); }

    public float Exposure { get; set => RaiseAndSetIfChanged(ref field, value); }
}
