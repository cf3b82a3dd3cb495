using Microsoft.Extensions.Logging;

namespace BRIMERIO.Application.UseCase;

/// <summary>
/// Deletes the result files of one directory that were last written before a cutoff.
/// </summary>
internal static class ResultFileCleanup
{
    /// <summary>
    /// A file that cannot be deleted is logged and left for the next run, so one locked file does
    /// not stop the cleanup.
    /// </summary>
    public static int DeleteOlderThan(string directory, DateTime cutoff, ILogger logger)
    {
        if (!Directory.Exists(directory))
        {
            return 0;
        }

        var deleted = 0;
        foreach (var file in Directory.EnumerateFiles(directory))
        {
            if (File.GetLastWriteTime(file) >= cutoff)
            {
                continue;
            }

            try
            {
                File.Delete(file);
                deleted++;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                logger.LogWarning("Cleanup could not delete {file}: {error}", file, ex.Message);
            }
        }

        return deleted;
    }
}
