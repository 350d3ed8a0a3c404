/*
 * Backs a poem shape on the slide and reads its settings from the shape's PoemExtStyle.
 * OnDataLoaded runs after the base class loads the data and does three things: it turns the stored
 * Page into one of five tab flags, fetches a default background image when the style has neither
 * image nor colour, and refreshes the size-based properties and left margin from the current
 * presentation. SelectTabCommand writes a new Page back to the style and records an editor action;
 * setting a Check flag does not change Page.
 */
using GalaSoft.MvvmLight.Command;
using Module.Core;
using DalviTra.ShapeHelper;
using DalviTraModel;
using DalviTraTools;
using DalviTraTools.HTTP;
using DalviTraTools.Utils;

namespace DalviTra
{
    public class PoemShapeVM:ShapeBaseVM
    {
        /// <summary>
        /// Null when there is no shape or its extension style is not a PoemExtStyle. OnDataLoaded
        /// and the tab command dereference it, so both need a poem style.
        /// </summary>
        public PoemExtStyle PoemExtData => Shape?.extensionStyle as PoemExtStyle;

        public PoemShapeVM()
        {
            // Turns on entries 2, 4, 6 and 8 of the base class's thumb list.
            ThumbVisibilities[2] = System.Windows.Visibility.Visible;
            ThumbVisibilities[4] = System.Windows.Visibility.Visible;
            ThumbVisibilities[6] = System.Windows.Visibility.Visible;
            ThumbVisibilities[8] = System.Windows.Visibility.Visible;
        }

        public static string DefaultBackImage = "https://assets.example/pictemp/7d19a1e8-0c02-45c4-8783-d3fb8c25a13f";

        public override void OnDataLoaded()
        {
            base.OnDataLoaded();

            // Picks the tab flag from the stored page. A page of 0 is rewritten to 1 so the stored
            // value matches the first tab, and any value outside 0 to 5 sets no flag. Flags are
            // never cleared here.
            switch (PoemExtData.Page)
            {
                case 0:
                    PoemExtData.Page = 1;
                    Check1 = true;
                    break;
                case 1:
                    Check1 = true;
                    break;
                case 2:
                    Check2 = true;
                    break;
                case 3:
                    Check3 = true;
                    break;
                case 4:
                    Check4 = true;
                    break;
                case 5:
                    Check5 = true;
                    break;
            }

            // 如果背景图和背景色都为空，则下载默认背景图
            if (string.IsNullOrEmpty(PoemExtData.BackgroundImage) && string.IsNullOrEmpty(PoemExtData.BackgroundColor))
            {
                // On success the downloaded file becomes the background and the colour is cleared;
                // on failure both stay empty.
                HttpDownloadHelper.DownloadFileToPresentation(DefaultBackImage, (name, suc) =>
                {
                    if (suc)
                    {
                        PoemExtData.BackgroundImage = name;
                        PoemExtData.BackgroundColor = null;
                    }
                });
            }
            // These values depend on the presentation size, so bindings are told to reread them.
            RaisePropertyChanged("ContentMaxHeight");
            RaisePropertyChanged("Pw");
            RaisePropertyChanged("Ph");
            var ratio = PrepareGlobalParams.CurrentPresentation.ratio;
            // A ratio of 1 or more gets 115 on the left and a ratio below 1 gets 55. The other
            // sides are 0, 20 and 10 in both cases.
            if (ratio >= 1)
            {
                LeftMargin = new System.Windows.Thickness(115,0,20,10);
            }

            if (ratio < 1)
            {
                LeftMargin = new System.Windows.Thickness(55,0,20,10);
            }

        }

        public double Pw {
            get {
                return PrepareGlobalParams.CurrentPresentation.width;
            }
        }
        public double Ph {
            get {
                return PrepareGlobalParams.CurrentPresentation.GetHeight();
            }
        }

        public double ContentMaxHeight {
            get {
                // Reserves 400 from the height: a 720 high presentation leaves 320, and a height
                // under 400 gives a negative value.
                return PrepareGlobalParams.CurrentPresentation.GetHeight() - 400;
            }
        }


        private System.Windows.Thickness _leftMargin;

        public System.Windows.Thickness LeftMargin
        {
            get { return _leftMargin; }
            set
            {
                
                _leftMargin = value;
                RaisePropertyChanged(nameof(LeftMargin));
            }
        }

        private bool _check1;
        public bool Check1
        {
            get { return _check1; }
            set
            {
                _check1 = value;

                RaisePropertyChanged("Check1");
            }
        }


        private bool _check2;
        public bool Check2
        {
            get { return _check2; }
            set {
                
                _check2 = value;
                RaisePropertyChanged("Check2");
            }
        }

        private bool _check3;
        public bool Check3
        {
            get { return _check3; }
            set
            {
                
                _check3 = value;
                RaisePropertyChanged("Check3");
            }
        }

        private bool _check4;
        public bool Check4
        {
            get { return _check4; }
            set
            {
                
                _check4 = value;
                RaisePropertyChanged("Check4");
            }
        }

        private bool _check5;
        public bool Check5
        {
            get { return _check5; }
            set
            {
                _check5 = value;
                RaisePropertyChanged("Check5");
            }
        }

        private RelayCommand<string> _selectTabCommand;
        public RelayCommand<string> SelectTabCommand
        {
            get
            {
                return _selectTabCommand ?? (_selectTabCommand = new RelayCommand<string>((data) =>
                {
                    // The tab parameter is parsed as an int and stored as the page, so a
                    // non-numeric parameter throws. The Check flags are not touched here.
                    PoemExtData.Page = int.Parse(data);

                    // Records a custom action with the editor after the page changes.
                    ShapesEditParams.PrepareEditorVM.AddAction(ActionType.Custom);
                   
                }));
            }
           
        }


    }
}
