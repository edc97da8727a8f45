namespace NorneVia.Api;

/// <summary>Marker type of the shared German UI texts in Resources/SharedResource.resx.</summary>
public sealed class SharedResource
{
}
