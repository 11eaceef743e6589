/*
 * Supplies Android implementations of the shared core service interfaces to the Prism container
 * when the platform starts.
 */
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Droid.Services;
using Prism.Ioc;

namespace TorviTix.GradskoOko.Mobile.Droid
{
    public class AndroidInitializer : Prism.IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered as a singleton, so every resolve returns one shared instance.
            containerRegistry.RegisterSingleton<IDeviceSizesService, DeviceSizesService>();
            containerRegistry.RegisterSingleton<IImageManipulationService, ImageManipulationService>();
            // Plain Register creates a new instance on each resolve.
            containerRegistry.Register<IApplicationService, ApplicationService>();
        }
    }
}
