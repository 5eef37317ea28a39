/*
 * Configures NLog for the process and derives name-based GUIDs. Each Setup method builds a new
 * LoggingConfiguration, adds level-range rules pointing at targets, and assigns it to
 * LogManager.Configuration, replacing whatever was active before. The ETW variant routes both
 * ranges through one CCEtwEventSource, while the text variants write to a file.
 * GenerateGuidFromName hashes a fixed 16-byte prefix plus the upper-cased name with the private
 * SHA-1 struct and turns the first 16 digest bytes into a version-5 GUID.
 */
using System;
using NLog;
using NLog.Etw;
using NLog.Config;
using NLog.Targets;
using NLog.Layouts;

namespace DalneLia.Logging {
  public static class CCEtwLoggingHelper
    {
        /// <summary>
        /// With displayEventName left empty, the event source writes events under its own source
        /// name instead of a display name.
        /// </summary>
        public static void SetupLoggingConfiguration(string eventName, string displayEventName = "")
        {
            //need to use same event source for both rules, otherwise both points to the same class
            var etwEventSource = new CCEtwEventSource(eventName) { EventDisplayName = displayEventName };

            LoggingConfiguration config = new LoggingConfiguration();
            // Trace through Info use this layout without exception text; the second target, used
            // for Warn through Fatal, adds the exception's ToString output.
            var eventTarget = new NLogEtwExtendedTarget(etwEventSource)
            { Name = "eetw", Layout = "[${level:uppercase=true}] ; ${callsite:className=true:includeNamespace=false:includeSourcePath=false:methodName=true} [${message}] ;" };
            var eventTargetErr = new NLogEtwExtendedTarget(etwEventSource)
            { Name = "eetw", Layout = "[${level:uppercase=true}] ; ${callsite:className=true:includeNamespace=false:includeSourcePath=false:methodName=true} [${message}] ; ${exception:format=tostring} ;" };
            // Both ranges are inclusive and adjoin, so every level reaches exactly one target; "*"
            // matches every logger name.
            config.AddRule(LogLevel.Trace, LogLevel.Info, eventTarget, "*");
            config.AddRule(LogLevel.Warn, LogLevel.Fatal, eventTargetErr, "*");

            // Activate the configuration
            LogManager.Configuration = config;
        }

        
        public static void SetupLoggingTxtConfiguration()
        {
            LoggingConfiguration config = new LoggingConfiguration();
            // KeepFileOpen false means the file is not held open between writes; the error target
            // writes to the same file with exception text added.
            var logfile = new FileTarget("logfile") { FileName = "file.txt", KeepFileOpen = false, Layout = "${longdate} ; [${level:uppercase=true}] ; ${callsite:className=true:includeNamespace=false:includeSourcePath=false:methodName=true} [${message}] ;" };
            var logfileErr = new FileTarget("logfile") { FileName = "file.txt", KeepFileOpen = false, Layout = "${longdate} ; [${level:uppercase=true}] ; ${callsite:className=true:includeNamespace=false:includeSourcePath=false:methodName=true} [${message}] ; ${exception:format=tostring} ;" };

            config.AddRule(LogLevel.Trace, LogLevel.Info, logfile, "*");
            config.AddRule(LogLevel.Warn, LogLevel.Fatal, logfileErr, "*");

            // Activate the configuration
            LogManager.Configuration = config;
        }

        public static void SetupLoggingTxtConfigurationCustomizeLevel(LogLevel minLogLevel=null, LogLevel maxLogLevel = null, string filePath = "file.txt")
        {
            // A null bound widens to the full Trace–Fatal range; one rule then sends every level
            // in between to a single target without exception text.
            minLogLevel = minLogLevel == null ? LogLevel.Trace : minLogLevel;
            maxLogLevel = maxLogLevel == null ? LogLevel.Fatal : maxLogLevel;

            LoggingConfiguration config = new LoggingConfiguration();
            var logfile = new FileTarget("logfile") { FileName = filePath, Layout = "${longdate} ; [${level:uppercase=true}] ; ${callsite:className=true:includeNamespace=false:includeSourcePath=false:methodName=true} [${message}] ;" };

            config.AddRule(minLogLevel, maxLogLevel, logfile, "*");

            // Activate the configuration
            LogManager.Configuration = config;
        }

        /// <summary>
        /// Fixed bytes hashed before every name; changing them changes every GUID this class
        /// produces.
        /// </summary>
        private static readonly byte[] namespaceBytes = new byte[]
        {
            0x48, 0x2c, 0x2d, 0xb2, 0xc3, 0x90, 0x47, 0xc8, 0x87, 0xf8, 0x1a, 0x15, 0xbf, 0xc1, 0x30, 0xfb
        };

        /// <summary>
        /// Generate a Guid from a specified event name.
        /// </summary>
        /// <param name="eventName"></param>
        /// <returns></returns>
        public static Guid GenerateGuidFromName(string eventName)
        {
            // Upper-casing makes the result case-insensitive, so "app" and "APP" give the same
            // GUID; a null name throws NullReferenceException here.
            eventName = eventName.ToUpperInvariant();
            // Each UTF-16 code unit becomes two bytes, high byte first, so "AB" yields 4 bytes.
            var bytes = System.Text.Encoding.BigEndianUnicode.GetBytes(eventName);

            var hashAlgorithm = new Sha1ForNonSecretPurposes();
            hashAlgorithm.Start();
            hashAlgorithm.Append(namespaceBytes);
            hashAlgorithm.Append(bytes);

            // Complete the hash
            Array.Resize(ref bytes, 16);
            // bytes was resized to 16 just above and is reused as the output buffer; Finish
            // overwrites all 16 positions with the first 16 of the 20 digest bytes.
            hashAlgorithm.Finish(bytes);

            // Sets the high nibble of byte 7 to 5. Guid's byte-array constructor reads bytes 6 and
            // 7 as a little-endian field, so this nibble is the name-based SHA-1 version marker.
            bytes[7] = (byte)((bytes[7] & 0x0f) | 0x50);

            return new Guid(bytes);
        }

