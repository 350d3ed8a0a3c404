// The editor's part and no more: loads the poem module through MEF, then shows the poem library,
// the current slide and the poem shape's attribute view in one window.
using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Controls;
using DalviTra;

namespace Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // Every assembly in the program folder named Module.Shape.*.dll is scanned; each
            // IShapeManager exported under that contract name is stored by its ShapeType, and a
            // later one overwrites an earlier one of the same type.
            var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "Module.Shape.*.dll");
            foreach (var manager in new CompositionContainer(catalog).GetExportedValues<IShapeManager>("IShapeManager"))
            {
                ShapesEditParams.ShapeManagers[manager.ShapeType] = manager;
            }
            PoemShapeVM.DefaultBackImage = HttpHelper.ServerAddress + "pictemp/7d19a1e8-0c02-45c4-8783-d3fb8c25a13f";

            // Throws KeyNotFoundException when no module exported a poem manager; the casts below
            // throw InvalidCastException if that manager lacks IShapeSolution or IShapeAttribute.
            var poemManager = ShapesEditParams.ShapeManagers[ShapeType.POEM];
            var solution = (IShapeSolution)poemManager;
            var solutionView = solution.GetSolutionView("poem");
            solutionView.Width = 360;
            DockPanel.SetDock(solutionView, Dock.Left);
            var attributeView = ((IShapeAttribute)poemManager).CreateAttributeView("format");
            attributeView.Width = 240;
            // Hidden until the first click on a shape in ShapeView; nothing here hides it again.
            attributeView.Visibility = Visibility.Collapsed;
            DockPanel.SetDock(attributeView, Dock.Right);
            var slide = new Grid { Width = PrepareGlobalParams.CurrentPresentation.width, Height = PrepareGlobalParams.CurrentPresentation.GetHeight() };
            // Mirrors ShapeVMList into the slide position for position: Reset (raised by Clear)
            // empties it, removed items are cut at OldStartingIndex, and new ones are inserted
            // from NewStartingIndex, so Replace and Move become a removal then an insert. Adding
            // to two view models gives index 2, an append.
            ShapesEditParams.PrepareEditorVM.ShapeVMList.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset) slide.Children.Clear();
                if (e.OldItems != null) slide.Children.RemoveRange(e.OldStartingIndex, e.OldItems.Count);
                var index = e.NewStartingIndex;
                foreach (IShapeBaseVM shapeVM in e.NewItems ?? new IShapeBaseVM[0]) slide.Children.Insert(index++, ShapeView(shapeVM, attributeView));
            };

            var layout = new DockPanel();
            layout.Children.Add(solutionView);
            layout.Children.Add(attributeView);
            // Added last, so it fills the space the docked side views leave.
            layout.Children.Add(new Viewbox { Child = new Border { Child = slide, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(2) } });
            var window = new Window { Title = "DalviTra 古诗文", Width = 1280, Height = 720, Content = layout };
            window.Loaded += (s, e) => solution.GetSolutionVM("poem").Show();
            new Application().Run(window);
        }

        /// <summary>The shape view model in its manager's view; a click selects it and opens its attributes.</summary>
        private static UIElement ShapeView(IShapeBaseVM shapeVM, UIElement attributeView)
        {
            var manager = ShapesEditParams.ShapeManagers[shapeVM.Shape.type];
            var view = manager.CreateShapeView();
            view.DataContext = shapeVM;
            // The tunnelling preview event fires before controls inside the shape view can handle
            // the click.
            view.PreviewMouseLeftButtonDown += (s, e) =>
            {
                // Replaces the whole selection with this one view model.
                SelectShapeVMManager.Select(shapeVM);
                (manager as IShapeAttribute)?.ShowAttribute();
                attributeView.Visibility = Visibility.Visible;
            };
            return view;
        }
    }
}
