/*
 * Holds the poem shape's adjustable state (background image, colour, size, stretch mode, the
 * loaded poem detail and the current page) as properties that raise change notifications through
 * MvvmLight's Set, so bound views refresh when a value actually changes.
 */
using GalaSoft.MvvmLight;
using DalviTraModel;

namespace DalviTra
{
    /// <summary>
    /// 古诗文图形的扩展样式：背景与所选页签，改动时通知视图
    /// </summary>
    public class PoemExtStyle : ObservableObject
    {
        private string backgroundImage;
        public string BackgroundImage
        {
            get { return backgroundImage; }
            set { Set(ref backgroundImage, value); }
        }

        private string backgroundColor;
        public string BackgroundColor
        {
            get { return backgroundColor; }
            set { Set(ref backgroundColor, value); }
        }

        private double backgroundWidth;
        public double BackgroundWidth
        {
            get { return backgroundWidth; }
            set { Set(ref backgroundWidth, value); }
        }

        private double backgroundHeight;
        public double BackgroundHeight
        {
            get { return backgroundHeight; }
            set { Set(ref backgroundHeight, value); }
        }

        /// <summary>
        /// Starts as 拉伸 (stretch); the converter maps only 填充, 适应, 居中 and 平铺 to other settings, so
        /// this default and any unknown value keep the ImageBrush default.
        /// </summary>
        private string selectedBackgroundStretch = "拉伸";
        public string SelectedBackgroundStretch
        {
            get { return selectedBackgroundStretch; }
            set { Set(ref selectedBackgroundStretch, value); }
        }

        private PoemDetail poemDetail;
        public PoemDetail PoemDetail
        {
            get { return poemDetail; }
            set { Set(ref poemDetail, value); }
        }

        private int page;
        public int Page
        {
            get { return page; }
            set { Set(ref page, value); }
        }
    }
}
