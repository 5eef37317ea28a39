/*
 * Computes the SHA-256 of a string's UTF-8 bytes as 64 lowercase hex characters. The bytes are
 * streamed from memory in 4 KB chunks, and HashingProgress is raised whenever the whole-number
 * percentage changes. GetHashAsync runs the same work on a task and reports the hash through
 * ComputeHashDone.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace DalneLia.Security.Cryptography
{
    /// <inheritdoc/>
    public class StringSHA256HComputer : IHashing
    {
        /// <inheritdoc/>
        public event Action<string> ComputeHashDone;

        /// <inheritdoc/>
        public event Action<int> HashingProgress;

        /// <inheritdoc/>
        public virtual string ComputeHash(string target)
        {
            var ret = "";
            // The UTF-8 byte count, not the character count, is the denominator; "é" counts as 2
            // bytes.
            var targetSize = System.Text.Encoding.UTF8.GetByteCount(target);
            using (Stream inputStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(target)))
            {
                var readLen = 0;
                long totalSizeRead = 0;
                var currentProgress = 0;
                var lastProgress = 0;
                var inputBuffer = new byte[4 * 1024];

                using (var shaAlg = SHA256.Create())
                {
                    do
                    {
                        // The final read returns 0 bytes, which ends the loop after an empty
                        // TransformBlock.
                        readLen = inputStream.Read(inputBuffer, 0, inputBuffer.Length);
                        shaAlg.TransformBlock(inputBuffer, 0, readLen, null, 0); // ref doc : https://msdn.microsoft.com/en-us/library/system.security.cryptography.hashalgorithm.transformblock%28v=vs.110%29.aspx
                        totalSizeRead += readLen;

                        lastProgress = currentProgress;
                        // Example: a 10240-byte string gives 4096/10240 = 40 after the first
                        // chunk, then 80, then 100.
                        currentProgress = (int)(((double)totalSizeRead / targetSize) * 100); // Hashing Progress;

                        // Reports only when the percentage differs from the previous pass.
                        if (lastProgress != currentProgress)
                        {
                            HashingProgress?.Invoke(currentProgress); // For Computer Progress Usage
                        }
                    } while (readLen != default);

                    // An empty final block completes the hash after all bytes went through
                    // TransformBlock.
                    shaAlg.TransformFinalBlock(inputBuffer, 0, 0);
                    // Dashes from BitConverter are removed and letters lowercased.
                    ret = BitConverter.ToString(shaAlg.Hash).Replace("-", string.Empty).ToLower();
                }
            }

            return ret;
        }
        /// <inheritdoc/>
        public void GetHashAsync(string target)
        {
            // Exceptions from ComputeHash stay in the task, and ComputeHashDone is not raised
            // then.
            Task.Factory.StartNew(() =>
            {
                ComputeHashDone?.Invoke(ComputeHash(target));
            });
        }
    }
}
