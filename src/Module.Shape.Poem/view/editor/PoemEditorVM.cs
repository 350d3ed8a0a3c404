/*
 * Editor view model for a poem shape's background, kept as a single shared instance through
 * EditorInstance. RaiseProperty caches the first selected PoemShapeVM in poemVM. The color setter,
 * UseBackgroundImage and SelectedRect then write background color, image, pixel size and stretch
 * mode into that shape's PoemExtData, and the first two record a MODIFY action on it. Show fetches
 * the background categories from the server once, and picking a category fetches its image list
 * while the loading and empty flags are driven. A background image comes either from a local file,
 * which is compressed into the presentation, or from downloading the default image or a listed
 * one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace DalviTra
{
    public sealed class PoemEditorVM : EditorInstance<PoemEditorVM>
    {
        private bool _isShowLodingPic;
        private bool _isShowEmpty;
        private ObservableCollection<PoemBackGroundType> _backgroundTypeDataItem;
        private PoemBackGroundType _selectedBackgroundType;

        public PoemEditorVM()
        {
            instance = this;
            RegisterPage(this);

        }

        private ObservableCollection<PoemBackGroundImage> _poemBackGroundImageDataItem;
        private RelayCommand openLocalFileClick;
        private RelayCommand defaultBackGroundClick;
        private RelayCommand<FrameworkElement> fillColorClick;
        private RelayCommand<PoemBackGroundImage> changeShapeImageCommand;

        #region 属性绑定

        /// <summary>
        /// 使用图片填充
        /// </summary>
        public string BackgroundImage
        {
            get
            {
                // With no selection or IfShow false, the getter returns an empty string. If the
                // first selected shape is not a poem, it returns null instead.
                if (SelectShapeVMManager.CurrentSelectShapeVMs != null && SelectShapeVMManager.CurrentSelectShapeVMs.Count != 0 && IfShow)
                {
                    PoemShapeVM poemShapeVM = SelectShapeVMManager.CurrentSelectShapeVMs[0] as PoemShapeVM;
                    return poemShapeVM != null ? poemShapeVM.PoemExtData.BackgroundImage : null;
                }
                return string.Empty;

            }
            set
            {
                // This setter writes to the first selected shape directly, not through poemVM. It
                // records no action and measures no size, and it raises its notification even when
                // nothing was written.
                if (SelectShapeVMManager.CurrentSelectShapeVMs != null && SelectShapeVMManager.CurrentSelectShapeVMs.Count != 0 && IfShow)
                {
                    PoemShapeVM poemShapeVM = SelectShapeVMManager.CurrentSelectShapeVMs[0] as PoemShapeVM;
                    if (poemShapeVM != null) poemShapeVM.PoemExtData.BackgroundImage = value;
                }
                RaisePropertyChanged("BackgroundImage");
            }
        }

        public bool IsShowLodingPic
        {
            get { return _isShowLodingPic; }
            set
            {
                _isShowLodingPic = value;
                RaisePropertyChanged("IsShowLodingPic");
            }
        }

        public bool IsShowEmpty
        {
            get { return _isShowEmpty; }
            set
            {
                _isShowEmpty = value;
                RaisePropertyChanged("IsShowEmpty");
            }
        }

        public ObservableCollection<PoemBackGroundType> BackgroundTypeDataItem
        {
            get { return _backgroundTypeDataItem; }
            set
            {
                _backgroundTypeDataItem = value;
                RaisePropertyChanged("BackgroundTypeDataItem");
            }
        }

        public PoemBackGroundType SelectedBackgroundType
        {
            get { return _selectedBackgroundType; }
            set
            {
                _selectedBackgroundType = value;
                // Every assignment starts a network request for that category's images, so the
                // value must be non-null.
                RequireAncientPoemsBackgroundImage(value);
                RaisePropertyChanged("SelectedBackgroundType");
            }
        }

        public ObservableCollection<PoemBackGroundImage> PoemBackGroundImageDataItem
        {
            get { return _poemBackGroundImageDataItem; }
            set
            {
                _poemBackGroundImageDataItem = value;
                RaisePropertyChanged("PoemBackGroundImageDataItem");
            }
        }

        /// <summary>
        /// The five stretch modes offered in the editor. "拉伸" is the default, and the color and
        /// image paths reset the mode to it.
        /// </summary>
        private ObservableCollection<string> backgroundImageStretchDataItem = new ObservableCollection<string>() { "填充", "适应", "拉伸", "居中", "平铺" };
        public ObservableCollection<string> BackgroundImageStretchDataItem
        {
            get { return backgroundImageStretchDataItem; }
            set { Set(ref backgroundImageStretchDataItem, value); }
        }

        private string selectedBackgroundStretch = "拉伸";
        public string SelectedBackgroundStretch
        {
            get { return selectedBackgroundStretch; }
            set
            {
                // MvvmLight's Set skips the notification when the value is unchanged, but
                // SelectedRect still runs, so the stored stretch is rewritten every time.
                Set(ref selectedBackgroundStretch, value);
                SelectedRect(value);
            }
        }

        public string BackgroundColor
        {
            get
            {
                if (SelectShapeVMManager.CurrentSelectShapeVMs != null && SelectShapeVMManager.CurrentSelectShapeVMs.Count != 0 && IfShow)
                {
                    // The guard checks the selection list, but the value is read from the first
                    // entry of ShapesEditParams.PrepareEditorVM.ShapeVMList.
                    PoemShapeVM poemShapeVM = ShapesEditParams.PrepareEditorVM.ShapeVMList[0] as PoemShapeVM;
                    return poemShapeVM != null ? poemShapeVM.PoemExtData.BackgroundColor : null;
                }
                return null;
            }
            set
            {
                // Nothing happens until RaiseProperty has cached a poem shape. Clearing the image
                // and zeroing its size lets the color take effect. Assigning null here, as the
                // download callbacks do, still clears the image and records an action.
                if (poemVM == null) return;
                poemVM.PoemExtData.BackgroundImage = "";
                poemVM.PoemExtData.BackgroundColor = value;
                poemVM.PoemExtData.BackgroundWidth = 0;
                poemVM.PoemExtData.BackgroundHeight = 0;

                // Trace: the image is now "", which is non-null and lacks "defult". The mode is
                // not "平铺", so SelectedRect skips measuring and stores "拉伸" in the shape's data.
                SelectedBackgroundStretch = "拉伸";

                RaisePropertyChanged("BackgroundColor");
                RaisePropertyChanged("BackgroundImage");
                RaisePropertyChanged("BackgroundStretch");
                RaisePropertyChanged("BackgroundRect");
                ShapesEditParams.PrepareEditorVM.AddAction(ActionType.MODIFY, null, poemVM.Shape);
            }
        }

        #endregion

        #region 命令
        public RelayCommand OpenLocalFileClick
        {
            get
            {
                return openLocalFileClick ?? (openLocalFileClick = new RelayCommand(() =>
                {
                    // An empty path, for example from a cancelled file dialog, ends the command
                    // silently. An empty result from compression is only logged.
                    string filePath = FileManager.ImportFileByType(FileManager.LocalFileType.IMAGE);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        var fileName = ImageCompressHelper.CompressImageFileToPresentation(filePath);
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            UseBackgroundImage(fileName);
                        }
                        else
                        {
                            LogHelper.Log("预览图导入失败");
                        }
                    }
                }));
            }
        }

        public RelayCommand DefaultBackGroundClick
        {
            get
            {
                return defaultBackGroundClick ?? (defaultBackGroundClick = new RelayCommand(() =>
                {
                    // The download completes through a callback. On success, the color setter
                    // first clears the background and records the action, and then the image
                    // setter stores the downloaded name.
                    HttpDownloadHelper.DownloadFileToPresentation(PoemShapeVM.DefaultBackImage, (name, ifSuccess) =>
                    {
                        if (ifSuccess)
                        {
                            BackgroundColor = null;
                            BackgroundImage = name;
                        }
                    });
                }));
            }
        }

        public RelayCommand<FrameworkElement> FillColorClick
        {
            get
            {
                return fillColorClick ?? (fillColorClick = new RelayCommand<FrameworkElement>((element) =>
                {
                    // The picker is anchored to the clicked element and starts from the current
                    // color. The chosen color goes through the BackgroundColor setter, so it
                    // clears any image and records an action.
                    Singleton<ColorPickerVM>.Instance.Show(element, BackgroundColor, (c) =>
                    {
                        BackgroundColor = c;
                    });
                }));
            }
        }

        public RelayCommand<PoemBackGroundImage> ChangeShapeImageCommand
        {
            get
            {
                return changeShapeImageCommand ?? (changeShapeImageCommand = new RelayCommand<PoemBackGroundImage>((element) =>
                 {
                     // The command parameter must be a non-null PoemBackGroundImage, because its
                     // url is read without a check.
                     HttpDownloadHelper.DownloadFileToPresentation(element.url, (name, ifSuccess) =>
                     {
                         if (ifSuccess)
                         {
                             BackgroundColor = null;
                             BackgroundImage = name;
                         }
                     });
                 }));
            }
        }
        #endregion

        #region 方法

        private void SetBackgroundSize(string fileName)
        {
            // The size is taken from the cached bitmap at the file's presentation path, in pixels
            // rather than device-independent units.
            BitmapImage bitmapSource = ImageCacheHelper.GetImageCache(FileManager.GetPresentationPath(fileName)).bitmapImage;
            poemVM.PoemExtData.BackgroundWidth = bitmapSource.PixelWidth;
            poemVM.PoemExtData.BackgroundHeight = bitmapSource.PixelHeight;
        }

        private void SelectedRect(string stretchType)
        {
            // Nothing is written when no poem shape is cached, when the image is null, or when its
            // name contains "defult". Only "平铺" re-measures the image before the mode is stored.
            if (poemVM != null && poemVM.PoemExtData.BackgroundImage != null && !poemVM.PoemExtData.BackgroundImage.Contains("defult"))
            {
                if (stretchType == "平铺")
                {
                    SetBackgroundSize(poemVM.PoemExtData.BackgroundImage);
                }
                poemVM.PoemExtData.SelectedBackgroundStretch = stretchType;
            }
        }
        private void RequireAncientPoemsBackGroundType()
        {
            // Categories are fetched only while the list is empty. An empty or failed response
            // leaves it empty, so the next Show asks again.
            if (BackgroundTypeDataItem != null && BackgroundTypeDataItem.Count != 0)
            {
                return;
            }
            HttpHelper.Post(HttpParam.GetPoemBackGroundPictureTypeList(), (result, response) =>
                {
                    //解析数据
                    try
                    {
                        List<PoemBackGroundType> poemBackGroundTypeList = new List<PoemBackGroundType>();
                        List<PoemBackGroundType> poemBackGroundTypeDataItem = response.GetListData<PoemBackGroundType>();
                        if (poemBackGroundTypeDataItem.Count != 0)
                        {
                            // Trace: if the server returns three categories, the list holds four,
                            // with "全部" (type 0) first. Selecting index 0 below then requests the
                            // images for type 0.
                            poemBackGroundTypeList.Add(new PoemBackGroundType() { name = "全部", type = 0 });
                            poemBackGroundTypeList.AddRange(poemBackGroundTypeDataItem);
                        }
                        BackgroundTypeDataItem = new ObservableCollection<PoemBackGroundType>(poemBackGroundTypeList);
                        if (BackgroundTypeDataItem != null && BackgroundTypeDataItem.Count != 0)
                        {
                            SelectedBackgroundType = BackgroundTypeDataItem[0];
                        }
                    }
                    catch (Exception e)
                    {
                        // A parse failure is only written to the console, and the failure callback
                        // does nothing, so the category list keeps its previous value.
                        Console.WriteLine(e);
                    }
                }, (err) =>
                {
                    //请求失败了
                }, false, true);
        }

        private void RequireAncientPoemsBackgroundImage(PoemBackGroundType type)
        {
            //加载中
            IsShowLodingPic = true;
            // Each outcome clears the loading flag. An empty list, a parse exception such as a
            // null list passed to the ObservableCollection constructor, or a request failure shows
            // the empty state.
            IsShowEmpty = false;

            HttpHelper.Post(HttpParam.GetPoemBackGroundPictureList(type.type), (result, response) =>
                {
                    //解析数据
                    try
                    {
                        List<PoemBackGroundImage> poemBackGroundImageDataItem = response.GetListData<PoemBackGroundImage>();
                        PoemBackGroundImageDataItem = new ObservableCollection<PoemBackGroundImage>(poemBackGroundImageDataItem);

                        //空
                        if (PoemBackGroundImageDataItem == null || PoemBackGroundImageDataItem.Count == 0)
                        {
                            IsShowEmpty = true;
                        }
                        IsShowLodingPic = false;

                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        IsShowLodingPic = false;
                        IsShowEmpty = true;
                    }
                }, (err) =>
                {
                    //请求失败了
                    IsShowLodingPic = false;
                    IsShowEmpty = true;
                }, false, true);
        }

        public override void Show()
        {
            base.Show();
            // The editor is shown before the category request, so an already loaded list is kept
            // and no new request is made.
            RequireAncientPoemsBackGroundType();
        }

        public void UseBackgroundImage(string fileName)
        {
            if (poemVM != null)
            {
                // The color is cleared so that the image is used, and the pixel size is measured
                // right away whatever stretch mode follows. The image must therefore be readable
                // from the image cache.
                poemVM.PoemExtData.BackgroundColor = null;
                poemVM.PoemExtData.BackgroundImage = fileName;
                SetBackgroundSize(fileName);

                // Resetting the mode runs SelectedRect, which stores "拉伸" unless the file name
                // contains "defult".
                SelectedBackgroundStretch = "拉伸";

                RaisePropertyChanged("BackgroundColor");
                RaisePropertyChanged("BackgroundImage");
                RaisePropertyChanged("BackgroundStretch");
                RaisePropertyChanged("BackgroundRect");
                ShapesEditParams.PrepareEditorVM.AddAction(ActionType.MODIFY, null, poemVM.Shape);
            }
        }

        #endregion

        /// <summary>
        /// The first selected shape as a PoemShapeVM. It is null when nothing is selected or the
        /// first shape is not a poem, and the color, image and stretch writers then do nothing.
        /// </summary>
        PoemShapeVM poemVM { get; set; }
        public override void RaiseProperty()
        {
            // These notifications fire before poemVM is refreshed. The BackgroundImage getter
            // reads the selection directly and does not depend on poemVM.
            RaisePropertyChanged("BackgroundColor");
            RaisePropertyChanged("BackgroundImage");
            RaisePropertyChanged("BackgroundStretch");
            RaisePropertyChanged("BackgroundRect");
            if (SelectShapeVMManager.CurrentSelectShapeVMs != null && SelectShapeVMManager.CurrentSelectShapeVMs.Count != 0)
            {
                poemVM = SelectShapeVMManager.CurrentSelectShapeVMs[0] as PoemShapeVM;
                // Copying the stored mode back through the setter runs SelectedRect, which writes
                // the same mode back and re-measures the image if it is "平铺".
                if (poemVM != null) SelectedBackgroundStretch = poemVM.PoemExtData.SelectedBackgroundStretch;
            }
            else
            {
                poemVM = null;
            }
        }
    }
}
