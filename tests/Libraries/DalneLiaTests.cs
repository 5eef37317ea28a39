using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DalneLia.Collections;
using DalneLia.Diagnostics;
using DalneLia.ExceptionHelper;
using DalneLia.LandeVan;
using DalneLia.LandeVan.Validator;
using DalneLia.Net;
using DalneLia.Security.Cryptography;
using DalneLia.Timers;
using Xunit;

namespace Security.Tests.Libraries
{
    public class DalneLiaTests
    {
        [Fact]
        public void Retry_WaitsTheWholeIntervalThenReturnsTheFirstSuccess()
        {
            var calls = 0;
            var watch = Stopwatch.StartNew();

            var result = RetryHelper.DoAndRetryWhenFailed(() => ++calls < 2 ? throw new IOException() : "done",
                                                          TimeSpan.FromSeconds(1), 3);

            Assert.Equal("done", result);
            Assert.Equal(2, calls);
            Assert.True(watch.ElapsedMilliseconds >= 950, watch.ElapsedMilliseconds + " ms");
        }

        [Fact]
        public async Task Retry_ThrowsRetryExceptionWithEveryFailureAfterTheLastAttempt()
        {
            var calls = 0;
            var ex = Assert.Throws<RetryException>(() =>
                RetryHelper.DoAndRetryWhenFailed(() => { calls++; throw new IOException(); }, TimeSpan.Zero, 3));
            Assert.Equal(3, calls);
            Assert.Equal(3, ex.Exceptions.Count);

            var asyncEx = await Assert.ThrowsAsync<RetryException>(() =>
                RetryHelper.DoAndRetryWhenFailedAsync(() => Task.FromException(new TimeoutException()), TimeSpan.Zero, 2));
            Assert.Equal(2, asyncEx.Exceptions.Count);
            Assert.All(asyncEx.Exceptions, e => Assert.IsType<TimeoutException>(e));
        }

        [Fact]
        public void ArgumentValidator_RejectsMissingValuesByParameterName()
        {
            var ex = Assert.Throws<ArgumentNullException>(() => ArgumentValidator.NotNull(null, "token"));
            Assert.Equal("token", ex.ParamName);
            Assert.StartsWith("token cannot be null.", ex.Message);
            ArgumentValidator.NotNull(new object(), "token");

            Assert.Equal("a", ArgumentValidator.NotNullOrEmpty("a", "name"));
            Assert.Throws<ArgumentNullException>(() => ArgumentValidator.NotNullOrEmpty("", "name"));
        }

        [Fact]
        public void Casts_AcceptOnlyValuesOfTheTargetType()
        {
            Assert.Equal(42, ArgumentValidator.CastToInt32("42"));
            Assert.Equal("Cannot cast from [x] to Int32.", Assert.Throws<ArgumentException>(() => ArgumentValidator.CastToInt32("x")).Message);
            Assert.Equal(7, ArgumentValidator.CastToInt32WithDefault("x", 7));

            Assert.Equal(DayOfWeek.Friday, GenericArgumentValidator<DayOfWeek>.CastToEnum("friday"));
            Assert.Equal(DayOfWeek.Friday, GenericArgumentValidator<DayOfWeek>.CastToEnum("5"));
            Assert.Throws<ArgumentException>(() => GenericArgumentValidator<DayOfWeek>.CastToEnum("42"));
            Assert.Equal(DayOfWeek.Monday, GenericArgumentValidator<DayOfWeek>.CastToEnumWithDefault("42", DayOfWeek.Monday));
            Assert.Equal(DayOfWeek.Monday, GenericArgumentValidator<DayOfWeek>.CastToEnumWithDefault("someday", DayOfWeek.Monday));
            // Only names count here: a number falls back to the default.
            Assert.Equal(DayOfWeek.Monday, GenericArgumentValidator<DayOfWeek>.CastNameToEnumWithDefault("5", DayOfWeek.Monday));
            Assert.Equal(DayOfWeek.Friday, GenericArgumentValidator<DayOfWeek>.CastNameToEnumWithDefault("Friday", DayOfWeek.Monday));
        }

