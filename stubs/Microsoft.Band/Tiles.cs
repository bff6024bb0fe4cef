// Stand-in for the Band SDK and a paired band: the band's tiles and their pages. The simulated
// band has no wearer, so nothing opens a tile or presses a button: no tile event is raised.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Band.Tiles.Pages;

namespace Microsoft.Band.Tiles
{
    public sealed class BandTile
    {
        public BandTile(Guid tileId)
        {
            this.TileId = tileId;
        }

        public Guid TileId { get; }
        public string Name { get; set; }
        public BandIcon TileIcon { get; set; }
        public BandIcon SmallIcon { get; set; }
        public List<PageLayout> PageLayouts { get; } = new List<PageLayout>();
    }

    public sealed record TileButtonEvent(int ElementId);

    public sealed record TileButtonPressedEventArgs(TileButtonEvent TileEvent);

    public sealed class BandTileManager
    {
        private readonly List<BandTile> tiles = new List<BandTile>();
        private readonly Dictionary<Guid, PageData[]> pages = new Dictionary<Guid, PageData[]>();

#pragma warning disable CS0067 // Only a wearer raises these, and the simulated band has none.
        public event EventHandler TileOpened;
        public event EventHandler TileClosed;
        public event EventHandler<TileButtonPressedEventArgs> TileButtonPressed;
#pragma warning restore CS0067

        public Task<IEnumerable<BandTile>> GetTilesAsync()
        {
            return Task.FromResult<IEnumerable<BandTile>>(this.tiles.ToArray());
        }

        public Task AddTileAsync(BandTile tile)
        {
            this.tiles.Add(tile);
            return Task.CompletedTask;
        }

        public Task<bool> SetPagesAsync(Guid tileId, params PageData[] pages)
        {
            if (!this.tiles.Any(tile => tile.TileId == tileId))
            {
                return Task.FromResult(false);
            }

            // The pages are only kept in memory, replacing any earlier ones for the tile, whereas
            // the Band SDK sends them to the band's display.
            this.pages[tileId] = pages;
            return Task.FromResult(true);
        }

        public Task StartReadingsAsync()
        {
            // Empty body: in the Band SDK this call starts the delivery of tile opened, closed and
            // button events, but this stub raises none.
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.Band.Tiles.Pages
{
    public enum FlowPanelOrientation { Horizontal }
    public enum HorizontalAlignment { Center }
    public enum VerticalAlignment { Center }

    public readonly record struct PageRect(int X, int Y, int Width, int Height);

    public readonly record struct Margins(int Left, int Top, int Right, int Bottom);

    public abstract class PageElement
    {
        public int ElementId { get; set; }
        public PageRect Rect { get; set; }
        public Margins Margins { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
    }

    public sealed class FlowPanel : PageElement
    {
        public FlowPanelOrientation Orientation { get; set; }
        public List<PageElement> Elements { get; } = new List<PageElement>();
    }

    public sealed class TextButton : PageElement
    {
        public BandColor PressedColor { get; set; }
    }

    public sealed record PageLayout(PageElement Root);

    public abstract record PageElementData(int ElementId);

    public sealed record TextButtonData(int ElementId, string Text) : PageElementData(ElementId);

    public sealed record PageData(Guid PageId, int PageLayoutIndex, params PageElementData[] Values);
}
