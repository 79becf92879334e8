/*
 * Shows a live back-camera preview on a TextureView for the SynoNoera page and records to
 * temporary video files one after another. OnElementChanged inflates the layout and registers this
 * renderer as the surface listener. When the surface becomes available, the camera is opened, the
 * preview is oriented and a recording starts. Each record tap closes the current file, queues it
 * on the page's HighlightManager, starts a new file and processes the queue on a background task,
 * then shows the newest highlight's thumbnail, which fades out. Pinch gestures step the camera
 * zoom, and the page leaving the screen stops recording.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Media;
using Android.Views;
using Android.Widget;
using SynoNo.Core.Extensions;
using SynoNo.Data.PersistenceModels;
using SynoNo.Droid.Utils;
using SynoNo.Extensions;
using SynoNo.Pages.Video;
using Java.IO;
using Java.Lang;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Activity = Android.App.Activity;
using Exception = System.Exception;
using File = System.IO.File;
using Math = System.Math;
using Random = System.Random;

[assembly: ExportRenderer(typeof(SynoNoera), typeof(SynoNo.Droid.CustomRenderers.SynoNoeraRenderer))]

namespace SynoNo.Droid.CustomRenderers
{
    public class SynoNoeraRenderer : PageRenderer, TextureView.ISurfaceTextureListener
    {
        /// <summary>
        /// Copied into _cameraType in OnElementChanged; the recording profile lookup uses
        /// CameraFacing.Back directly whatever _cameraType holds.
        /// </summary>
        private const CameraFacing CameraF = CameraFacing.Back;

        /// <summary>
        /// The camera ID list from the Camera2 CameraManager is not kept; all capture below goes
        /// through the older Android.Hardware.Camera API.
        /// </summary>
        public SynoNoeraRenderer(Context context) : base(context)
        {
            ((Android.Hardware.Camera2.CameraManager) context.GetSystemService(Context.CameraService)).GetCameraIdList();
        }

        /// <summary>
        /// Cast to an int and passed to Camera.Open as the camera id when the surface appears.
        /// </summary>
        private CameraFacing _cameraType;
        /// <summary>
        /// Shared by preview, zoom and recording; opened when the surface appears and released when
        /// it is destroyed, after which it still holds the released object.
        /// </summary>
        private Camera _currentCamera;

        /// <summary>
        /// Surface availability drives startup: the camera opens, the texture view takes the
        /// surface's size, the preview is attached, and PrepareAndStartCamera orients it and starts
        /// recording.
        /// </summary>
        public void OnSurfaceTextureAvailable(Android.Graphics.SurfaceTexture surface, int width, int height)
        {
            _currentCamera = Camera.Open((int) _cameraType);
            _textureView.LayoutParameters = new FrameLayout.LayoutParams(width, height);
            _currentCamera.SetPreviewTexture(surface);
            PrepareAndStartCamera();
        }

        /// <summary>
        /// Finger spacing from the previous pinch event; OnTouchEvent compares the next Move
        /// against it.
        /// </summary>
        private float oldDist = 1f;

        /// <summary>
        /// Euclidean distance between pointers 0 and 1, so at least two pointers must be down;
        /// pointers at (0,0) and (30,40) give 50.
        /// </summary>
        private static float getFingerSpacing(MotionEvent e)
        {
            var x = e.GetX(0) - e.GetX(1);
            var y = e.GetY(0) - e.GetY(1);
            return (float) System.Math.Sqrt(x * x + y * y);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // One-finger events are consumed with no action, so only multi-touch reaches the zoom
            // logic.
            if (e.PointerCount == 1)
            {
                return true;
            }

            // Masking removes the pointer-index bits, so PointerDown matches whichever extra
            // finger lands.
            switch (e.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.PointerDown:
                    // The starting spacing is read when the second finger lands; each Move compares
                    // against the spacing of the previous Move, not the pinch start.
                    oldDist = getFingerSpacing(e);
                    break;
                case MotionEventActions.Move:
                    var newDist = getFingerSpacing(e);
                    // Only the direction counts: spacing going from 100 to 104 steps the zoom in
                    // by one, and equal spacing leaves it unchanged.
                    if (newDist > oldDist)
                    {
                        HandleZoom(true, _currentCamera);
                    }
                    else if (newDist < oldDist)
                    {
                        HandleZoom(false, _currentCamera);
                    }

                    oldDist = newDist;
                    break;
            }

            return true;
        }

        void HandleZoom(bool isZoomIn, Camera camera)
        {
            // Each call reads and writes the full parameter set, so a pinch issues one
            // SetParameters per Move event that changes the spacing.
            Camera.Parameters param = camera.GetParameters();
            if (param.IsZoomSupported)
            {
                int maxZoom = param.MaxZoom;
                int currentZoom = param.Zoom;
                if (isZoomIn && currentZoom < maxZoom)
                {
                    // Zoom is clamped to 0..MaxZoom; a zoom-in request at MaxZoom stays there.
                    currentZoom++;
                }
                else if (!isZoomIn && currentZoom > 0)
                {
                    currentZoom--;
                }

                param.Zoom = currentZoom;
                camera.SetParameters(param);
            }
            else
            {
                Android.Util.Log.Error("lv", "zoom not supported");
            }
        }

        /// <summary>
        /// Returning true tells the TextureView that the surface can be released once the camera is
        /// freed here.
        /// </summary>
        public bool
            OnSurfaceTextureDestroyed(Android.Graphics.SurfaceTexture surface)
        {
            _currentCamera.StopPreview();
            _currentCamera.Release();
            return true;
        }

        /// <summary>
        /// A size change re-runs orientation and preview start; the recording call inside does
        /// nothing while a file is already recording.
        /// </summary>
        public void OnSurfaceTextureSizeChanged(Android.Graphics.SurfaceTexture surface, int width, int height)
        {
            PrepareAndStartCamera();
        }

        public void OnSurfaceTextureUpdated(Android.Graphics.SurfaceTexture surface)
        {
        }


        /// <summary>
        /// The camera is locked to change focus mode and then unlocked, so the MediaRecorder can
        /// take it over. Audio and video sources are set before SetProfile, which MediaRecorder
        /// requires. Any exception from Prepare is not caught here.
        /// </summary>
        public void StartRecordingVideoToNewFile()
        {
            if (!_isRecording)
            {
                _tempVideoPath = SynoNo.Droid.Utils.AndroidVideo.GetNewTempVideoFile(true);

                _currentCamera.Lock();
                Camera.Parameters p = _currentCamera.GetParameters();
                p.FocusMode = Camera.Parameters.FocusModeContinuousVideo;
                _currentCamera.SetParameters(p);
                _currentCamera.Unlock();

                // One recorder is reused between files and reset before each;
                // StopRecordingAndCleanup nulls it, so a new one is built next time.
                _mediaRecorder = _mediaRecorder ?? new MediaRecorder();
                
                _mediaRecorder.Reset();
                _mediaRecorder.SetCamera(_currentCamera);
                _mediaRecorder.SetAudioSource(AudioSource.Mic);
                _mediaRecorder.SetVideoSource(VideoSource.Camera);

                try
                {
                    // Get throws when the device has no 1080p profile, and the High profile is
                    // used instead.
                    _mediaRecorder.SetProfile(CamcorderProfile.Get((int) CameraFacing.Back, CamcorderQuality.Q1080p));
                }
                catch (Exception)
                {
                    _mediaRecorder.SetProfile(CamcorderProfile.Get((int) CameraFacing.Back, CamcorderQuality.High));
                }

                _mediaRecorder.SetOutputFile(_tempVideoPath);
                // _orientation comes from the last PrepareAndStartCamera call, so the file's
                // rotation hint matches the preview orientation.
                _mediaRecorder.SetOrientationHint(_orientation);
                _mediaRecorder.Prepare();

                try
                {
                    // _isRecording becomes true only when Start succeeds; on failure the recorder
                    // is reset and the next record tap retries through RecordBtnTapped.
                    _mediaRecorder.Start();
                    _isRecording = true;
                }
                catch (Exception)
                {
                    _mediaRecorder.Reset();
                    CommonServiceLocator.ServiceLocator.Current.GetInstance<SynoNo.Core.Abstractions.IDialogService>()
                        .Toast("The camera could not start recording; tap record to try again.", true);
                }
            }
        }

        private MediaRecorder _mediaRecorder;
        private SynoNoera _page;
        private Android.Widget.Button _recordBtn;
        private string _tempVideoPath;
        private TextureView _textureView;
        private Android.Views.View _view;
        private Activity _activity;
        /// <summary>
        /// Keeps ProcessQueue to one background run at a time; the portrait-rotation handler waits
        /// on it before leaving the page.
        /// </summary>
        private bool _isProcessingQueue = false;
        /// <summary>
        /// Newest highlight from queue processing; the thumbnail tap opens it, and it is null until
        /// a run yields one.
        /// </summary>
        private Highlight _recentProcessedHighlight;
        private ImageView _videoThumb;
        /// <summary>
        /// Degrees used both for the preview display orientation and the recorder's orientation
        /// hint.
        /// </summary>
        private int _orientation;

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            // Setup and event subscriptions run only on the first attach of an element, never when
            // one is replaced or removed.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            _page = (SynoNoera) Element;
            _page.Appearing += ElementOnAppearing;
            _page.Disappearing += ElementOnDisappearing;
            _cameraType = CameraF; //default facing back  

            _activity = (Activity) Context;
            // Inflated without attaching and added as a child at the end; OnLayout then gives it
            // the renderer's full size.
            _view = _activity.LayoutInflater.Inflate(Resource.Layout.highlightscene, this, false);

            _textureView = _view.FindViewById<TextureView>(Resource.Id.textureView);
            _textureView.SurfaceTextureListener = this;

            _recordBtn = _view.FindViewById<Android.Widget.Button>(Resource.Id.recordBtn);
            _recordBtn.Click += RecordBtnTapped;

            _videoThumb = _view.FindViewById<ImageView>(Resource.Id.videothumb);
            _videoThumb.Click += VideoThumbOnClick;

            AddView(_view);
        }

        private async void VideoThumbOnClick(object sender, EventArgs e)
        {
            if (_recentProcessedHighlight == null)
            {
                return;
            }

            // The player is pushed without animation, and the page below it, this camera page, is
            // then removed from the stack.
            await _page.NavigationService.PushAsync(
                new FullScreenPlayer(_recentProcessedHighlight.FileLocations().Video.FullFilePath, 
                    _recentProcessedHighlight.Id, Core.Enums.VideoPlayerCloseAction.OpenEditHighlight, 
                    true), false, false);
            _page.NavigationService.RemovePageUnderCurrent();
        }


        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // The child is measured exactly at the renderer's size and placed at its origin;
            // bounds l=0, r=1080 give an exact width of 1080.
            int width = MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly);
            int height = MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly);
            _view.Measure(width, height);
            _view.Layout(0, 0, r - l, b - t);
        }

        private async void DeviceDisplayOnScreenMetricsChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // In portrait it waits in 500 ms steps while the queue is processing, stopping after
            // 51 waits (about 25.5 seconds), then pops the page without animation.
            if (e.DisplayInfo.Orientation == DisplayOrientation.Portrait)
            {
                var loops = 0;
                while (_isProcessingQueue)
                {
                    await Task.Delay(500);
                    loops++;
                    if (loops > 50)
                    {
                        break;
                    }
                }
                    
                await _page.NavigationService.PopAsync(false);
            }
        }

        private void ElementOnAppearing(object sender, EventArgs e)
        {
            // Subscribed on appearing and removed on disappearing, so rotation is only handled
            // while the page is visible.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplayOnScreenMetricsChanged;
        }

        private void ElementOnDisappearing(object sender, EventArgs e)
        {
            // Recording is stopped before unsubscribing, so the open file is closed whenever the
            // page leaves the screen.
            StopRecordingAndCleanup();
            DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplayOnScreenMetricsChanged;
        }

        private void PrepareAndStartCamera()
        {
            // The preview is stopped first so the display orientation is set on a stopped preview,
            // which is then restarted.
            _currentCamera.StopPreview();

            var disp = _activity.WindowManager.DefaultDisplay;
            if (disp.Rotation == SurfaceOrientation.Rotation0)
            {
                // Rotation0 maps to 90 degrees, Rotation90 to 0 and Rotation270 to 180; Rotation180
                // keeps the value set earlier.
                _orientation = 90;
                _currentCamera.SetDisplayOrientation(90);
            }

            if (disp.Rotation == SurfaceOrientation.Rotation90)
            {
                _orientation = 0;
                _currentCamera.SetDisplayOrientation(0);
            }

            if (disp.Rotation == SurfaceOrientation.Rotation270)
            {
                _orientation = 180;
                _currentCamera.SetDisplayOrientation(180);
            }

            _currentCamera.StartPreview();
            // Recording starts as soon as the preview runs; if a file is already recording this
            // call does nothing.
            StartRecordingVideoToNewFile();
        }

        private void RecordBtnTapped(object sender, EventArgs e)
        {
            // With nothing recording (the recorder failed to start) the tap tries to start again.
            if (!_isRecording)
            {
                StartRecordingVideoToNewFile();
                return;
            }

            // Stopping finalizes the current file, and its path is copied before
            // StartRecordingVideoToNewFile replaces _tempVideoPath. Stop throws when the recorder has
            // no data yet, right after starting; that file is dropped and recording starts over.
            _isRecording = false;
            try
            {
                _mediaRecorder.Stop();
            }
            catch (RuntimeException)
            {
                StartRecordingVideoToNewFile();
                return;
            }
            var copiedVideo = string.Copy(_tempVideoPath);
            // The button shows a progress ring rotating 180 degrees over 3 seconds; the one-shot
            // timer (returning false) then restores its rotation and image on the main thread.
            _recordBtn.SetBackgroundResource(Resource.Drawable.progressring);
            _recordBtn.Animate().Rotation(180).SetDuration(3000).Start();
            Device.StartTimer(TimeSpan.FromSeconds(3d), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _recordBtn.Rotation = 0;
                    _recordBtn.SetBackgroundResource(Resource.Drawable.recordbutton);
                        
                });
                return false;

            });

            // Only the last section is given; the first stays null and the length comes from
            // AppSettings.TrimmedVideoLength.
            _page.HighlightManager.AddToQueue(new HighlightQueue()
            {
                HighlightClipLastSection = copiedVideo,
                HighlightClipFirstSection = null,
                RequestedHighlightLength = Core.AppSettings.TrimmedVideoLength,
            });

            // The next file starts before queue processing, and processing runs on a background
            // task, so the gap between clips stays short.
            StartRecordingVideoToNewFile();
            ProcessQueue();
        }

        public void ProcessQueue()
        {
            // While a run is active this returns at once; the newly queued item stays in the
            // HighlightManager queue.
            if (_isProcessingQueue)
            {
                return;
            }

            _isProcessingQueue = true;
            Task.Run(async () =>
            {
                var result = await _page.HighlightManager.ProcessVideoQueueAsync();
                // Only the last highlight in the result drives the thumbnail and the thumbnail
                // tap.
                _recentProcessedHighlight = result.Highlights.LastOrDefault();
                if (_recentProcessedHighlight == null)
                {
                    _isProcessingQueue = false;
                    return;
                }

                // View changes are sent to the main thread: the thumbnail is decoded from its
                // file, shown fully opaque, and a fade is scheduled after 6 seconds.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _videoThumb.SetImageBitmap(
                        BitmapFactory.DecodeFile(_recentProcessedHighlight.FileLocations().Thumb.FullFilePath));
                    _videoThumb.Alpha = 1;
                    Device.StartTimer(TimeSpan.FromSeconds(6), HideVideoThumb);
                });
                _isProcessingQueue = false;
            });
        }

        /// <summary>
        /// Returns false so the 6-second timer fires once. It starts a 0.1-second repeating timer
        /// that lowers alpha by 0.2 on the main thread until it reaches 0 or less; from 1 that
        /// takes about half a second.
        /// </summary>
        private bool HideVideoThumb()
        {
            Device.StartTimer(TimeSpan.FromSeconds(.1), () =>
            {
                if (_videoThumb.Alpha <= 0f)
                {
                    return false;
                }
                
                Device.BeginInvokeOnMainThread(() =>
                {
                    _videoThumb.Alpha -= .2f;
                });
                
                return true;
            });
            return false;
        }

        /// <summary>
        /// Set only after MediaRecorder.Start succeeds, and cleared before Stop both on a tap and
        /// in cleanup.
        /// </summary>
        private bool _isRecording;
        private bool isSelling;

        private void StopRecordingAndCleanup()
        {
            // Stop throws when the recorder is not recording (IllegalStateException) or has no data
            // yet; either is ignored. The released recorder is dropped, so recording starts afresh
            // when the page's camera surface is back.
            try
            {
                _mediaRecorder?.Stop();
            }
            catch (RuntimeException)
            {
            }

            _isRecording = false;
            _mediaRecorder?.Release();
            _mediaRecorder = null;
            // Only the preview stops here; the camera itself is released in
            // OnSurfaceTextureDestroyed.
            _currentCamera?.StopPreview();
        }
    }
}
