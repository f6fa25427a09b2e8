/*
 * Application-level exception type whose three constructors pass message and inner exception to
 * ApplicationException.
 */
using System;


namespace DataObjects
{
    public  class  BaseException : ApplicationException 
    {
        public BaseException() { }
        public BaseException(string message) : base(message) { }
        public BaseException(string message, Exception innerException) : base(message, innerException) { }
    }
}
