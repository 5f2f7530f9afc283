/*
 * Defines an exception type whose three constructors pass an optional message and inner exception
 * to Exception.
 */
using System;

namespace ZenreNo.UI.WebControls {
    public class CancelProgressException : Exception {
        public CancelProgressException() { }
        public CancelProgressException(string msg) : base(msg) { }
        public CancelProgressException(string msg, Exception ex) : base(msg, ex) { }     
    }
}
