using System.Threading.Tasks;

namespace TorviTix.GradskoOko.Mobile.Core.Views.Base
{
    /// <summary>
    /// What the base pages' hardware back button runs on their binding context.
    /// </summary>
    public interface IClosablePage
    {
        Task Close();
    }
}
