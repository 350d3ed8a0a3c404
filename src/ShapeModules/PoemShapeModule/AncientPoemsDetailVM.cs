/*
 * Backs the poem detail pane. Show stores the chosen poem and posts a detail request. The response
 * fills PoemDetail and sets Check1, which puts the background text into Content. Each Check
 * setter, when set true, rebuilds Content from one list of PoemDetail and sets StatusText to a
 * fallback message when nothing came out. The copy and text-shape commands read Content. The
 * insert command passes PoemDetail to AncientPoemsDialogVM.Instance and shares its isLoading flag,
 * so a second insert is ignored while one runs.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using DalviTra.ShapeHelper;
using DalviTraModel;
using DalviTraTools;
using DalviTraTools.HTTP;
using DalviTraTools.Utils;

namespace DalviTra
{
    class AncientPoemsDetailVM:BaseVM
    {
        /// <summary>
        /// Both the lazy getter and the constructor write this field, so Instance returns whichever
        /// instance was built last.
        /// </summary>
        private static AncientPoemsDetailVM instance;

        public static AncientPoemsDetailVM Instance
        {
            get { return instance ?? (instance = new AncientPoemsDetailVM()); }
        }

        public AncientPoemsDetailVM()
        {
            instance = this;
        }

        private string _content;

        /// <summary>
        /// Text for the current tab. The Check setters rebuild it, and the copy and text-shape
        /// commands read it.
        /// </summary>
        public string Content
        {
            get { return _content; }
            set { _content = value;
                RaisePropertyChanged("Content");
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

        private PoemPageData _selectedAncientPoem;

        public PoemPageData SelectedAncientPoem
        {
            get { return _selectedAncientPoem; }
            set { _selectedAncientPoem = value;
                RaisePropertyChanged("SelectedAncientPoem");
            }
        }

        private PoemDetail _poemDetail;
        /// <summary>
        /// Set from the detail response. Each Check setter reads its own list from it.
        /// </summary>
        public PoemDetail PoemDetail
        {
            get { return _poemDetail; }
            set { _poemDetail = value;
                RaisePropertyChanged("PoemDetail");
            }
        }

        private bool _check1;

        public bool Check1
        {
            get { return _check1; }
            set
            {
                _check1 = value;
                // Only a true value rebuilds the text. Setting false just stores the flag and
                // leaves Content as the last tab set to true left it.
                if (value)
                {
                    // Both are cleared first, so the loop below appends to an empty string and the
                    // empty check sees only this list.
                    StatusText = string.Empty;
                    Content = string.Empty;
                    if (PoemDetail != null && PoemDetail.poem_background_list != null)
                    {
                        foreach (var poemContent in PoemDetail.poem_background_list)
                        {
                            // Background items are joined with no separator.
                            this.Content += poemContent.content;
                        }
                    }

                    // Covers a null detail, a missing list, an empty list and items whose text is
                    // all empty.
                    if (string.IsNullOrEmpty(Content))
                    {
                        StatusText = "当前还没有创作背景呢～";
                    }
                }


                RaisePropertyChanged("Check1");
            }
        }


        private bool _check2;

        public bool Check2
        {
            get { return _check2; }
            set
            {
                _check2 = value;
                if (value)
                {
                    StatusText = string.Empty;
                    Content = string.Empty;
                    if (PoemDetail != null && PoemDetail.sentence_translation_list != null)
                    {
                        foreach (var poemContent in PoemDetail.sentence_translation_list)
                        {
                            // Each translation item gets a CRLF after it, so items a and b give a,
                            // CRLF, b, CRLF. A single item is enough to make Content non-empty
                            // even if its own text is empty.
                            this.Content += poemContent.content + "\r\n";
                        }
                    }
                    if (string.IsNullOrEmpty(Content))
                    {
                        StatusText = "当前还没有译文呢～";
                    }
                }
              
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
                if (value)
                {
                    StatusText = string.Empty;
                    Content = string.Empty;
                    if (PoemDetail != null && PoemDetail.sentence_remark_list != null)
                    {
                        foreach (PoemContent poemContent in PoemDetail.sentence_remark_list)
                        {
                            // Uses the same CRLF join as the translation tab.
                            this.Content += poemContent.content + "\r\n";
                        }
                    }

                    if (string.IsNullOrEmpty(Content))
                    {
                        StatusText = "当前还没有注释呢～";
                    }
                }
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
                if (value)
                {
                    StatusText = string.Empty;
                    Content = string.Empty;
                    if (PoemDetail != null && PoemDetail.poem_appreciation_list != null)
                    {
                        foreach (var poemContent in PoemDetail.poem_appreciation_list)
                        {
                            // Appreciation items, like background items, are joined with no
                            // separator.
                            this.Content += poemContent.content;
                        }
                    }

                    if (string.IsNullOrEmpty(Content))
                    {
                        StatusText = "当前还没有赏析呢～";
                    }
                }
                RaisePropertyChanged("Check4");
            }
        }
        /// <summary>
        /// Entry point from the list dialog. The poem must be non-null because the request reads
        /// its id, and the detail arrives later through the callback.
        /// </summary>
        public void Show(PoemPageData poem) {
            SelectedAncientPoem = poem;
            RequireAncientPoemsDetail();
            ShapesEditParams.SolutionShapePickDialogVM.SelectedShapeButton.IsNextView = true;
        }

        private RelayCommand _inAncientPoemsCommand;

        public RelayCommand InAncientPoemsCommand
        {
            get
            {
                return _inAncientPoemsCommand ?? (_inAncientPoemsCommand = new RelayCommand(() =>
                {
                    // Skips while the dialog is already inserting a poem or before the detail has
                    // arrived. The flag is set before the call, and CreatePoemShape clears it when
                    // it finishes or returns early.
                    if (AncientPoemsDialogVM.Instance.isLoading || PoemDetail == null) return;
                    AncientPoemsDialogVM.Instance.isLoading = true;
                    AncientPoemsDialogVM.Instance.CreatePoemShape(PoemDetail);
                }));
            }
        }

        private RelayCommand<string> _selectTabCommand;
        public RelayCommand<string> SelectTabCommand
        {
            get
            {
                return _selectTabCommand ?? (_selectTabCommand = new RelayCommand<string>((data) =>
                {
                    switch (data)
                    {
                        case "1":
                            break;
                        case "2":
                            break;
                        case "3":
                            break;
                        case "4":
                            break;
                    }
                }));
            }
        }

        private RelayCommand _copyContentTextCommand;
        public RelayCommand CopyContentTextCommand
        {
            get
            {
                return _copyContentTextCommand ?? (_copyContentTextCommand = new RelayCommand(() =>
                {
                    // A null Content is copied as an empty string.
                    Clipboard.SetText(Content ?? string.Empty);
                    TipManager.Tips("已复制到剪贴板");
                }));
            }
        }

        private RelayCommand _createTextShapeCommand;

        public RelayCommand CreateTextShapeCommand
        {
            get
            {
                return _createTextShapeCommand ?? (_createTextShapeCommand = new RelayCommand(() =>
                {
                    // Builds a text shape from whatever the current tab put in Content, gives it a
                    // fixed rect and hands it to the editor.
                    var shape = ShapeFactory.BlankTextShape(Content);
                    shape.shapeStyle.SetRect(-200,-150,400,300);
                    ShapesEditParams.PrepareEditorVM.AddNewShape(shape);
                }));
            }
        }

        private void RequireAncientPoemsDetail()
        {
            HttpHelper.Post(HttpParam.GetPoemDetail(SelectedAncientPoem.id),
               (result, response) =>
               {
                   // On success the new detail replaces the old one, and Check1 opens the
                   // background tab, which fills Content. The error handler does nothing, so a
                   // failed request leaves the previous detail and text in place.
                   PoemDetail = response.GetData<PoemDetail>();
                   Check1 = true;
               },
               err =>
               {
                   
               }, false);
        }
    }
}
