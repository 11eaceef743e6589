/*
 * Three exception types that carry only a message, so callers can catch activation, login and
 * password-change failures apart from other exceptions.
 */
using System;

namespace TorviTix.GradskoOko.Mobile.Core.Exceptions
{
    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message)
        {
        }
    }

    public class LoginException : Exception
    {
        public LoginException(string message) : base(message)
        {
        }
    }

    public class PasswordChangeException : Exception
    {
        public PasswordChangeException(string message) : base(message)
        {
        }
    }
}
