// Stand-in for Plugin.Media: CrossMedia.Current over the phone's camera and gallery, kept as files.
// The camera writes a new PNG into <data>/cache; the gallery is GRADSKOOKO_GALLERY (else <data>/gallery),
// where <data> is GRADSKOOKO_DATA (else ~/.gradskooko); GRADSKOOKO_DENY naming Camera or Photos refuses.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DeviceMedia();
    }

    internal sealed class DeviceMedia : IMedia
    {
        private const int ImageSide = 8;
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }

            return c;
        }).ToArray();

        /// <summary>
        /// These capability flags are fixed true in this stub, whereas Plugin.Media reports what
        /// the device and platform support, so code guarded by them always goes ahead here.
        /// </summary>
        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        private static string GalleryFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GRADSKOOKO_GALLERY");
                return string.IsNullOrEmpty(folder) ? DeviceData.PathOf("gallery") : folder;
            }
        }

        /// <summary>
        /// No camera screen opens and the options are ignored here, unlike Plugin.Media, which
        /// applies the camera choice, size limits and metadata setting. The result is a fresh
        /// single-colour PNG in the cache, never null for a cancel.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.Run(() =>
        {
            ThrowIfRefused(nameof(Permissions.Camera));
            string path = NewCachePath(".png");
            File.WriteAllBytes(path, CreatePng());
            return new MediaFile(path);
        });

        /// <summary>
        /// Copies the newest image of the gallery folder into the cache; an empty or missing folder
        /// is a cancelled pick.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.Run(() =>
        {
            // The pick options are ignored here, unlike Plugin.Media, which resizes the picked
            // photo by them. No picker is shown, so the file returned is chosen only by
            // modification time.
            ThrowIfRefused(nameof(Permissions.Photos));
            var gallery = new DirectoryInfo(GalleryFolder);
            FileInfo picked = gallery.Exists
                ? gallery.EnumerateFiles()
                    .Where(f => ImageExtensions.Contains(f.Extension.ToLowerInvariant()))
                    .OrderByDescending(f => f.LastWriteTimeUtc)
                    .ThenBy(f => f.Name, StringComparer.Ordinal)
                    .FirstOrDefault()
                : null;
            if (picked == null)
            {
                return null;
            }

            string path = NewCachePath(picked.Extension.ToLowerInvariant());
            picked.CopyTo(path);
            return new MediaFile(path);
        });

        private static void ThrowIfRefused(string permission)
        {
            if (Permissions.IsRefused(permission))
            {
                throw new MediaPermissionException(permission);
            }
        }

        private static string NewCachePath(string extension)
        {
            string cache = DeviceData.PathOf("cache");
            Directory.CreateDirectory(cache);
            return Path.Combine(cache, $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}_{Guid.NewGuid():N}{extension}");
        }

        /// <summary>
        /// A small one-colour RGB PNG (colour picked at random), its pixels in one stored (not
        /// compressed) zlib block.
        /// </summary>
        private static byte[] CreatePng()
        {
            var colour = new byte[3];
            new Random().NextBytes(colour);
            int rowLength = 1 + ImageSide * 3;
            var pixels = new byte[rowLength * ImageSide];
            for (int i = 0; i < pixels.Length; i++)
            {
                int column = i % rowLength;
                // Each row starts with filter type 0.
                pixels[i] = column == 0 ? (byte)0 : colour[(column - 1) % 3];
            }

            using var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

            var header = new MemoryStream();
            WriteUInt32(header, ImageSide);
            WriteUInt32(header, ImageSide);
            header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());

            var zlib = new MemoryStream();
            zlib.Write(new byte[] { 0x78, 0x01, 0x01 }, 0, 3);
            ushort length = (ushort)pixels.Length;
            zlib.Write(new[] { (byte)length, (byte)(length >> 8), (byte)~length, (byte)(~length >> 8) }, 0, 4);
            zlib.Write(pixels, 0, pixels.Length);
            WriteUInt32(zlib, Adler32(pixels));
            WriteChunk(png, "IDAT", zlib.ToArray());

            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            WriteUInt32(png, (uint)data.Length);
            png.Write(typeAndData, 0, typeAndData.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }

            WriteUInt32(png, crc ^ 0xFFFFFFFF);
        }

        private static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }

            return (b << 16) | a;
        }

        private static void WriteUInt32(Stream stream, uint value)
            => stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
    }
}
