using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherEditor
{
    /// <summary>
    /// A video or animated GIF element on the canvas, played by a MediaElement with the element's
    /// loop, mute, speed and opacity. The chroma-key shader (Shaders/VideoChromaKey.ps) is not in
    /// this source, so the media plays without keying, as in the runtime (002).
    /// </summary>
    internal sealed class ChromaKeyVideoControl : Border
    {
        private readonly MediaElement media = new MediaElement
        {
            LoadedBehavior = MediaState.Manual,
            UnloadedBehavior = MediaState.Manual,
            Stretch = Stretch.Fill
        };
        private bool loop;

        public ChromaKeyVideoControl()
        {
            Child = media;
            media.MediaEnded += (s, e) =>
            {
                if (!loop) return;
                media.Position = TimeSpan.Zero;
                media.Play();
            };
        }

        /// <summary>
        /// A null path applies the settings only; a control that plays nothing yet takes the
        /// element's own file.
        /// </summary>
        public void Apply(LauncherElementData item, string? path)
        {
            loop = item.MediaLoop;
            media.IsMuted = item.MediaMuted;
            media.Opacity = item.MediaOpacity <= 0 ? 1 : Math.Min(1, item.MediaOpacity);
            media.SpeedRatio = item.MediaSpeedRatio <= 0 ? 1 : item.MediaSpeedRatio;
            path ??= media.Source == null ? item.ImagePath : null;
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return;
            media.Source = new Uri(Path.GetFullPath(path), UriKind.Absolute);
            media.Play();
        }
    }
}
