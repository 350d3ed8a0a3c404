/*
 * Builds a poem shape's background brush from five bound values in fixed order: image path, colour
 * string, width, height and stretch mode.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// 古诗文背景：背景图、背景色、图宽、图高、拉伸方式 → 画刷
    /// </summary>
    public class PoemBackgroundConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string image = values[0] as string;
            string color = values[1] as string;
            // With no image, width, height and mode are ignored and the colour is used, or
            // transparent when the colour is empty too.
            if (string.IsNullOrEmpty(image))
            {
                return string.IsNullOrEmpty(color) ? Brushes.Transparent : ColorHelper.StringToBrush(color);
            }
            // The bitmap comes from the image cache, keyed by the path the file manager resolves.
            var brush = new ImageBrush(ImageCacheHelper.GetImageCache(FileManager.GetPresentationPath(image)).bitmapImage);
            switch (values[4] as string)
            {
                case "填充":
                    brush.Stretch = Stretch.UniformToFill;
                    break;
                case "适应":
                    brush.Stretch = Stretch.Uniform;
                    break;
                case "居中":
                    brush.Stretch = Stretch.None;
                    break;
                // Tiling repeats the image in tiles of the bound width and height in absolute
                // units; values 2 and 3 must be boxed doubles or the cast throws.
                case "平铺":
                    brush.TileMode = TileMode.Tile;
                    brush.ViewportUnits = BrushMappingMode.Absolute;
                    brush.Viewport = new Rect(0, 0, (double)values[2], (double)values[3]);
                    break;
            }
            return brush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
