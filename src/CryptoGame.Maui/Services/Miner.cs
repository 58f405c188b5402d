/*
 * Searches nonces from 0 upward until the hash of the challenge fields, miner id, user data and
 * nonce passes Hashing.IsValidHash at the challenge difficulty, then packs the winning values into
 * a MiningSubmission.
 */
using CryptoGame.Maui.Models;

namespace CryptoGame.Maui.Services;

public static class Miner
{
    public static MiningSubmission Mine(
        MiningChallenge challenge,
        string minerId,
        string userData,
        string clientStyleProfile,
        Action<long>? progress = null,
        CancellationToken cancellationToken = default)
    {
        long nonce = 0;

        // The loop ends only when a valid hash is found or when cancellation throws
        // OperationCanceledException.
        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var hash = Hashing.ComputeHash(
                challenge.Index,
                challenge.PreviousHash,
                challenge.TimestampUnixMs,
                nonce,
                minerId,
                userData,
                challenge.Seed);

            if (Hashing.IsValidHash(hash, challenge.Difficulty))
            {
                return new MiningSubmission
                {
                    Index = challenge.Index,
                    PreviousHash = challenge.PreviousHash,
                    TimestampUnixMs = challenge.TimestampUnixMs,
                    Nonce = nonce,
                    MinerId = minerId,
                    UserData = userData,
                    ClientStyleProfile = clientStyleProfile
                };
            }

            nonce++;

            // Progress fires after every 200,000 tried nonces; after nonces 0 to 199,999 fail, it
            // reports 200000.
            if (nonce % 200_000 == 0)
            {
                progress?.Invoke(nonce);
            }
        }
    }
}
