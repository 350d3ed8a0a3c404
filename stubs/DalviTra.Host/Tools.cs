// Stand-in for the DalviTra editor's tools: files of the presentation, images, colours,
// tips, the loading note, timers, drag events and pages. Plain behaviour, no styling.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;

namespace DalviTra
{
    public static class FileManager
    {
        public enum LocalFileType { IMAGE }

        /// <summary>Asks the user for a local file; null when none is chosen.</summary>
        public static string ImportFileByType(LocalFileType type)
        {
            var dialog = new OpenFileDialog { Filter = "图片|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public static string GetPresentationPath(string fileName)
        {
            return Path.Combine(PrepareGlobalParams.CurrentPresentation.folder, fileName);
        }

        /// <summary>A new file name in the presentation folder, which is made when missing.</summary>
        internal static string NewPresentationFileName(string extension)
        {
            Directory.CreateDirectory(PrepareGlobalParams.CurrentPresentation.folder);
            return Guid.NewGuid().ToString("N") + extension;
        }
    }

    public static class ImageCompressHelper
    {
        /// <summary>Copies the image into the presentation folder under a new name; null on failure.</summary>
        public static string CompressImageFileToPresentation(string filePath)
        {
            try
            {
                var fileName = FileManager.NewPresentationFileName(Path.GetExtension(filePath));
                File.Copy(filePath, FileManager.GetPresentationPath(fileName));
                return fileName;
            }
            catch (Exception e)
            {
                LogHelper.Log(e.Message);
                return null;
            }
        }
    }

    public class ImageCache
    {
        public BitmapImage bitmapImage;
    }

    public static class ImageCacheHelper
    {
        private static readonly Dictionary<string, ImageCache> caches = new Dictionary<string, ImageCache>();

        public static ImageCache GetImageCache(string path)
        {
            if (!caches.TryGetValue(path, out var cache))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(path);
                image.EndInit();
                caches[path] = cache = new ImageCache { bitmapImage = image };
            }
            return cache;
        }
    }

    public static class LogHelper
    {
        public static void Log(string message) => Console.WriteLine(message);
    }

    public static class Singleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }

    /// <summary>A small palette popup beside the element; the chosen colour goes to the callback as "#RRGGBB".</summary>
    public class ColorPickerVM
    {
        private static readonly string[] colors = { "#FFFFFF", "#F4F5F9", "#FFF7E6", "#E6F7FF", "#13C2C2", "#8C8C8C", "#262626", "#000000" };

        public void Show(FrameworkElement element, string color, Action<string> callback)
        {
            var panel = new WrapPanel { Width = 96, Background = Brushes.White };
            var popup = new Popup { PlacementTarget = element, Child = panel, StaysOpen = false };
            foreach (var c in colors)
            {
                var button = new Button { Width = 24, Height = 24, Background = ColorHelper.StringToBrush(c), ToolTip = c, BorderThickness = new Thickness(c == color ? 2 : 0) };
                button.Click += (s, e) =>
                {
                    popup.IsOpen = false;
                    callback(c);
                };
                panel.Children.Add(button);
            }
            popup.IsOpen = true;
        }
    }

    public static class ColorHelper
    {
        public static Brush StringToBrush(string color) => (Brush)new BrushConverter().ConvertFromString(color);
    }

    /// <summary>The editor raises these while a shape is dragged on the slide.</summary>
    public static class CustomDragDropHelper
    {
        public static event EventHandler StaticBeginDrag;
        public static event EventHandler StaticFinishDrag;
    }

    public enum PageType { EDITOR_PAGE }

    public class PageManager
    {
        public static PageManager Instance { get; } = new PageManager();

        public PageType CurrentPage = PageType.EDITOR_PAGE;
    }
}

namespace DalviTraTools
{
    using DalviTra;

    public static class TipManager
    {
        public static void Tips(string text) => LogHelper.Log(text);
    }

    /// <summary>The editor's loading note; the stand-in writes it to the log.</summary>
    public static class LoadingManager
    {
        public static void Show(string text, bool cancelable, int timeoutSeconds) => LogHelper.Log(text);

        public static void Change(string text) => LogHelper.Log(text);

        public static void HideDelay(string text) => LogHelper.Log(text);
    }
}

namespace DalviTraTools.Utils
{
    public static class TimerHelper
    {
        private static readonly Dictionary<string, DispatcherTimer> timers = new Dictionary<string, DispatcherTimer>();

        /// <summary>Runs the action once no call with the same key has come for the given milliseconds.</summary>
        public static void Deley(int milliseconds, Action action, string key)
        {
            if (!timers.TryGetValue(key, out var timer))
            {
                timers[key] = timer = new DispatcherTimer();
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    ((Action)timer.Tag)();
                };
            }
            timer.Stop();
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            timer.Tag = action;
            timer.Start();
        }
    }
}
