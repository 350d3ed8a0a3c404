/*
 * Code-behind for the poem shape's canvas view. While loaded, it listens to the static drag begin
 * and finish events to show or collapse the element named back. Its mouse handlers keep a focused
 * text box's drag from routing further on the editor page, and they clear the view model's
 * drag-start flag when the scroll viewer is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalviTra
{
    /// <summary>
    /// PoemShapeView.xaml 的交互逻辑
    /// </summary>
    public partial class PoemShapeView : UserControl
    {
        public PoemShapeView()
        {
            InitializeComponent();
            // Subscribing on Loaded and removing on Unloaded keeps each subscription paired, so
            // the static events hold no reference to a view that has left the tree.
            Loaded += (s, e) =>
            {
                CustomDragDropHelper.StaticBeginDrag += CustomDragDropHelper_StaticBeginDrag;
                CustomDragDropHelper.StaticFinishDrag += CustomDragDropHelper_StaticFinishDrag;
            };
            Unloaded += (s, e) =>
            {
                CustomDragDropHelper.StaticBeginDrag -= CustomDragDropHelper_StaticBeginDrag;
                CustomDragDropHelper.StaticFinishDrag -= CustomDragDropHelper_StaticFinishDrag;
            };
        }

        private void CustomDragDropHelper_StaticFinishDrag(object sender, EventArgs e)
        {
            back.Visibility = Visibility.Collapsed;
        }

        private void CustomDragDropHelper_StaticBeginDrag(object sender, EventArgs e)
        {
            back.Visibility = Visibility.Visible;
        }

        private void TextBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                TextBox textBox = sender as TextBox;
                if (textBox != null)
                {
                    if (PageManager.Instance.CurrentPage == PageType.EDITOR_PAGE)
                    {
                        // The move is marked handled only while the text box has focus. Dragging
                        // inside a focused box stays a text operation, and an unfocused box lets
                        // the event keep routing to its ancestors.
                        e.Handled = textBox.IsFocused;
                    }
                }
            }
        }

        private void TouchableScrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // This runs in the tunnelling phase, before the scroll viewer's children see the
            // press. A DataContext that is null or not an IShapeBaseVM is skipped.
            var dataContext = DataContext as IShapeBaseVM;
            if (dataContext != null)
                dataContext.IsDragingStart = false;
        }

    }
}
