/*
 * A draggable, resizable selection rectangle laid over the camera frame image, drawn as a grid
 * positioned on a canvas. Edge and corner thumbs feed Thumb_DragDelta, which moves the grid's
 * canvas offsets and resizes it through the clamping Width and Height properties so it stays
 * inside the frame. When the canvas resizes, Region_SizeChanged scales the rectangle by the canvas
 * width ratio. Finishing a drag raises SizeChanged, and ToCoordinateSystem maps a rectangle from
 * one coordinate space to another.
 */
using CommunityToolkit.WinUI.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System;
using System.Numerics;
using System.Timers;
using Color = Windows.UI.Color;
using System.Drawing;
using Microsoft.UI.Xaml.Controls.Primitives;

namespace Gui;

public sealed partial class ResizableRectangle : UserControl
{
    /// <summary>
    /// Set by the constructor, so it holds the most recently constructed instance.
    /// </summary>
    public static ResizableRectangle Singleton;
    /// <summary>
    /// The image whose rendered size bounds the rectangle.
    /// </summary>
    public Image Screen => Camera.Singleton.Frame;

    public double Width
    {
        get
        {
            return grid.Width;
        }
        // Clamps so the right edge cannot pass the frame: left 100, value 600, frame 640 gives
        // 540. A value the grid rejects falls back to MinWidth.
        set
        {
            if (Canvas.GetLeft(grid) + value >= Screen.ActualWidth)
            {
                value = Convert.ToInt32(Screen.ActualWidth) - Canvas.GetLeft(grid);
            }

            try
            {
                grid.Width = value;
            }
            catch (ArgumentException)
            {
                grid.Width = grid.MinWidth;
            }
        }
    }

    public double Height
    {
        get
        {
            return grid.Height;
        }
        // Same clamping as Width, against the frame's bottom edge.
        set
        {
            if (Canvas.GetTop(grid) + value >= Screen.ActualHeight)
            {
                value = Convert.ToInt32(Screen.ActualHeight) - Canvas.GetTop(grid);
            }

            try
            {
                grid.Height = value;
            }
            catch (ArgumentException)
            {
                grid.Height = grid.MinHeight;
            }
        }
    }

    public Point Position
    {
        // Canvas offsets are truncated to whole pixels.
        get => new((int)Canvas.GetLeft(grid), (int)Canvas.GetTop(grid));
        set
        {
            Canvas.SetLeft(grid, value.X);
            Canvas.SetTop(grid, value.Y);
        }
    }

    public ResizableRectangle()
    {
        InitializeComponent();
        Singleton = this;
    }

    public void Region_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // The width ratio also scales vertical position and height, so the rectangle keeps its
        // aspect. Canvas 400 to 800 gives ratio 2, and left 10 becomes 20.
        double ratio = e.NewSize.Width / e.PreviousSize.Width;
        // A previous width of 0 gives infinity, so the first layout leaves the rectangle unscaled.
        if (ratio == double.PositiveInfinity)
        {
            ratio = 1;
        }

        var grid = (sender as Canvas).FindChild<Grid>();
        Canvas.SetLeft(grid, ratio * Canvas.GetLeft(grid));
        Canvas.SetTop(grid, ratio * Canvas.GetTop(grid));
        grid.Width *= ratio;
        grid.Height *= ratio;
    }

    public void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        Thumb thumb = sender as Thumb;

        if ((thumb.Parent as Grid) is not Grid grid)
        {
            return;
        }
        // A corner thumb has both alignments set, so both switches act on it.
        switch (thumb.VerticalAlignment)
        {
            case VerticalAlignment.Top:
                {
                    // Capping the change at ActualHeight minus MinHeight stops the rectangle from
                    // shrinking below its minimum height. The next check stops the top from rising
                    // above the canvas.
                    var delta = Math.Min(e.VerticalChange, grid.ActualHeight - grid.MinHeight);
                    if (Canvas.GetTop(grid) + delta < 0)
                    {
                        delta = -Canvas.GetTop(grid);
                    }

                    Canvas.SetTop(grid, Canvas.GetTop(grid) + delta);

                    try
                    {
                        // The top moved down by delta, so the height drops by the same amount and
                        // the bottom edge stays put. If the height is rejected, both changes are
                        // undone.
                        Height -= delta;
                    }
                    catch (ArgumentException)
                    {
                        Height += delta;
                        Canvas.SetTop(grid, Canvas.GetTop(grid) - delta);
                    }

                    break;
                }
            case VerticalAlignment.Bottom:
                {
                    // The sign is flipped so that Height -= delta grows the height. Dragging down
                    // 10 gives delta -10 and height +10.
                    var delta = Math.Min(-e.VerticalChange, grid.ActualHeight - grid.MinHeight);
                    // Growing is allowed only while the bottom stays inside the frame. Shrinking
                    // (delta >= 0) is always applied.
                    if (Canvas.GetTop(grid) + grid.Height + delta < Screen.ActualHeight || delta >= 0)
                    {
                        try
                        {
                            Height -= delta;
                        }
                        catch (ArgumentException)
                        {
                            Height += delta;
                        }
                    }

                    break;
                }
        }

        switch (thumb.HorizontalAlignment)
        {
            case HorizontalAlignment.Left:
                {
                    // Mirrors the top edge: capped at the minimum width, kept from passing the
                    // canvas's left side, and the width is reduced so the right edge stays fixed.
                    var delta = Math.Min(e.HorizontalChange, grid.ActualWidth - grid.MinWidth);
                    if (Canvas.GetLeft(grid) + delta < 0)
                    {
                        delta = -Canvas.GetLeft(grid);
                    }

                    Canvas.SetLeft(grid, Canvas.GetLeft(grid) + delta);
                    Width -= delta;
                    break;
                }
            case HorizontalAlignment.Right:
                {
                    // Mirrors the bottom edge, growing only while the right edge stays inside the
                    // frame.
                    var delta = Math.Min(-e.HorizontalChange, grid.ActualWidth - grid.MinWidth);
                    if (Canvas.GetLeft(grid) + grid.Width + delta < Screen.ActualWidth || delta >= 0)
                    {
                        Width -= delta;
                    }

                    break;
                }
        }
    }

    public event DragCompletedEventHandler SizeChanged;

    /// <summary>
    /// Fires once when a drag ends, not on each delta, forwarding the thumb's drag arguments.
    /// </summary>
    void ThumbWhiteBalance_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        SizeChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Scales each component by the ratio of the target size to the source size and rounds. X 50
    /// with source width 200 and target width 800 becomes 200.
    /// </summary>
    public static Rectangle ToCoordinateSystem(in Rectangle window, in Rectangle maxFrom, in Rectangle maxTo)
        => new(new Point(Convert.ToInt32((double)window.X / maxFrom.Width * maxTo.Width), Convert.ToInt32((double)window.Y / maxFrom.Height * maxTo.Height)),
                       new Size(Convert.ToInt32((double)window.Width / maxFrom.Width * maxTo.Width), Convert.ToInt32((double)window.Height / maxFrom.Height * maxTo.Height)));
}
