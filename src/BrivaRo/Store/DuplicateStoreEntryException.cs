/*
 * Exception subclass that adds no members and only forwards its message and inner exception to the
 * base Exception.
 */
using System;

namespace BrivaRo.Store
{
    public class DuplicateStoreEntryException : Exception
    {
        /// <summary>
        /// Both parameters default to null, so the exception can be created with no arguments.
        /// </summary>
        public DuplicateStoreEntryException(string lMessage = null, Exception lInnerException = null)
            : base(lMessage, lInnerException) { }
    }
}