        [Fact]
        public void Aes_RoundTripsTextAndGivesEmptyForBadInput()
        {
            const string text = "héllo wörld";

            var cipher = AESEncryptorHelper.EncryptBase64(text, "pass");

            Assert.NotEqual(text, cipher);
            Assert.Equal(text, AESEncryptorHelper.DecryptBase64(cipher, "pass"));
            Assert.Equal("", AESEncryptorHelper.DecryptBase64(cipher, "other pass"));
            Assert.Equal("", AESEncryptorHelper.DecryptBase64("not base64!", "pass"));
        }

        [Fact]
        public void Aes_KeyIsSha256AndIvIsMd5OfThePassword()
        {
            using (var aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("pass"));
                aes.IV = MD5.HashData(Encoding.UTF8.GetBytes("pass"));
                var expected = Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes("text"), aes.IV));

                Assert.Equal(expected, AESEncryptorHelper.EncryptBase64("text", "pass"));
            }
        }

        [Fact]
        public async Task FileSha256_HashesInChunksWithProgressAndAsyncEvent()
        {
            var bytes = new byte[200 * 1024];
            new Random(1).NextBytes(bytes);
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            var expected = Convert.ToHexString(SHA256.HashData(bytes)).ToLower();
            var hashing = new FileSHA256Computer();
            var progress = new List<int>();
            hashing.HashingProgress += progress.Add;

            Assert.Equal(expected, hashing.ComputeHash(path));
            Assert.Equal(new[] { 32, 64, 96, 100 }, progress);

            var done = new TaskCompletionSource<string>();
            hashing.ComputeHashDone += done.SetResult;
            hashing.GetHashAsync(path);
            Assert.Equal(expected, await done.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            File.Delete(path);
        }

        [Fact]
        public async Task StringSha256_HashesTheTextWithProgressAndAsyncEvent()
        {
            const string abcHash = "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad";
            var hashing = new StringSHA256HComputer();
            var progress = new List<int>();
            hashing.HashingProgress += progress.Add;

            Assert.Equal(abcHash, hashing.ComputeHash("abc"));
            Assert.Equal(new[] { 100 }, progress);
            // Text beyond ASCII is hashed as its UTF-8 bytes.
            Assert.Equal(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("é"))).ToLower(), hashing.ComputeHash("é"));

            var done = new TaskCompletionSource<string>();
            hashing.ComputeHashDone += done.SetResult;
            hashing.GetHashAsync("abc");
            Assert.Equal(abcHash, await done.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void Rsa_SignatureVerifiesWithThePublicKeyOnlyForTheSignedText()
        {
            using (var rsa = RSA.Create(2048))
            {
                var signer = new RSAEncryptor(rsa.ToXmlString(true));
                var verifier = new RSAEncryptor(rsa.ToXmlString(false));

                var signature = signer.Sign("model=X1;bios=1.02");

                Assert.True(verifier.Verify("model=X1;bios=1.02", signature));
                Assert.False(verifier.Verify("model=X1;bios=1.03", signature));
                Assert.False(verifier.Verify("model=Ä", signer.Sign("model=Ö")));
                Assert.ThrowsAny<CryptographicException>(() => verifier.Sign("text"));
            }
        }

        [Fact]
        public async Task StartProcess_ReturnsExitCodeAndBothOutputs()
        {
            var info = CommonProcessStartInfo.GetRedirectInfoProcessWithSilentMode("sh", "-c \"echo out; echo err >&2; exit 3\"");

            var exitCode = new DotNetProcess().StartProcess(info, out var result);

            Assert.Equal(3, exitCode);
            Assert.Equal("\nStandard Output: out\n\nStandard Error: err\n", result);

            // A child that fills standard error before it writes standard output still ends.
            var noisy = CommonProcessStartInfo.GetRedirectInfoProcessWithSilentMode("sh", "-c \"yes x | head -c 200000 >&2; echo out\"");
            string noisyResult = null;
            Assert.Equal(0, await Task.Run(() => new DotNetProcess().StartProcess(noisy, out noisyResult)).WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.StartsWith("\nStandard Output: out\n", noisyResult);
            await Task.Run(() => new DotNetProcess().StartProcess(noisy, needWaiting: true)).WaitAsync(TimeSpan.FromSeconds(10));
        }

        [Fact]
        public void StartProcess_WaitsForTheEndWhenAsked()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var info = CommonProcessStartInfo.GetRedirectInfoProcessWithSilentMode("sh", $"-c \"sleep 0.3; touch {path}\"");

            new DotNetProcess().StartProcess(info, needWaiting: true);

            Assert.True(File.Exists(path));
            File.Delete(path);

            // A start info whose output is not redirected is waited for as well.
            new DotNetProcess().StartProcess(CommonProcessStartInfo.GetProcessWithSilentMode("sh", $"-c \"sleep 0.3; touch {path}\""), needWaiting: true);
            Assert.True(File.Exists(path));
            File.Delete(path);
        }

        [Fact]
        public void TimerChecker_RaisesAlarmUntilStopped()
        {
            var checker = new TimerChecker(50);
            var alarms = 0;
            using (var alarmed = new ManualResetEventSlim())
            {
                checker.Alarm += () => { Interlocked.Increment(ref alarms); alarmed.Set(); };
                checker.Start();
                Assert.True(alarmed.Wait(TimeSpan.FromSeconds(5)));

                checker.Stop();
                Thread.Sleep(100);
                var afterStop = Volatile.Read(ref alarms);
                Thread.Sleep(300);
                Assert.Equal(afterStop, Volatile.Read(ref alarms));
            }
        }

        [Fact]
        public void NetworkAvailable_CountsNoInterfaceSlowerThanTheSpeedAsked()
        {
            Assert.False(NetworkInterfaceHelper.IsNetworkAvailable(long.MaxValue));
        }

        [Fact]
        public void IOException_ClassifiesDiskFullAndBlockOperationByHResult()
        {
            Assert.True(IOExceptionHelper.IsHardDiskFull(new IOException("", unchecked((int)0x80070070)))); // ERROR_DISK_FULL
            Assert.True(IOExceptionHelper.IsHardDiskFull(new IOException("", unchecked((int)0x80070027)))); // ERROR_HANDLE_DISK_FULL
            Assert.False(IOExceptionHelper.IsHardDiskFull(new IOException("", unchecked((int)0x80070078))));
            Assert.False(IOExceptionHelper.IsHardDiskFull(new IOException()));

            Assert.True(IOExceptionHelper.IsBlockOperation(new IOException()));
            Assert.False(IOExceptionHelper.IsBlockOperation(new IOException("", unchecked((int)0x80070070))));
        }

        [Fact]
        public void DictionaryUpdateKey_MovesTheValueToTheNewKey()
        {
            var dic = new Dictionary<string, int> { ["old"] = 1, ["new"] = 2 };

            dic.UpdateKey("old", "new");

            Assert.Equal(new Dictionary<string, int> { ["new"] = 1 }, dic);
            Assert.Throws<KeyNotFoundException>(() => dic.UpdateKey("old", "other"));
        }

        [Fact]
        public void EnumerableExtensions_GiveEmptyForNullAndCastEachItem()
        {
            Assert.Empty(((IEnumerable<string>)null).OrEmptyIfNull());

            Assert.Equal(new List<string> { "a", "b" }, new object[] { "a", "b" }.CastObjectCollectionToSpecifiedTypeList<string>());
            Assert.Throws<InvalidCastException>(() => new object[] { "a", 1 }.CastObjectCollectionToSpecifiedTypeList<string>());
        }
    }
}
