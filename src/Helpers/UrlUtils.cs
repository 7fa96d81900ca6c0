using System.Diagnostics;

namespace CytaVex.Helpers;

public static class UrlUtils
{
    /// <summary>
    /// Hands a path or URL to the operating system's default opener.
    /// </summary>
    public static void OpenUrl(string url)
        => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
}
