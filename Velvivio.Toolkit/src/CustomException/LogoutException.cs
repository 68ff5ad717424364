/*
 * Exception type with only a parameterless constructor, carrying no message or inner exception.
 */
using System;

namespace Velvivio.Toolkit.CustomException
{
    public class LogoutException : Exception
    {
        public LogoutException()
        {
        }
    }
}
