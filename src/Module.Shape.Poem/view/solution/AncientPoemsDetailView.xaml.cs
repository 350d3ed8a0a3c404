/*
 * Shows the ancient poems dialog page bound to AncientPoemsDetailVM.Instance.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// 古诗文对话框页面
    /// </summary>
    public partial class AncientPoemsDetailView : UserControl
    {
        public AncientPoemsDetailView()
        {
            InitializeComponent();
            DataContext=AncientPoemsDetailVM.Instance;
        }

        private void Grid_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Handling this bubbling event keeps an enclosing ScrollViewer from scrolling to a
            // focused child.
            e.Handled = true;
        }
    }
}
