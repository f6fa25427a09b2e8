using System;

namespace LocksmithCore
{
    /// <summary>
    /// ExceptionDatabase: an error of the database that has no more precise type
    /// </summary>
    public class ExceptionDatabase : Exception
    {
        public ExceptionDatabase(string message) : base(message) { }
    }

    /// <summary>
    /// ExceptionDatabaseConnection: the database can't be reached or opened
    /// </summary>
    public class ExceptionDatabaseConnection : Exception
    {
        public ExceptionDatabaseConnection(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// ExceptionDatabaseFull: the database has no space left
    /// </summary>
    public class ExceptionDatabaseFull : Exception
    {
        public ExceptionDatabaseFull(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// ExceptionDatabaseObjectNotFound: a row the code needs is not in the database
    /// </summary>
    public class ExceptionDatabaseObjectNotFound : Exception
    {
        public ExceptionDatabaseObjectNotFound(string message) : base(message) { }
    }

    /// <summary>
    /// ExceptionDatabaseStaleData: the object was saved from an older version of its row
    /// </summary>
    public class ExceptionDatabaseStaleData : Exception
    {
        public ExceptionDatabaseStaleData(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// ExceptionDuplicateName: another object of the same kind has the name
    /// </summary>
    public class ExceptionDuplicateName : Exception
    {
        public ExceptionDuplicateName(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// ExceptionNotFound: no object has the id
    /// </summary>
    public class ExceptionNotFound : Exception
    {
        public ExceptionNotFound(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// ExceptionObjectLocked: another user holds the lock of the object
    /// </summary>
    public class ExceptionObjectLocked : Exception
    {
        public ExceptionObjectLocked() : base("The object is locked by another user") { }
    }
}
