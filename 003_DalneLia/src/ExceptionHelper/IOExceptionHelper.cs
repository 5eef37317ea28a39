/*
 * Classifies exceptions by comparing the uppercase hexadecimal form of their HResult with fixed
 * code strings: a list for a full disk and a single value for a blocked operation.
 */
using System;
using System.Collections.Generic;

namespace DalneLia.ExceptionHelper
{
    public static class IOExceptionHelper
    {
        private static readonly List<string> _diskIsFullErrorCode = new List<string>
        {
            "80070070",
            "80070027"
        };

        private static readonly string _blockOperation = "80131620";

        public static bool IsHardDiskFull(Exception ex)
        {
            // Format "X" writes a negative int as eight two's-complement hex digits, so an HResult
            // of -1 becomes "FFFFFFFF", matching how the stored codes are written.
            var exErrorCode = ex.HResult.ToString(format: "X");
            return _diskIsFullErrorCode.Contains(exErrorCode);
        }

        public static bool IsBlockOperation(Exception ex)
        {
            var exErrorCode = ex.HResult.ToString(format: "X");
            return _blockOperation.Equals(exErrorCode);
        }
    }
}
