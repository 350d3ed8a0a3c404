/*
 * Drives the poem browser dialog. Show makes it visible, loads the dynasty filters once and
 * requests a page of poems built from the search text, dynasty, author and page number. Changing
 * the dynasty resets the page and the author list and fetches both again. Changing the author or
 * the search text resets only the page, and a search runs after a 400 ms delay. Each page request
 * replaces AncientPoemDataItem and updates the totals, status text and empty state. Picking a poem
 * opens AncientPoemsDetailVM; inserting one fetches its detail and calls CreatePoemShape, which
 * downloads any audio and inserts a slide, with isLoading blocking a second insert meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DalviTra.ShapeHelper;
using DalviTraModel;
using DalviTraTools;
using DalviTraTools.HTTP;
using DalviTraTools.HTTPModel;
using DalviTraTools.Utils;

namespace DalviTra
{
    public class AncientPoemsDialogVM:BaseVM, ISolutionVM
    {
        /// <summary>
        /// Written by both the lazy getter and the constructor, so the last instance built is the
        /// one Instance returns.
        /// </summary>
        private static AncientPoemsDialogVM instance;

        public static AncientPoemsDialogVM Instance
        {
            get { return instance ?? (instance = new AncientPoemsDialogVM()); }
        }

        public IsShowChangedDelegate IsShowChangedEvent { get; set; }

        public AncientPoemsDialogVM() {

            instance = this;
        }

        private Visibility isShow = Visibility.Collapsed;
        public Visibility IsShow
        {
            get { return this.isShow; }
            set
            {
                // The change callback runs after every set, even when the value is unchanged.
                base.Set(ref this.isShow, value, "IsShow");

                if (IsShowChangedEvent != null)
                {
                    this.IsShowChangedEvent();
                }
            }
        }


        private bool _showNext;  
        public bool ShowNext
        {
            get { return this._showNext; }
            set { base.Set(ref this._showNext, value, "ShowNext"); }
        }

        private bool isShowLodingPic;

        public bool IsShowLodingPic
        {
            get { return this.isShowLodingPic; }
            set { base.Set(ref this.isShowLodingPic, value, "IsShowLodingPic"); }
        }

        private bool _isShowEmpty;
        public bool IsShowEmpty
        {
            get { return _isShowEmpty; }
            set { _isShowEmpty = value;
                RaisePropertyChanged("IsShowEmpty");
            }
        }



        private ObservableCollection<PoemPageData> _ancientPoemDataItem;

        public ObservableCollection<PoemPageData> AncientPoemDataItem
        {
            get { return _ancientPoemDataItem; }
            set
            {
                this._ancientPoemDataItem = value;
                RaisePropertyChanged("AncientPoemDataItem");
            }
        }

        private int _pageNo;

        /// <summary>
        /// The setter requests a new page before raising the change, and the request method raises
        /// PageNo again itself. Code that resets paging writes _pageNo directly so that only one
        /// request is sent.
        /// </summary>
        public int PageNo
        {
            get { return _pageNo; }
            set { _pageNo = value;
                RequireAncientPoemsPageData();
                RaisePropertyChanged("PageNo");
            }
        }

        private int _total_count;

        public int total_count
        {
            get { return _total_count; }
            set { _total_count = value;
                RaisePropertyChanged("total_count");
            }
        }

        
        private int totalpages;
        public int TotalPages
        {
            get { return totalpages; }
            set { base.Set(ref totalpages, value, "TotalPages"); }
        }



        private ObservableCollection<PoemTagDetail> _dynastyDataItem;

        public ObservableCollection<PoemTagDetail> DynastyDataItem
        {
            get { return _dynastyDataItem; }
            set
            {
                this._dynastyDataItem = value;
                RaisePropertyChanged("DynastyDataItem");
            }
        }


        private PoemTagDetail _selectedDynasty;

        public PoemTagDetail SelectedDynasty
        {
            get { return _selectedDynasty; }
            set
            {
                _selectedDynasty = value;
                // Writes the field rather than PageNo, so the page reset does not fire its own
                // request before the filters below are in place.
                this._pageNo = 0;
                // Authors depend on the dynasty, so the list and its page counter restart before
                // the first author page for the new dynasty is fetched.
                AuthorDataItem.Clear();
                this.authorPage = 0;
                RequireAncientPoemsAuthor(value);
                RequireAncientPoemsPageData();
                RaisePropertyChanged("SelectedDynasty");
            }
        }


        private ObservableCollection<PoemTagDetail> _authorDataItem = new ObservableCollection<PoemTagDetail>();
        public ObservableCollection<PoemTagDetail> AuthorDataItem
        {
            get { return _authorDataItem; }
            set
            {
                this._authorDataItem = value;
                RaisePropertyChanged("AuthorDataItem");
            }
        }

        private PoemTagDetail _selectedAuthor;

        public PoemTagDetail SelectedAuthor
        {
            get {

                // With no author chosen, a new placeholder with id 0 is returned, so readers never
                // get null and the page request sends 0. Each read builds a new object.
                if (this._selectedAuthor != null)
                {
                    return this._selectedAuthor;
                }
                return new PoemTagDetail { id = 0, name = "诗人"};

            }
            set
            {
                _selectedAuthor = value;
                this._pageNo = 0;
                RequireAncientPoemsPageData();
                RaisePropertyChanged("SelectedAuthor");
            }
        }

        private string searchText = "";
        public string SearchText
        {
            get { return this.searchText; }
            set
            {
                // Setting the same text returns early, so no search is scheduled.
                if (this.searchText == value)
                {
                    return;
                }
                this.searchText = value;
                RaisePropertyChanged("SearchText");

                // Schedules PoemSearch to run 400 ms later under the key "PoemSearch" instead of
                // searching inside the setter.
                TimerHelper.Deley(400, ()=> { PoemSearch(); }, "PoemSearch");
            }
        }

        private string _statusText;

        public string StatusText
        {
            get { return _statusText; }
            set { _statusText = value;
                RaisePropertyChanged("StatusText");
            }
        }
        
        /// <summary>
        /// Makes the dialog visible before loading, since PoemSearch ignores calls while it is
        /// hidden. Tags load once, but the poem page loads on every show.
        /// </summary>
        public void Show()
        {
            IsShow = Visibility.Visible;
            RequireAncientPoemsTag();
            RequireAncientPoemsPageData();
        }

        /// <summary>
        /// Both insert commands set this before work starts. CreatePoemShape or the failure paths
        /// clear it, so a second insert is ignored while one is running.
        /// </summary>
        public bool isLoading;
        public void CreatePoemShape(PoemDetail detail)
        {
            // In digital mode the insert is refused, and the flag must be cleared here because no
            // download callback will run.
            if (ShapesEditParams.PrepareEditorVM.IsDigital)
            {
                TipManager.Tips("暂不支持添加");
                isLoading = false;
                return;
            }

            Slide poemSlide = SlideFactory.BlankSlide();


            // Progress is shown only when there is audio, but the download call below runs either
            // way, and its callback is what builds the slide.
            if (!string.IsNullOrEmpty(detail.audio_url))
            {
                LoadingManager.Show("正在下载音频(0%)",false,15);
            }

            HttpDownloadHelper.DownloadFileToPresentation(detail.audio_url, (name, ifSuccess) =>
            {
                Shape audioShape = null;

                // A failed or skipped download leaves audioShape null, and the slide gets the poem
                // shape alone.
                if (ifSuccess)
                {
                    audioShape = ShapeFactory.AudioShapeFromPresentation(name);
                    LoadingManager.HideDelay("音频下载成功");
                }
                    
                poemSlide.shapes.Add(PoemShapeManager.GetPoemShape(new PoemExtStyle { PoemDetail = detail}));

                if (audioShape != null)
                {
                    double Pw = PrepareGlobalParams.CurrentPresentation.width;
                    double Ph = PrepareGlobalParams.CurrentPresentation.GetHeight();

                    // Position comes from the presentation size: for 1280 by 720 this passes x
                    // -640 and y 280. The shape is then locked.
                    audioShape.shapeStyle.SetRect(-Pw / 2, (Ph / 2) - 80);
                    audioShape.shapeStyle.IsLock = true;
                    poemSlide.shapes.Add(audioShape);
                }
             
                // Inserts the slide and clears the flag; this is the normal end of an insert.
                ShapesEditParams.PrepareEditorVM.InsertSlide(poemSlide, -1, true);
                isLoading = false;
            },
                progress =>
                {
                    // Progress is a fraction, so 0.456 shows as 45%.
                    LoadingManager.Change("正在下载音频(" + (int)(progress * 100) + "%)");
                }, "mp3");
        }





        private RelayCommand searchButton;

        public RelayCommand SearchButton
        {
            get
            {
                if (searchButton == null)
                {
                    searchButton = new RelayCommand(PoemSearch);
                }

                return searchButton;
            }
        }

        public void PoemSearch()
        {
            // Ignored while the dialog is hidden or the network is unreachable. Otherwise it
            // restarts at page 0 through the field, so only one request is sent.
            if (this.IsShow != Visibility.Visible)
            {
                return;
            }
            if (!HttpHelper.IfNetworkReachable)
            {
                return;
            }
            this._pageNo = 0;
            RequireAncientPoemsPageData();
        }

        

        private RelayCommand _closeSerchCommand;

        public RelayCommand CloseSerchCommand
        {
            get
            {
                return _closeSerchCommand ?? (_closeSerchCommand = new RelayCommand(()=>
                {
                    // Goes through the SearchText setter, so clearing runs the same delayed search
                    // with an empty filter.
                    this.SearchText = "";
                }));
            }
        }

        private RelayCommand<PoemPageData> _selectedAncientPoemsCommand;


        public RelayCommand<PoemPageData> SelectedAncientPoemsCommand
        {
            get
            {
                return _selectedAncientPoemsCommand ?? (_selectedAncientPoemsCommand = new RelayCommand<PoemPageData>((data) => {
                    // Sets ShowNext and hands the poem to the detail VM, which requests its detail
                    // itself.
                    this.ShowNext = true;
                    AncientPoemsDetailVM.Instance.Show(data);
                }));
            }
        }


        private RelayCommand<PoemPageData> _inAncientPoemsCommand;

        public RelayCommand<PoemPageData> InAncientPoemsCommand
        {
            get
            {
                return _inAncientPoemsCommand ?? (_inAncientPoemsCommand = new RelayCommand<PoemPageData>((data) => {
                    // Fetches the full detail first. A null detail or a request error clears the
                    // flag here, while success leaves the clearing to CreatePoemShape.
                    if (isLoading) return;
                    isLoading = true;
                    HttpHelper.Post(HttpParam.GetPoemDetail(data.id),
                        (result, response) =>
                        {
                            PoemDetail detail = response.GetData<PoemDetail>();
                            if (detail != null)
                            {
                                CreatePoemShape(detail);
                            }
                            else
                            {
                                isLoading = false;
                            }
                        },
                        err => {
                            isLoading = false;
                        }, false);

                }));
            }
        }

        private void RequireAncientPoemsTag()
        {
            try
            {
                this.IsShowLodingPic = true;
                // Tags are fetched once per instance; a non-null dynasty list means they are
                // already loaded.
                if (DynastyDataItem != null)
                {
                    this.IsShowLodingPic = false;
                    return;
                }

                HttpHelper.Post(HttpParam.GetPoemFilters(),
                    (result, response) =>
                    {
                        PoemTag data = response.GetData<PoemTag>();
                        // Once the dynasties arrive, the first author page is requested with no
                        // dynasty, which sends id 0.
                        this.DynastyDataItem = new ObservableCollection<PoemTagDetail>(data.dynasty_list);
                        this.RequireAncientPoemsAuthor(null);
                        this.IsShowLodingPic = false;
                    },
                    err => {
                        this.IsShowLodingPic = false;
                    }, false);

            }
            catch (Exception e)
            {
                this.IsShowLodingPic = false;
            }
        }


        public void RequireAncientPoemsAuthor(PoemTagDetail selectedDynasty)
        {
            try
            {

                // The flag marks a request in flight. A call made while one is pending returns
                // without fetching, and both callbacks and the catch clear the flag.
                if (isLoadedAuthor)
                {
                    return;
                }
                isLoadedAuthor = true;

                // authorPage picks the page and rises by one after each success. Consecutive calls
                // therefore append pages 0, 1, 2 to AuthorDataItem until a dynasty change resets
                // the counter.
                HttpHelper.Post(HttpParam.GetAuthorPageListByDynastyId(selectedDynasty == null ? 0 : selectedDynasty.id, this.authorPage),
                    (result, response) =>
                    {
                        foreach (var detail in response.GetListData<PoemTagDetail>())
                        {
                            this.AuthorDataItem.Add(detail);
                            
                        }

                        this.authorPage++;
                        isLoadedAuthor = false;

                    },
                    err => {
                     
                        isLoadedAuthor = false;
                    }, false);
            }
            catch (Exception e)
            {

                isLoadedAuthor = false;
            }
        }

        private void RequireAncientPoemsPageData()
        {
            // The list is nulled before the request, so the old page disappears and the failure
            // paths below can treat the list as empty.
            this.IsShowLodingPic = true;
            this.IsShowEmpty = false;
            this.AncientPoemDataItem = null;
            HttpHelper.Post(HttpParam.GetPoemPageList(this.SearchText,this.SelectedDynasty == null ? 0 :this.SelectedDynasty.id,this.SelectedAuthor == null ? 0 : this.SelectedAuthor.id,this.PageNo),
                (result, response) =>
                {
                    try
                    {
                        List<PoemPageData> list = response.GetListData<PoemPageData>();
                        this.total_count = Convert.ToInt32(response.paginator["total_count"]);
                        this.TotalPages = Convert.ToInt32(response.paginator["total_pages"]);

                        this.AncientPoemDataItem = new ObservableCollection<PoemPageData>(list);

                        // An empty page shows the empty state with no status text.
                        if (this.AncientPoemDataItem == null || (this.AncientPoemDataItem != null && this.AncientPoemDataItem.Count == 0))
                        {
                            this.StatusText = string.Empty;
                            this.IsShowEmpty = true;
                        }
                        else
                        {
                            // The status uses total_count, the count across all pages, not the
                            // number of items in this page.
                            this.StatusText = "当前为您搜到相关结果" + total_count + "个";

                        }
                        IsShowLodingPic = false;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        this.StatusText = string.Empty;
                        IsShowLodingPic = false;
                        // Since the list was nulled at the start, a failure before it is rebuilt
                        // shows the empty state.
                        if (this.AncientPoemDataItem == null || (this.AncientPoemDataItem != null && this.AncientPoemDataItem.Count == 0))
                        {
                            this.IsShowEmpty = true;
                        }
                    }
                },
                err =>
                {
                    this.StatusText = string.Empty;
                    IsShowLodingPic = false;
                    if (this.AncientPoemDataItem == null || (this.AncientPoemDataItem != null && this.AncientPoemDataItem.Count == 0))
                    {
                        this.IsShowEmpty = true;
                    }
                },false);
            // Raised after the request is sent, so bindings see the page number that request used.
            RaisePropertyChanged("PageNo");
        }

        /// <summary>
        /// True while an author request is pending.
        /// </summary>
        private bool isLoadedAuthor;
        /// <summary>
        /// Next author page to request; a dynasty change resets it to 0.
        /// </summary>
        private int authorPage;
    }
}
