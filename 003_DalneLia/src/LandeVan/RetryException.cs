using System;
using System.Collections.Generic;

namespace DalneLia.LandeVan
{
    /// <summary>
    /// Represents complied failed exception from <see cref="RetryHelper"/>
    /// </summary>
    public class RetryException : Exception
    {
        /// <summary>
        /// Get failed exception record collection.
        /// </summary>
        public List<Exception> Exceptions { get; } = new List<Exception>();

        /// <summary>
        /// RetryException
        /// </summary>
        /// <param name="exceptions">failed records</param>
        public RetryException(List<Exception> exceptions)
        {
            Exceptions = exceptions;
        }
    }
}
