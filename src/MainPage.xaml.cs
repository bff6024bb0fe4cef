/*
 * Connects to the first paired Band the first time the page is shown, asks for heart-rate consent,
 * and shows heart-rate readings and tile events in text blocks on the UI thread. The page is
 * cached, so only a New navigation runs this setup and the connection is kept. The start and stop
 * buttons control the heart-rate stream and do nothing until bandClient is set.
 * CreateOrInitializeTile installs a two-button tile if it is missing and then sets its button
 * labels, after which tile events are read.
 */
using Microsoft.Band;
using Microsoft.Band.Sensors;
using Microsoft.Band.Tiles;
using Microsoft.Band.Tiles.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

// The Blank Page item template is documented at http://go.microsoft.com/fwlink/?LinkId=391641

namespace BandApp1
{
    public sealed partial class MainPage : Page
    {
        /// <summary>
        /// Stays null until OnNavigatedTo connects, and remains null if no band is paired; the
        /// button handlers check this before using it.
        /// </summary>
        private IBandClient bandClient;

        public MainPage()
        {
            this.InitializeComponent();
            // Keeping this instance cached means returning to the page is not a New navigation, so
            // the connection and event handlers are not set up a second time.
            this.NavigationCacheMode = Windows.UI.Xaml.Navigation.NavigationCacheMode.Required;
        }

        /// <summary>
        /// Invoked when this page is about to be displayed in a Frame.
        /// </summary>
        /// <param name="e">Event data that describes how this page was reached.
        /// This parameter is typically used to configure the page.</param>
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.New)
            {
                var pairedBands = await BandClientManager.Instance.GetBandsAsync();
                // Only the first paired band is used; an empty list gives null here.
                var firstBand = pairedBands.FirstOrDefault();

                if (firstBand == null)
                {
                    TextBlockStatus.Text = "No Band Found";
                    // Leaving here keeps bandClient null, so the heart-rate buttons stay inert.
                    return;
                }

                TextBlockStatus.Text = "Establishing connection to band...";
                this.bandClient = await BandClientManager.Instance.ConnectAsync(firstBand);
                TextBlockStatus.Text = "Connection established..";

                bool isAllowed = false;
                // Only an unset or unknown consent state prompts the user; a stored Declined is
                // taken as final without asking again.
                switch (this.bandClient.SensorManager.HeartRate.GetCurrentUserConsent())
                {
                    case UserConsent.Declined:
                        isAllowed = false;
                        break;

                    case UserConsent.Granted:
                        isAllowed = true;
                        break;

                    case UserConsent.NotSpecified:
                    default:
                        isAllowed = await this.bandClient.SensorManager.HeartRate.RequestUserConsentAsync();
                        break;
                }

                if (isAllowed)
                {
                    // Readings arrive off the UI thread, so the text update is marshalled through
                    // the Dispatcher; the text shows the reading's quality followed by its heart
                    // rate, separated by a space.
                    this.bandClient.SensorManager.HeartRate.ReadingChanged += async (s, args) => await Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                       () => TextBlockHeartRate.Text = string.Format("{0} {1}", args.SensorReading.Quality, args.SensorReading.HeartRate));
                }
                else
                {
                    TextBlockStatus.Text = "Not authorized for accessing Band.. :(";
                }


