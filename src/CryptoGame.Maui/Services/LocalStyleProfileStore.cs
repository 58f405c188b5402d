/*
 * Saves and loads each account's list of LocalStyleProfile objects as indented JSON in the app
 * data directory, one file per sanitised account name. LoadLibrary reads the list file first. Only
 * if that file is absent does it fall back to an older file that holds a single profile. Load and
 * Save are single-profile wrappers over LoadLibrary and SaveLibrary. Read and write failures are
 * swallowed, so callers get an empty list or a silent no-op instead of an exception.
 */
using CryptoGame.Maui.Models;
using System.Text.Json;

namespace CryptoGame.Maui.Services;

public sealed class LocalStyleProfileStore
{
    public LocalStyleProfile? Load(string accountName)
    {
        // Returns the profile with the latest UpdatedAt, or null if the library is empty.
        return LoadLibrary(accountName)
            .OrderByDescending(static profile => profile.UpdatedAt)
            .FirstOrDefault();
    }

    public void Save(string accountName, LocalStyleProfile profile)
    {
        // Overwrites the whole library with this one profile, so any other saved profiles are
        // dropped.
        SaveLibrary(accountName, [profile]);
    }

    public List<LocalStyleProfile> LoadLibrary(string accountName)
    {
        var filePath = GetLibraryPath(accountName);
        if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
        {
            try
            {
                var json = File.ReadAllText(filePath);
                return JsonSerializer.Deserialize<List<LocalStyleProfile>>(json) ?? [];
            }
            catch
            {
                // A list file that exists but fails to parse yields an empty list, without falling
                // back to the single-profile file.
                return [];
            }
        }

        var legacyPath = GetLegacyPath(accountName);
        if (!string.IsNullOrWhiteSpace(legacyPath) && File.Exists(legacyPath))
        {
            try
            {
                var json = File.ReadAllText(legacyPath);
                var legacy = JsonSerializer.Deserialize<LocalStyleProfile>(json);
                if (legacy is not null)
                {
                    // A weight of 0 in the single-profile file becomes 100, so that profile
                    // carries full weight.
                    legacy.WeightPercent = legacy.WeightPercent == 0 ? 100 : legacy.WeightPercent;
                    return [legacy];
                }
            }
            catch
            {
            }
        }

        return [];
    }

    public void SaveLibrary(string accountName, IEnumerable<LocalStyleProfile> profiles)
    {
        var filePath = GetLibraryPath(accountName);
        if (string.IsNullOrWhiteSpace(filePath))
        {
            return;
        }

        try
        {
            // Writes the whole sequence and replaces the previous file contents.
            var json = JsonSerializer.Serialize(profiles, new JsonSerializerOptions
            {
                WriteIndented = true
            });
            File.WriteAllText(filePath, json);
        }
        catch
        {
        }
    }

    private static string GetLibraryPath(string accountName)
    {
        var safeName = GetSafeName(accountName);
        var fileName = $"style_library_{safeName}.json";
        return Path.Combine(FileSystem.AppDataDirectory, fileName);
    }

    private static string GetLegacyPath(string accountName)
    {
        var safeName = GetSafeName(accountName);
        var fileName = $"style_{safeName}.json";
        return Path.Combine(FileSystem.AppDataDirectory, fileName);
    }

    private static string GetSafeName(string accountName)
    {
        if (string.IsNullOrWhiteSpace(accountName))
        {
            return "local";
        }

        // Keeps only lowercase letters and digits, so " Alice_Smith! " becomes "alicesmith". Names
        // such as "A-B" and "ab" therefore share a file.
        var safe = new string(accountName.Trim().ToLowerInvariant().Where(char.IsLetterOrDigit).ToArray());
        // A name with no letters or digits, such as "!!!", falls back to "local".
        return string.IsNullOrWhiteSpace(safe) ? "local" : safe;
    }
}
