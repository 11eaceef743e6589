// Stand-in for Prism (Prism.Forms): IPageLifecycleAware. Only the members GradskoOko calls.
namespace Prism.AppModel
{
    /// <summary>Receives the page's Appearing and Disappearing.</summary>
    public interface IPageLifecycleAware
    {
        void OnAppearing();

        void OnDisappearing();
    }
}
