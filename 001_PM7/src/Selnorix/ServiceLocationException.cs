/*
 * An exception type with no members of its own; each constructor passes its arguments straight to
 * Exception.
 */
using System;

namespace PM7.Selnorix
{
    public class ServiceLocationException : Exception
    {
        public ServiceLocationException() : base() { }
        public ServiceLocationException(string message) : base(message) { }
        /// <summary>
        /// The second argument becomes the InnerException, keeping the underlying failure attached.
        /// </summary>
        public ServiceLocationException(string message, Exception e) : base(message, e) { }
    }
}
