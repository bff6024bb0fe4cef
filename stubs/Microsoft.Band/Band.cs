// Stand-in for the Band SDK and a paired band: one simulated band, written from the app's calls.
using Microsoft.Band.Sensors;
using Microsoft.Band.Tiles;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.UI;
using Windows.UI.Xaml.Media.Imaging;

namespace Microsoft.Band
{
    public interface IBandInfo
    {
    }

    public interface IBandClient
    {
        BandSensorManager SensorManager { get; }
        BandTileManager TileManager { get; }
    }

    public enum UserConsent { NotSpecified, Declined, Granted }

    public sealed class BandClientManager
    {
        private readonly IBandInfo[] pairedBands = { new PairedBand() };

        public static BandClientManager Instance { get; } = new BandClientManager();

        public Task<IBandInfo[]> GetBandsAsync()
        {
            // Always one simulated band; the Band SDK lists the bands actually paired.
            return Task.FromResult(this.pairedBands);
        }

        public Task<IBandClient> ConnectAsync(IBandInfo band)
        {
            // Ignores the band argument; each call gives a new client with fresh sensor and tile
            // state.
            return Task.FromResult<IBandClient>(new BandClient());
        }

        private sealed class PairedBand : IBandInfo
        {
        }

        private sealed class BandClient : IBandClient
        {
            public BandSensorManager SensorManager { get; } = new BandSensorManager();
            public BandTileManager TileManager { get; } = new BandTileManager();
        }
    }

    public sealed record BandIcon(int Width, int Height, byte[] Pixels);

    public readonly record struct BandColor(byte R, byte G, byte B);

    public static class BandExtensions
    {
        public static BandIcon ToBandIcon(this WriteableBitmap bitmap)
        {
            return new BandIcon(bitmap.PixelWidth, bitmap.PixelHeight, bitmap.PixelBuffer.ToArray());
        }

        public static BandColor ToBandColor(this Color color)
        {
            return new BandColor(color.R, color.G, color.B);
        }
    }
}
