/*
 * Finds a capture device group by its expected display name, opens it with exclusive access and
 * streams its frames into an on-screen Image. Frames arrive through the frame reader's event, are
 * converted to Bgra8 with ignored alpha and swapped into a single static back buffer, which a
 * UI-dispatcher callback drains into the preview's SoftwareBitmapSource. When capture fails,
 * Reconnect marks the control disconnected, shows a notice, raises Disconnected and rebuilds the
 * capture and reader. The next rendered frame then raises Connected and hides the notice. The
 * UvcLib initialization is polled after loading and again after each reconnect.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Media.Capture.Frames;
using Windows.Media.MediaProperties;

namespace Gui;

public sealed partial class Camera : UserControl
{
    public delegate void ConnectedEventHandler(object sender, EventArgs e);
    
    public delegate void DisconnectedEventHandler(object sender, EventArgs e);
    
    public delegate void LoadedEventHandler(object sender, EventArgs e);
    
    /// <summary>
    /// Raised once, the first time a frame has been rendered while the preview has a nonzero width.
    /// </summary>
    public event LoadedEventHandler Loaded;
    
    public event ConnectedEventHandler Connected;
    
    public event DisconnectedEventHandler Disconnected;
    
    /// <summary>
    /// Set in the constructor, so it refers to the most recently constructed Camera.
    /// </summary>
    public static Camera Singleton;
    
    public MediaFrameSourceGroup MediaFrameSourceGroup;
    
    public MediaCapture MediaCapture;
    
    private MediaFrameReader MediaFrameReader;
    /// <summary>
    /// Holds at most one pending frame, shared across all instances; a newer frame replaces an
    /// undrained one, which is then disposed.
    /// </summary>
    private static SoftwareBitmap backBitmapBuffer;
    /// <summary>
    /// Makes later dispatcher calls return at once while a drain loop is still awaiting inside
    /// UpdateImageSourceAsync.
    /// </summary>
    private bool taskFrameRenderRunning;
    private bool isFirstTime = true;
    /// <summary>
    /// Starts false, so the first rendered frame after Loaded also raises Connected.
    /// </summary>
    private bool IsConnected = false;
    
    public Image Frame
    {
        get { return imagePreview; }
    }
    
    public Camera()
    {
        App.Log("Camera::Camera()");
        this.InitializeComponent();
        Singleton = this;
    }
    
    private async void Camera_Loaded(object sender, RoutedEventArgs e)
    {
        App.Log("Camera::Camera_Loaded(sender, e)");
        // The overload is async void and is not awaited, so device setup runs alongside the
        // polling loop below.
        Camera_Loaded();

        try
        {
            // Retries every 100 ms until the library reports success, without blocking the UI
            // thread. A missing native DLL stops the loop and shows a dialog instead.
            while (!UvcLib.Initialize()) { await Task.Delay(100); }
        }
        catch (DllNotFoundException ex)
        {
            App.Log("EXCEPTION: " + ex.Message + "; " + ex.StackTrace);
            // The dialog is enqueued on the preview's dispatcher and attached to this control's
            // XamlRoot.
            imagePreview.DispatcherQueue.TryEnqueue(async () =>
            {
                ContentDialog dialog = new ContentDialog
                {
                    XamlRoot = XamlRoot,
                    Title = "Dll not found",
                    Content = ex.Message,
                    CloseButtonText = "Ok"
                };
                await dialog.ShowAsync();
            });
        }
    }

    private async void Camera_Loaded()
    {
        // Get available devices for capturing pictures
        App.Log("Camera::Camera_Loaded()");
        IReadOnlyList<MediaFrameSourceGroup> allGroups = await MediaFrameSourceGroup.FindAllAsync();

        // Retries every 100 ms until a group with the expected display name appears. The wait is
        // awaited, so the UI thread stays free.
        if (allGroups.Where(x => x.DisplayName == "Videology PixelHD").Count() == 0)
        {
            await Task.Delay(100);
            Camera_Loaded();
            return;
        }

        // If several groups share the name, the first one found is used.
        MediaFrameSourceGroup = allGroups.Where(x => x.DisplayName == "Videology PixelHD").First();
        MediaCapture = new MediaCapture();
        MediaCapture.Failed += Reconnect;
        // CPU memory preference is what lets each frame carry a SoftwareBitmap for the handler to
        // read.
        await MediaCapture.InitializeAsync(new MediaCaptureInitializationSettings()
        {
            SourceGroup = MediaFrameSourceGroup,
            SharingMode = MediaCaptureSharingMode.ExclusiveControl,
            MediaCategory = MediaCategory.Other,
            StreamingCaptureMode = StreamingCaptureMode.Video,
            MemoryPreference = MediaCaptureMemoryPreference.Cpu,
            PhotoCaptureSource = PhotoCaptureSource.VideoPreview,
        });
        // Created before the reader starts, because UpdateImageSourceAsync casts Source to
        // SoftwareBitmapSource; Reconnect keeps reusing this instance.
        imagePreview.Source = new SoftwareBitmapSource();

        // Only the group's first source is read.
        var frameSource = MediaCapture.FrameSources[MediaFrameSourceGroup.SourceInfos[0].Id];

        // Argb32 is requested, but the handler still converts any frame that is not Bgra8 with
        // ignored alpha.
        MediaFrameReader = await MediaCapture.CreateFrameReaderAsync(frameSource, MediaEncodingSubtypes.Argb32);
        MediaFrameReader.FrameArrived += FrameReader_FrameArrived;
        await MediaFrameReader.StartAsync();
    }

    /// <summary>
    /// Each new MediaCapture subscribes this method to Failed, so every later failure runs it
    /// again.
    /// </summary>
    private async void Reconnect(MediaCapture sender, object e)
    {
        IsConnected = false;
        imagePreview.DispatcherQueue.TryEnqueue(() =>
        {
            cameraDisconnectedText.Visibility = Visibility.Visible;
        });

        if (Disconnected != null) Disconnected(this, EventArgs.Empty);

        IReadOnlyList<MediaFrameSourceGroup> allGroups = await MediaFrameSourceGroup.FindAllAsync();

        // Retries by calling itself after a 100 ms sleep until a matching group appears.
        if (allGroups.Where(x => x.DisplayName == "Videology PixelHD").Count() == 0)
        {
            Thread.Sleep(100);
            Reconnect(sender, e);
            return;
        }

        MediaFrameSourceGroup = allGroups.Where(x => x.DisplayName == "Videology PixelHD").First();
        // The failed capture and its reader are released before the new ones take the device.
        MediaFrameReader?.Dispose();
        sender.Dispose();
        MediaCapture = new MediaCapture();
        MediaCapture.Failed += Reconnect;
        await MediaCapture.InitializeAsync(new MediaCaptureInitializationSettings()
        {
            SourceGroup = MediaFrameSourceGroup,
            SharingMode = MediaCaptureSharingMode.ExclusiveControl,
            MediaCategory = MediaCategory.Other,
            StreamingCaptureMode = StreamingCaptureMode.Video,
            MemoryPreference = MediaCaptureMemoryPreference.Cpu,
        });

        var frameSource = MediaCapture.FrameSources[MediaFrameSourceGroup.SourceInfos[0].Id];
        MediaFrameReader = await MediaCapture.CreateFrameReaderAsync(frameSource, MediaEncodingSubtypes.Argb32);
        MediaFrameReader.FrameArrived += FrameReader_FrameArrived;
        await MediaFrameReader.StartAsync();

        // Polled only after the new reader has started.
        while (!UvcLib.Initialize()) { Thread.Sleep(100); }
    }

    private void Camera_Unloaded(object sender, RoutedEventArgs e)
    {
        // The reader is null when the control unloads before the camera was set up.
        if (MediaFrameReader != null) MediaFrameReader.FrameArrived -= FrameReader_FrameArrived;
        MediaFrameReader?.Dispose();
        MediaCapture?.Dispose();
    }
    private void FrameReader_FrameArrived(MediaFrameReader sender, MediaFrameArrivedEventArgs args)
    {
        // TryAcquireLatestFrame will return the latest frame that has not yet been acquired.
        // This can return null if there is no such frame, or if the reader is not in the
        // "Started" state. The latter can occur if a FrameArrived event was in flight
        // when the reader was stopped.
        using (var frame = sender.TryAcquireLatestFrame())
        {
            SoftwareBitmap softwareBitmap = frame?.VideoMediaFrame?.SoftwareBitmap;

            if (softwareBitmap != null)
            {
                // Swap the processed frame to backBitmapBuffer and dispose of the unused image.
                if (softwareBitmap.BitmapPixelFormat != BitmapPixelFormat.Bgra8 || softwareBitmap.BitmapAlphaMode != BitmapAlphaMode.Ignore)
                {
                    softwareBitmap = SoftwareBitmap.Convert(softwareBitmap, BitmapPixelFormat.Bgra8, BitmapAlphaMode.Ignore);
                }

                // Example: the buffer holds A and frame B arrives, so B is stored, A is returned
                // and disposed, and only the newest frame gets rendered.
                softwareBitmap = Interlocked.Exchange(ref backBitmapBuffer, softwareBitmap);
                softwareBitmap?.Dispose();

                // A call is enqueued for every frame, and the running-flag guard collapses calls
                // that overlap a drain.
                _ = imagePreview.DispatcherQueue.TryEnqueue(
                    DispatcherQueuePriority.High,
                    UpdateImageSourceAsync);
            }
        }
    }
    private async void UpdateImageSourceAsync()
    {
        if (this.taskFrameRenderRunning == false)
        {
            this.taskFrameRenderRunning = true;

            SoftwareBitmap softwareBitmap;
            // Repeats until the buffer is empty, which picks up frames stored during the await
            // below.
            while ((softwareBitmap = Interlocked.Exchange(ref backBitmapBuffer, null)) != null)
            {
                await ((SoftwareBitmapSource)imagePreview.Source).SetBitmapAsync(softwareBitmap);
                // Disposed only after SetBitmapAsync has completed with it.
                softwareBitmap.Dispose();
            }

            // A zero ActualWidth means the preview has not been laid out, so Loaded waits for a
            // later frame.
            if (Loaded != null && isFirstTime && imagePreview.ActualWidth != 0)
            {
                isFirstTime = false;
                Loaded(this, EventArgs.Empty);
            }
            // On the first render Loaded clears isFirstTime just above, so Connected fires in the
            // same call; after a Reconnect, IsConnected is false again and the next frame raises
            // it.
            if (Connected != null && !isFirstTime && !IsConnected && imagePreview.ActualWidth != 0)
            {
                IsConnected = true;
                Connected(this, EventArgs.Empty);
                cameraDisconnectedText.Visibility = Visibility.Collapsed;
            }

            // Cleared on every path through the drain, so the next dispatched call can render
            // again.
            this.taskFrameRenderRunning = false;
        }
    }
}
