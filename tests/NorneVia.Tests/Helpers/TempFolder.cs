/*
 * Creates and removes scratch folders for tests. Each folder sits in a shared subfolder of the
 * system temp path and is named by a new GUID written as 32 hex digits without hyphens. Deletion
 * ignores IOException, so a file still in use does not fail the test.
 */
namespace NorneVia.Tests.Helpers;

public static class TempFolder
{
    public static string Create()
    {
        var folder = Path.Combine(Path.GetTempPath(), "nornevia-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static void Delete(string folder)
    {
        try { Directory.Delete(folder, recursive: true); }
        catch (IOException) { }
    }
}