                // The tile is set up even when heart-rate consent was refused, because the tile
                // does not depend on that sensor.
                await CreateOrInitializeTile();
                this.bandClient.TileManager.TileOpened += async (s, args) => await Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                () => TextBlockStatus.Text = "Open tile");
                this.bandClient.TileManager.TileClosed += async (s, args) => await Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                () => TextBlockStatus.Text = "Close tile");
                this.bandClient.TileManager.TileButtonPressed += async (s, args) => await Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                () => TextBlockStatus.Text = string.Format("button pressed ({0})", args.TileEvent.ElementId));
                // The three tile handlers above receive events only after this call starts the
                // tile event stream.
                await this.bandClient.TileManager.StartReadingsAsync();
            }
        }

        private async void BtnStartHrClick(object sender, RoutedEventArgs e)
        {
            // This starts the heart-rate stream. Readings reach the screen only if consent
            // attached the ReadingChanged handler. Until a band is connected there is nothing to
            // start.
            if (this.bandClient == null)
            {
                return;
            }

            await this.bandClient.SensorManager.HeartRate.StartReadingsAsync();
        }

        /// <summary>
        /// Halts the stream that BtnStartHrClick started; the null check covers clicks made before
        /// a band is connected.
        /// </summary>
        private async void BtnStopHrClick(object sender, RoutedEventArgs e)
        {
            if (this.bandClient == null)
            {
                return;
            }

            await this.bandClient.SensorManager.HeartRate.StopReadingsAsync();
        }


        /// <summary>
        /// Reads a packaged file from an app URI. The 1x1 bitmap is only a placeholder until
        /// SetSourceAsync loads the image into it, and it is then converted into the Band's icon
        /// format.
        /// </summary>
        async Task<BandIcon> LoadIcon(string uri)
        {
            StorageFile file = await StorageFile.GetFileFromApplicationUriAsync(new Uri(uri));

            using (IRandomAccessStream fileStream = await file.OpenAsync(FileAccessMode.Read))
            {
                WriteableBitmap bitmap = new WriteableBitmap(1, 1);
                await bitmap.SetSourceAsync(fileStream);
                return bitmap.ToBandIcon();
            }
        }

        private async Task CreateOrInitializeTile()
        {
            // tileId is used to look up the installed tile and again in SetPagesAsync. pageId
            // identifies the page that receives the button labels below. The labels are set on
            // every run, whether the tile was just added or already installed.
            Guid tileId = Guid.Parse("{82F46ABE-4D0A-401B-889E-F25443C9CB35}");
            Guid pageId = Guid.Parse("{92F46ABE-4D0A-401B-889E-F25443C9CB35}");

            IEnumerable<BandTile> tiles = await this.bandClient.TileManager.GetTilesAsync();

            // Only the tile with this ID counts. A new one is built only when it isn't installed.
            BandTile tile = tiles.FirstOrDefault(t => t.TileId == tileId);

            if (tile == null)
            {
                // Create a horizontal FlowPanel with two text buttons.

                FlowPanel panel = new FlowPanel()
                {
                    ElementId = 0,
                    Rect = new PageRect(0, 0, 245, 106),
                    Orientation = FlowPanelOrientation.Horizontal,
                    HorizontalAlignment = Microsoft.Band.Tiles.Pages.HorizontalAlignment.Center,
                    VerticalAlignment = Microsoft.Band.Tiles.Pages.VerticalAlignment.Center
                };
                // Element ids 1 and 2 must match the ids in the TextButtonData below, and they are
                // the ids that TileButtonPressed reports.
                panel.Elements.Add(new TextButton()
                {
                    ElementId = 1,
                    Rect = new PageRect(0, 0, 100, 50),
                    PressedColor = Colors.Red.ToBandColor(),
                    Margins = new Margins(0, 0, 20, 0),
                    HorizontalAlignment = Microsoft.Band.Tiles.Pages.HorizontalAlignment.Center
                });
                panel.Elements.Add(new TextButton()
                {
                    ElementId = 2,
                    Rect = new PageRect(0, 0, 100, 50),
                    PressedColor = Colors.Gold.ToBandColor(),
                    Margins = new Margins(0, 0, 20, 0),
                    HorizontalAlignment = Microsoft.Band.Tiles.Pages.HorizontalAlignment.Center
                });
                // This is the tile's first layout, index 0, which the PageData below refers to by
                // that index.
                PageLayout pageLayout = new PageLayout(panel);

                // Create a tile with the FlowPanel

                tile = new BandTile(tileId) { Name = "Building new TILE" };
                tile.TileIcon = await LoadIcon("ms-appx:///Assets/SampleTileIconLarge.png");
                tile.SmallIcon = await LoadIcon("ms-appx:///Assets/SampleTileIconSmall.png");
                tile.PageLayouts.Add(pageLayout);

                // The tile is added only when it was not found; an installed tile keeps its layout
                // and icons, and only its button labels are refreshed.
                await this.bandClient.TileManager.AddTileAsync(tile);
            }

            // Set page data for the FlowPanel.

            await this.bandClient.TileManager.SetPagesAsync(tileId,
                new PageData(pageId, 0,
                    new TextButtonData(1, "OFF"),
                    new TextButtonData(2, "ON")));
        }
    }
}
