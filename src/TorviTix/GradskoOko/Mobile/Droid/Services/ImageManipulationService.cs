using System.IO;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;

namespace TorviTix.GradskoOko.Mobile.Droid.Services
{
    public class ImageManipulationService : IImageManipulationService
    {
        /// <summary>
        /// The photo as stored by the camera or gallery, already scaled when it was taken.
        /// </summary>
        public byte[] GetByteImage(string path) => File.ReadAllBytes(path);
    }
}
