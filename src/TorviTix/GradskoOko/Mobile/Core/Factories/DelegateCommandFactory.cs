/*
 * Wraps an action in a Prism DelegateCommand with no can-execute check.
 */
using System;
using Prism.Commands;

namespace TorviTix.GradskoOko.Mobile.Core.Factories
{
    public static class DelegateCommandFactory
    {
        public static DelegateCommand Create(Action execute) => new DelegateCommand(execute);
    }
}
