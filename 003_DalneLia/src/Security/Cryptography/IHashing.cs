using System;

namespace DalneLia.Security.Cryptography
{
    public interface IHashing
    {
        /// <summary>Raised with the hex SHA-256 when GetHashAsync has finished.</summary>
        event Action<string> ComputeHashDone;

        /// <summary>Raised with the percentage done while hashing.</summary>
        event Action<int> HashingProgress;

        /// <summary>Returns the hex SHA-256 of the target.</summary>
        string ComputeHash(string target);

        /// <summary>Hashes the target in the background and raises ComputeHashDone.</summary>
        void GetHashAsync(string target);
    }
}
