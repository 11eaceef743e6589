// Stand-in for Xamarin.CommunityToolkit (ObjectModel): CommandFactory. Only the overloads GradskoOko calls.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public static class CommandFactory
    {
        public static Command Create(Action execute) => new Command(execute);

        public static Command<T> Create<T>(Action<T> execute) => new Command<T>(execute);

        public static IAsyncCommand Create(Func<Task> execute) => new AsyncCommand(execute);
    }
}
