// Stand-in for the Band SDK and a paired band: a simulated heart-rate sensor.
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Popups;

namespace Microsoft.Band.Sensors
{
    public enum HeartRateQuality { Acquiring, Locked }

    public sealed record HeartRateReading(int HeartRate, HeartRateQuality Quality);

    public sealed record HeartRateReadingEventArgs(HeartRateReading SensorReading);

    public sealed class BandSensorManager
    {
        public HeartRateSensor HeartRate { get; } = new HeartRateSensor();
    }

    public sealed class HeartRateSensor
    {
        // The first readings come while the band looks for a pulse; then it is locked and the
        // rate drifts within a resting range.
        private const int AcquiringReadings = 3;
        private const int MinimumRate = 58;
        private const int MaximumRate = 82;

        private readonly Random random = new Random();
        private UserConsent consent = UserConsent.NotSpecified;
        private Timer timer;
        private int readingCount;
        private int heartRate = 70;

        public event EventHandler<HeartRateReadingEventArgs> ReadingChanged;

        public UserConsent GetCurrentUserConsent()
        {
            return this.consent;
        }

        public async Task<bool> RequestUserConsentAsync()
        {
            const string Allow = "Allow";
            var dialog = new MessageDialog("Allow this app to read your heart rate from the Band?");
            dialog.Commands.Add(new UICommand(Allow));
            dialog.Commands.Add(new UICommand("Decline"));
            dialog.CancelCommandIndex = 1;
            IUICommand answer = await dialog.ShowAsync();
            this.consent = answer.Label == Allow ? UserConsent.Granted : UserConsent.Declined;
            return this.consent == UserConsent.Granted;
        }

        public Task StartReadingsAsync()
        {
            // A real band raises readings off the UI thread, and so does this timer.
            this.timer ??= new Timer(_ => this.ReadingChanged?.Invoke(this, new HeartRateReadingEventArgs(this.NextReading())),
                null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            return Task.CompletedTask;
        }

        public Task StopReadingsAsync()
        {
            this.timer?.Dispose();
            this.timer = null;
            this.readingCount = 0;
            return Task.CompletedTask;
        }

        private HeartRateReading NextReading()
        {
            // Unlike a real band, which reports the pulse it measures, this stub makes up the
            // rate: each reading moves it by -2 to +2 and clamps it to the resting range, so
            // starting from 70 the first reading is 68 to 72.
            this.heartRate = Math.Clamp(this.heartRate + this.random.Next(-2, 3), MinimumRate, MaximumRate);
            this.readingCount++;
            return new HeartRateReading(this.heartRate,
                this.readingCount <= AcquiringReadings ? HeartRateQuality.Acquiring : HeartRateQuality.Locked);
        }
    }
}
