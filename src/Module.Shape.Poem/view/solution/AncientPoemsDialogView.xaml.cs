/*
 * Code-behind for the ancient-poems solution dialog, bound to the shared AncientPoemsDialogVM
 * instance. It recolors the search box on hover and focus, and it forwards clicks on item panels
 * to InAncientPoemsCommand with the panel's Tag. It also watches the drop-down scroll viewer:
 * reaching its bottom requests authors for the selected dynasty, and a combo box selection change
 * scrolls it back to the top.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DalviTra
{
    /// <summary>
    /// AncientPoemsDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class AncientPoemsDialogView : UserControl
    {

        /// <summary>
        /// Assigned in DropDownScrollViewer_Loaded. IsVerticalScrollBarAtButtom and
        /// ComboBox_SelectionChanged rely on it having been set.
        /// </summary>
        private ScrollViewer scrollViewer;

        public AncientPoemsDialogView()
        {
            InitializeComponent();
            DataContext=AncientPoemsDialogVM.Instance;
        }

        private void StackPanel_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the event handled stops ancestor scroll viewers from scrolling to bring the
            // panel into view when it is clicked or focused.
            e.Handled = true;
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            serchbg.Background = ColorHelper.StringToBrush("#E6E9EF");
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            serchbg.Background = ColorHelper.StringToBrush("#F4F5F9");
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            serchbg.BorderBrush = ColorHelper.StringToBrush("#13C2C2");
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            serchbg.BorderBrush = new SolidColorBrush(Colors.Transparent);
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StackPanel stackPanel = sender as StackPanel;
            AncientPoemsDialogVM.Instance.InAncientPoemsCommand.Execute(stackPanel.Tag);
            // Handling the press keeps the click from routing further up the tree after the
            // command has run with the panel's Tag.
            e.Handled = true;
        }

        private void DropDownScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            scrollViewer = sender as ScrollViewer;
            scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
        }

        public bool IsVerticalScrollBarAtButtom
        {
            get
            {
                bool result = false;
                double verticalOffset = this.scrollViewer.VerticalOffset;  //获取当前滚动条位置（滚动距离）
                double viewportHeight = this.scrollViewer.ViewportHeight;  //可视化范围
                double extentHeight = this.scrollViewer.ExtentHeight;    //可滚动范围
                // An offset of zero never counts as the bottom. For example, offset 300, viewport
                // 200 and extent 500 gives exactly 500, which counts. Offset 0 with the same sizes
                // does not.
                if (verticalOffset != 0)
                {
                    if (verticalOffset + viewportHeight == extentHeight) result = true;
                    else result = false;
                }
                else result = false;
                // A disabled or hidden vertical bar counts as being at the bottom whatever the
                // offsets are.
                if (this.scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || this.scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
                    result = true;
                return result;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged also fires when the extent or viewport changes, so the check runs
            // again after new items arrive. Each time it finds the bottom, it calls
            // RequireAncientPoemsAuthor.
            if (IsVerticalScrollBarAtButtom)
            {
                AncientPoemsDialogVM.Instance.RequireAncientPoemsAuthor(AncientPoemsDialogVM.Instance.SelectedDynasty);
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolling to the top raises ScrollChanged with offset zero, which does not count as
            // the bottom unless the vertical bar is hidden or disabled.
            scrollViewer.ScrollToTop();
        }
    }
}