        /// <summary>
        /// Call Start before the first Append. Finish shifts the hash words out, so Start must run
        /// again before the struct is reused.
        /// </summary>
        private struct Sha1ForNonSecretPurposes
        {
            private long length; // Volume so far
            /// <summary>
            /// Indices 0–15 hold the block as big-endian words, 16–79 its expanded schedule, and
            /// 80–84 the running hash.
            /// </summary>
            private uint[] w; // SHA-1 message schedule
            private int pos; // Offset into data

            /// <summary>
            /// Allocates w only on first use. Block words are not cleared, because each Append
            /// shifts four fresh bytes through a word.
            /// </summary>
            public void Start()
            {
                if (w == null)
                {
                    w = new uint[85];
                }

                // Zero the volume
                length = 0;

                // Zero the position
                pos = 0;

                // Set the initial state
                w[80] = 0x67452301;
                w[81] = 0xefcdab89;
                w[82] = 0x98badcfe;
                w[83] = 0x10325476;
                w[84] = 0xc3d2e1f0;
            }

            public void Append(byte input)
            {
                // Four shifts of 8 pack four bytes big-endian into one word and push out any value
                // left from an earlier block.
                w[pos / 4] = (w[pos / 4] << 8) | input;
                if (64 == ++pos)
                {
                    Drain();
                }
            }

            public void Append(byte[] input)
            {
                foreach (var b in input)
                {
                    Append(b);
                }
            }

            public void Finish(byte[] output)
            {
                // Message length in bits, taken before padding moves pos. Example: a 16-byte
                // prefix plus 4 name bytes gives pos 20 and l 160. Then 0x80 moves pos to 21, 35
                // zeros reach 56, and the 8 length bytes complete the block, which triggers Drain.
                long l = length + 8 * pos;
                Append(0x80);
                // If 0x80 lands at 56 or later, padding runs through Drain into a second block,
                // because the loop stops only at exactly 56.
                while (pos != 56)
                {
                    Append(0x00);
                }

                unchecked
                {
                    Append((byte)(l >> 56));
                    Append((byte)(l >> 48));
                    Append((byte)(l >> 40));
                    Append((byte)(l >> 32));
                    Append((byte)(l >> 24));
                    Append((byte)(l >> 16));
                    Append((byte)(l >> 8));
                    Append((byte)l);

                    // Each word gives up its top byte and is shifted left to expose the next byte.
                    int end = output.Length < 20 ? output.Length : 20;
                    for (var i = 0; i != end; i++)
                    {
                        var temp = w[80 + i / 4];
                        output[i] = (byte)(temp >> 24);
                        w[80 + i / 4] = temp << 8;
                    }
                }
            }

            void Drain()
            {
                // Expands 16 block words to 80, each one the XOR of four earlier words rotated
                // left by 1.
                for (int i = 16; i != 80; ++i)
                {
                    w[i] = Rol1(w[i - 3] ^ w[i - 8] ^ w[i - 14] ^ w[i - 16]);
                }

                uint a = w[80];
                uint b = w[81];
                uint c = w[82];
                uint d = w[83];
                uint e = w[84];

                // Four groups of 20 rounds, each with its own mixing function and constant;
                // additions wrap modulo 2^32.
                for (int i = 0; i != 20; ++i)
                {
                    uint f = (b & c) | ((~b) & d);
                    uint temp = unchecked(Rol5(a) + f + e + /*k*/ 0x5A827999 + w[i]);
                    e = d;
                    d = c;
                    c = Rol30(b);
                    b = a;
                    a = temp;
                }

                for (int i = 20; i != 40; ++i)
                {
                    uint f = b ^ c ^ d;
                    uint temp = unchecked(Rol5(a) + f + e + /*k*/ 0x6ED9EBA1 + w[i]);
                    e = d;
                    d = c;
                    c = Rol30(b);
                    b = a;
                    a = temp;
                }

                for (int i = 40; i != 60; ++i)
                {
                    uint f = (b & c) | (b & d) | (c & d);
                    uint temp = unchecked(Rol5(a) + f + e + /*k*/ 0x8F1BBCDC + w[i]);
                    e = d;
                    d = c;
                    c = Rol30(b);
                    b = a;
                    a = temp;
                }

                for (int i = 60; i != 80; ++i)
                {
                    uint f = b ^ c ^ d;
                    uint temp = unchecked(Rol5(a) + f + e + /*k*/ 0xCA62C1D6 + w[i]);
                    e = d;
                    d = c;
                    c = Rol30(b);
                    b = a;
                    a = temp;
                }

                unchecked
                {
                    // Folds this block's result into the running hash, which is where the next
                    // block starts.
                    w[80] += a;
                    w[81] += b;
                    w[82] += c;
                    w[83] += d;
                    w[84] += e;
                }

                // Counts the 64-byte block as 512 bits and restarts buffering.
                unchecked { length += 512; }
                pos = 0;
            }

            private static uint Rol1(uint input)
            {
                return (input << 1) | (input >> 31);
            }

            private static uint Rol5(uint input)
            {
                return (input << 5) | (input >> 27);
            }

            private static uint Rol30(uint input)
            {
                return (input << 30) | (input >> 2);
            }
        }
    }
}
