using System.Security.Cryptography;
using System.Text;

namespace CryptoGame.Maui.Services;

/// <summary>
/// Block hashing shared by the miner and the server: SHA-256 over the challenge values, the nonce,
/// miner id and user data, as lowercase hex.
/// </summary>
public static class Hashing
{
    public static string ComputeHash(
        int index,
        string previousHash,
        long timestampUnixMs,
        long nonce,
        string minerId,
        string userData,
        string seed)
    {
        var input = $"{index}|{previousHash}|{timestampUnixMs}|{nonce}|{minerId}|{userData}|{seed}";
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(input));
        return Convert.ToHexStringLower(bytes);
    }

    /// <summary>
    /// A hash meets the difficulty when it starts with that many '0' characters.
    /// </summary>
    public static bool IsValidHash(string hash, int difficulty)
    {
        return hash.StartsWith(new string('0', Math.Max(0, difficulty)), StringComparison.Ordinal);
    }
}
