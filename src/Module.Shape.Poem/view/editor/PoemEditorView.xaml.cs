/*
 * Builds the poem editor control from its XAML and sets its data context to the Instance member of
 * EditorInstance<PoemEditorVM>.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// PoemEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class PoemEditorView : UserControl
    {
        public PoemEditorView()
        {
            InitializeComponent();
            DataContext = EditorInstance<PoemEditorVM>.Instance;
        }
    }
}
