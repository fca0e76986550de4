/*
 * A composite control combining a slider, a font or image icon, a header text and an optional
 * divider. It exposes their settings as plain properties and re-raises the slider's value changes.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using System;

namespace Gui;

public sealed partial class SeparatedSlider : UserControl
{
    public event RangeBaseValueChangedEventHandler ValueChanged;
    /// <summary>
    /// Re-raised with the inner slider as sender, not this control.
    /// </summary>
    void Slider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e) => ValueChanged?.Invoke(sender, e);

    public double Value { get => slider.Value; set => slider.Value = value; }
    public double Minimum { get => slider.Minimum; set => slider.Minimum = value; }
    public double Maximum { get => slider.Maximum; set => slider.Maximum = value; }

    public FontFamily FontFamily { get => icon.FontFamily; set => icon.FontFamily = value; }
    /// <summary>
    /// Assigning a glyph also makes the font icon visible.
    /// </summary>
    public string Glyph { get => icon.Glyph; set { icon.Glyph = value; icon.Visibility = Visibility.Visible; } }
    /// <summary>
    /// Assigning an image URI also makes the image icon visible.
    /// </summary>
    public Uri Source { get => imageIcon.UriSource; set { imageIcon.UriSource = value; imageIcon.Visibility = Visibility.Visible; } }

    public string Header { get => text.Text; set => text.Text = value; }
    public double StepFrequency { get => slider.StepFrequency; set => slider.StepFrequency = value; }

    /// <summary>
    /// False collapses the divider so it takes no layout space.
    /// </summary>
    public bool Divider { get => divider.Visibility == Visibility.Visible; set => divider.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }

    public bool IsEnabled { get => slider.IsEnabled; set => slider.IsEnabled = value; }

    public SeparatedSlider()
    {
        InitializeComponent();
    }
}
